/*
 * Result of starting cooking: updated user, consumed foods and the resulting kitchen spaces.
 */
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class CookingStartResult
    {
        public User afterUser;
        public List<UserFood> consumedUserFoods;
        public List<UserKitchenSpace> spaces;
    }
}
