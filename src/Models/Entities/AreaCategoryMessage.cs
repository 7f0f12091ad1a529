/*
 * Plain data holder pairing a message with timeline and voice identifiers.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class AreaCategoryMessage
    {
        public string message;

        public string timeline;

        public string voiceId;
    }
}
