/*
 * Rules derived from monster data. Category and element are parsed from strings on each call,
 * image ids fall back to the monster's own id, and rarity numbers split into three bands.
 */
using System;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    partial class Monster
    {
        public Category GetCategory()
        {
            return GetCategory(this.category);
        }

        public bool IsCategorySkillHeartOrAllSkillHeart()
        {
            Category c = this.GetCategory();
            return (c == Category.SkillHeart || c == Category.AllSkillHeart);
        }

        public bool IsCategoryPlus()
        {
            Category c = this.GetCategory();
            return (
                c == Category.HpPlus ||
                c == Category.AttackPlus ||
                c == Category.CurePlus ||
                c == Category.SpeedPlus ||
                c == Category.Plus);
        }

        public bool IsCategoryAbilitySlotFairy()
        {
            Category c = this.GetCategory();
            return (c == Category.AbilitySlotFairy);
        }

        public Element GetElement()
        {
            return Elements.GetElement(element);
        }

        /// <summary>
        /// A baseMonsterId of 0 means none. So id 1203 with baseMonsterId 0 gives 1203, and
        /// baseMonsterId 1200 gives 1200.
        /// </summary>
        public Int64 GetImageId()
        {
            return this.baseMonsterId == 0 ? this.id : this.baseMonsterId;
        }

        public Int64 GetBattleImageId()
        {
            // Same fallback to id, using battleImageMonsterId instead.
            return this.battleImageMonsterId == 0 ? this.id : this.battleImageMonsterId;
        }

        public bool CanStock()
        {
            // 進化龍以外はストックに加えることはできない
            bool isCategoryEvolution = this.GetCategory() == Category.Evolution;
            return isCategoryEvolution;
        }

        /// <summary>
        /// Both the instance GetCategory and MonsterParameter.GetCategory use this method, so they
        /// share the same Utils.Enum conversion.
        /// </summary>
        public static Category GetCategory(string name)
        {
            return Utils.Enum<Category>.Parse(name, true);
        }

        /// <summary>
        /// The three rarity checks split all ints with no overlap: 2 and below are normal, 3 is
        /// rare, and 4 and above are super rare.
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

        /// <summary>
        /// Member names must match the category strings that GetCategory parses.
        /// </summary>
        public enum Category
        {
            Normal,
            Enhancement,
            Gold,
            Evolution,
            HpPlus,
            AttackPlus,
            CurePlus,
            SpeedPlus,
            SkillHeart,
            Enemy,
            AllSkillHeart,
            Plus,
            AbilitySlotFairy
        };
    }
}
