/*
 * Raw status and time strings; InquiredNewerNotice.cs converts them to InquiredStatus and
 * DateTime.
 */
namespace Selririx.Moefan.Models.Entities
{
    public partial class InquiredNewerNotice : BaseEntity
    {
        public string status;
        public string lastInquiredTime;

        public enum InquiredStatus
        {
            Updated,
            AlreadyRead,
        };
    }
}
