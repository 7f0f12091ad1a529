/*
 * The level table for one monster type, searched for its highest level, a given level, or the
 * level reached at some exp.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class MonsterParameter
    {
        public int rarity;
        public string category;
        public int subCategory;
        public long baseGrownExp;
        public long enhancementGold;
        public int baseGold;
        public List<MonsterLevel> levels;

        public int GetMaxLevel()
        {
            // レベルを列挙していって最大のレベルを持つレベル情報を取る
            int maxLevel = 1;
            // Because maxLevel starts at 1, an empty list gives 1 and entries below 1 never win.
            foreach (MonsterLevel l in this.levels)
            {
                maxLevel = UnityEngine.Mathf.Max(maxLevel, l.level);
            }

            return maxLevel;
        }

        public Monster.Category GetCategory()
        {
            return Monster.GetCategory(category);
        }

        public Utils.Option<MonsterLevel> GetLevelByLevel(int level)
        {
            // Returns the first matching entry; no match gives None.
            MonsterLevel result = this.levels.Find(l => l.level == level);
            if (result == null)
            {
                return new Utils.None<MonsterLevel>();
            }
            return new Utils.Some<MonsterLevel>(result);
        }

        public MonsterLevel GetLevelByExp(long exp)
        {
            // An empty list throws here. With the lowest threshold first, the loop keeps the entry
            // with the largest exp not above the argument: thresholds 0, 100, 250 with exp 180
            // give the 100 entry.
            MonsterLevel result = this.levels[0];
            foreach (MonsterLevel l in this.levels)
            {
                if (l.exp <= exp && result.exp < l.exp)
                {
                    result = l;
                }
            }

            return result;
        }

    }
}
