/*
 * Previews a monster enhancement. The base monster is fixed at construction, and sacrifice
 * monsters are added or removed one at a time; each change recomputes the total experience and
 * gold, which are cached in fields. A sacrifice of the same element as the base gives one and a
 * half times its grown experience. Gold is the base monster's enhancement gold times the sacrifice
 * count. GetAfterExistentUserMonster builds a new user monster from the base, adding the
 * experience, looking up the new level, and adding stat plus values summed from the sacrifices and
 * capped at 99.
 */
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Controllers.MonsterList
{
    /// <summary>
    /// Holds summed stat plus values from the sacrifices; the constructor caps each one at 99, so a
    /// sum of 130 is stored as 99.
    /// </summary>
    public class EnhancementSacrificePlus
    {
        public EnhancementSacrificePlus(int lifePointPlus, int attackPowerPlus, int curePowerPlus, int speedPlus)
        {
            this.lifePointPlus = System.Math.Min(99, lifePointPlus);
            this.attackPowerPlus = System.Math.Min(99, attackPowerPlus);
            this.curePowerPlus = System.Math.Min(99, curePowerPlus);
            this.speedPlus = System.Math.Min(99, speedPlus);
        }

        public int lifePointPlus { get; private set; }

        public int attackPowerPlus { get; private set; }

        public int curePowerPlus { get; private set; }

        public int speedPlus { get; private set; }
    }

    public class EnhancementCalculator
    {
        /// <summary>
        /// Comes from the cell controller passed to the constructor; its element, enhancement gold
        /// and parameter table drive every calculation below.
        /// </summary>
        private WrappedUserMonster baseMonster;
        private List<WrappedUserMonster> sacrificeMonsters = new List<WrappedUserMonster>();
        /// <summary>
        /// These are cached results of CalcEnhancementNeedValue, and both stay 0 until the first
        /// add or remove.
        /// </summary>
        private long totalExp;
        private long totalNeedGold;
        private List<MonsterParameter> monsterParameters;

        public EnhancementCalculator(UserMonsterCellController baseMonster)
        {
            this.baseMonster = baseMonster.WrappedUserMonster;
        }

        public WrappedUserMonster Base
        {
            get { return baseMonster; }
        }

        /// <summary>
        /// No id check is made, so the same user monster can be added twice and then counts twice
        /// in experience and gold.
        /// </summary>
        public void AddSacrifice(UserMonsterCellController monster)
        {
            sacrificeMonsters.Add(monster.WrappedUserMonster);
            CalcEnhancementNeedValue();
        }

        /// <summary>
        /// Matches by user monster id, not by reference, so a different cell controller for the
        /// same monster counts as present.
        /// </summary>
        public bool ExistsSacrifice(UserMonsterCellController monster)
        {
            var existsMonster = sacrificeMonsters.Find(s => s.UserMonster.id == monster.WrappedUserMonster.UserMonster.id);
            return existsMonster != null;
        }

        public int SacrificeCount()
        {
            return sacrificeMonsters.Count;
        }

        /// <summary>
        /// Removes every entry whose user monster id matches, including duplicates, and then
        /// recomputes the totals even when nothing matched.
        /// </summary>
        public void RemoveSacrifice(UserMonsterCellController monster)
        {
			var removeMonsters = sacrificeMonsters.Filter(s => s.UserMonster.id == monster.WrappedUserMonster.UserMonster.id);
			foreach (var removeMonster in removeMonsters) {
            	sacrificeMonsters.Remove (removeMonster);
			}
            CalcEnhancementNeedValue();
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes made through it do not update the
        /// cached totals until the next AddSacrifice or RemoveSacrifice.
        /// </summary>
        public List<WrappedUserMonster> GetSacrificeMonsters()
        {
            return sacrificeMonsters;
        }

        /// <summary>
        /// Rebuilds both totals from scratch on each change. Two same-element sacrifices with grown
        /// experience 100 and 7 give 150 and 105/10 = 10 after integer truncation. With enhancement
        /// gold 500 and two sacrifices, the gold is 1000.
        /// </summary>
        private void CalcEnhancementNeedValue()
        {
            totalExp = 0;
            sacrificeMonsters.ForEach(l =>
            {
                var grownExp = l.GrownExp;
                if (l.Monster.GetElement() == baseMonster.Monster.GetElement())
                {
                    grownExp = grownExp * 15 / 10;
                }
                totalExp += grownExp;
            });
            totalNeedGold = baseMonster.EnhancementGold * sacrificeMonsters.Count;
        }

        public long GetTotalExp()
        {
            return totalExp;
        }

        public long GetTotalNeedGold()
        {
            return totalNeedGold;
        }

        /// <summary>
        /// Copies the base user monster field by field so the base stays unchanged, adds the cached
        /// totalExp, and asks the base parameter table for the level at that experience. Plus
        /// values are capped twice: a base life plus of 90 with a sacrifice sum of 20 ends at
        /// min(99, 110) = 99.
        /// </summary>
        public WrappedUserMonster GetAfterExistentUserMonster()
        {
            var baseUserMonster = baseMonster.UserMonster;
            var baseMonsterParameter = baseMonster.MonsterParameter;

            var afterUserMonster = new UserMonster();
            afterUserMonster.attackPowerPlus = baseUserMonster.attackPowerPlus;
            afterUserMonster.curePowerPlus = baseUserMonster.curePowerPlus;
            afterUserMonster.exp = baseUserMonster.exp;
            afterUserMonster.gotTime = baseUserMonster.gotTime;
            afterUserMonster.id = baseUserMonster.id;
            afterUserMonster.level = baseUserMonster.level;
            afterUserMonster.lifePointPlus = baseUserMonster.lifePointPlus;
            afterUserMonster.monster = baseUserMonster.monster;
            afterUserMonster.protection = baseUserMonster.protection;
            afterUserMonster.currentLoveLevel = baseUserMonster.currentLoveLevel;
            afterUserMonster.skill1Level = baseUserMonster.skill1Level;
            afterUserMonster.skill2Level = baseUserMonster.skill2Level;
            afterUserMonster.skill3Level = baseUserMonster.skill3Level;
            afterUserMonster.speedPlus = baseUserMonster.speedPlus;
            afterUserMonster.userId = baseUserMonster.userId;

            afterUserMonster.exp += totalExp;
            afterUserMonster.level = baseMonsterParameter.GetLevelByExp(afterUserMonster.exp).level;

            var sacrificePlus = GetAfterEnhancementSacrificePlus();
            afterUserMonster.lifePointPlus += sacrificePlus.lifePointPlus;
            afterUserMonster.attackPowerPlus += sacrificePlus.attackPowerPlus;
            afterUserMonster.curePowerPlus += sacrificePlus.curePowerPlus;
            afterUserMonster.speedPlus += sacrificePlus.speedPlus;
            afterUserMonster.lifePointPlus = System.Math.Min(99, afterUserMonster.lifePointPlus);
            afterUserMonster.attackPowerPlus = System.Math.Min(99, afterUserMonster.attackPowerPlus);
            afterUserMonster.curePowerPlus = System.Math.Min(99, afterUserMonster.curePowerPlus);
            afterUserMonster.speedPlus = System.Math.Min(99, afterUserMonster.speedPlus);

            return new WrappedUserMonster(afterUserMonster, baseMonster.MonsterParameter);
        }

        /// <summary>
        /// Sums the four plus values of every sacrifice with no element weighting; an empty list
        /// yields all zeros.
        /// </summary>
        public EnhancementSacrificePlus GetAfterEnhancementSacrificePlus()
        {
            var lifePointPlus = 0;
            var attackPowerPlus = 0;
            var curePowerPlus = 0;
            var speedPlus = 0;

            sacrificeMonsters.ForEach(sacrificeMonster =>
            {
                lifePointPlus += sacrificeMonster.UserMonster.lifePointPlus;
                attackPowerPlus += sacrificeMonster.UserMonster.attackPowerPlus;
                curePowerPlus += sacrificeMonster.UserMonster.curePowerPlus;
                speedPlus += sacrificeMonster.UserMonster.speedPlus;
            });

            return new EnhancementSacrificePlus(lifePointPlus, attackPowerPlus, curePowerPlus, speedPlus);
        }
    }
}
