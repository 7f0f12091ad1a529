/*
 * Per-target outcome of refusing a petition: success flag, petition and failure reason text.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class UserFriendPetitionRefuseDetail : BaseEntity
    {
        public long targetUserId;
        public bool isSucceeded;
        public UserFriendReceivedPetition userFriendPetition;
        public string failedReason;
    }
}
