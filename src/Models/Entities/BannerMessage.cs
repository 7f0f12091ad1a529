namespace Selririx.Moefan.Models.Entities
{
    /// <summary>
    /// One voiced line shown on a banner.
    /// </summary>
    public class BannerMessage
    {
        public string voiceId;

        public string timeline;

        public string body;
    }
}
