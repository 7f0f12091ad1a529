/*
 * Links a gacha display group name to a banner id and a countdown flag.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class GachaDisplayGroupBanner
    {
        public string displayGroup;
        public long bannerId;
        public bool countdownVisibility;
    }
}
