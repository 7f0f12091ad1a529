/*
 * Result of skipping: the updated user and the kitchen space list.
 */
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class CookingSkipResult
    {
        public User afterUser;
        public List<UserKitchenSpace> spaces;
    }
}
