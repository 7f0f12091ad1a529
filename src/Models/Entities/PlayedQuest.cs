/*
 * Identifies a played quest by its area id and quest id.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class PlayedQuest : BaseEntity
    {
        public long areaId;
        public long questId;
    }
}
