/*
 * Result of registering an invitation, carrying the user present that was granted.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class InvitationRegisterResult : BaseEntity
    {
        public UserPresent userPresent;
    }
}
