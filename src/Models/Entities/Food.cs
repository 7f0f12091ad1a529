/*
 * Food master record; IsEatable holds exactly when a food ability group is attached, and the
 * static checks sort a rarity number into bands.
 */
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
    public class Food
    {
        public long id;
        public string name;
        public int rarity;
        public string description;
        public FoodAbilityGroup foodAbilityGroup;
        public long displayOrder;
        public long imageId;

        public bool IsEatable()
        {
            return foodAbilityGroup != null;
        }
        /// <summary>
        /// Bands cover every integer: below 3 is normal, exactly 3 is rare, above 3 is super rare,
        /// so 2, 3 and 4 land in one band each.
        /// </summary>
        public static bool IsNormalRarity(int rarity)
        {
            return rarity < 3;
        }

        public static bool IsRareRarity(int rarity)
        {
            return rarity == 3;
        }

        public static bool IsSuperRareRarity(int rarity)
        {
            return rarity > 3;
        }
    }
}
