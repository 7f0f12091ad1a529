/*
 * Approval result: the new friend entry and the approved petition.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class UserFriendPetitionApploveResult : BaseEntity
    {
        public UserFriend friend;
        public UserFriendReceivedPetition approvedPetition;
    }
}
