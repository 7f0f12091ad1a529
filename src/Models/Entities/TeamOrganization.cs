/*
 * Saved team layout for an area and level, with per-monster entries and save time.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class TeamOrganization {
        public long areaId;
        public int level;
        public long saveTime;
        public System.Collections.Generic.List<TeamOrganizationDetail> details;
    }
}
