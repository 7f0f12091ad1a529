/*
 * Refusal response: updated user, received petitions left afterwards, and per-target outcome
 * details.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class UserFriendPetitionRefuseResult : BaseEntity
    {
        public User user;
        public List<UserFriendReceivedPetition> afterUserFriendPetitions;
        public List<UserFriendPetitionRefuseDetail> resultDetails;
    }
}
