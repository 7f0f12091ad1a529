/*
 * An entity naming, by id, the quest that a continue lock applies to.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class QuestContinueLock : BaseEntity
    {
        public long questId;
    }
}
