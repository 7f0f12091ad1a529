/*
 * One saved team entry: a user monster id and its priority.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class TeamOrganizationDetail {
        public long userMonsterId;
        public int priority;
    }
}
