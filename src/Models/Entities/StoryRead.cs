/*
 * Pairs a read story's id with its type text.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class StoryRead
    {
        public long id;
        public string type;
    }
}
