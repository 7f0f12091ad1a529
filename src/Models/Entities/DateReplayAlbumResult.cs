/*
 * Scenario level, monster and date spot for replaying an album entry.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class DateReplayAlbumResult : BaseEntity
    {   
        public long playScenarioLevel;

        public Monster monster;

        public DateSpot dateSpot;
    }
}
