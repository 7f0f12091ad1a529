/*
 * Updated user and kitchen after adding a cooking space.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Models.Entities
{
    public class CookingSpaceExtendResult
    {
        public User afterUser;

        public UserKitchen kitchen;
    }
}
