/*
 * A response carrying one latestVersion number.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class MissionFirstProgressionResult
    {
        public long latestVersion;
    }
}
