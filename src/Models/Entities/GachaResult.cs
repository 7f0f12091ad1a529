/*
 * Data for a gacha screen: banners, gachas, display-group banner links, advertisements and a
 * display time value.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class GachaResult
    {
        public List<Banner> banners;
        public List<Gacha> gachas;
        public List<GachaDisplayGroupBanner> gachaDisplayGroupBanners;
        public List<Advertisement> advertisements;
        public long displayTime;
    }
}
