/*
 * Outcome of a finished date: the result grade as text, exp, love exp, gold and bonus gains, user
 * and monster snapshots before and after, treasures, currency items and foods. PlayScenarioLevel
 * treats zero as absent, and GetResult converts the grade text by exact match.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    public class DateFinishResult : BaseEntity
    {
        public enum Result
        {
            Good,
            Great
        }

        public string result;

        public long gotMonsterLoveExp;

        public long gotMonsterExp;

        public long gotGold;

        public List<GotBonus> gotBonuses;

        public long playScenarioLevel;

        public User beforeUser;

        public User afterUser;

        public UserMonster beforeUserMonster;

        public UserMonster afterUserMonster;

        public List<GotUserMonster> treasureUserMonsters;

        public int treasureQuestPoint;
        
        public DateSpot dateSpot;

        public List<GotCurrencyItem> gotCurrencyItems;

        public List<UserFood> gotFoods;

        /// <summary>
        /// Zero is read as no level: 0 yields None, while 3 yields Some(3).
        /// </summary>
        public Option<long> PlayScenarioLevel
        {
            get
            {
                if (playScenarioLevel == 0)
                {
                    return new None<long>();
                }
                return new Some<long>(playScenarioLevel);
            }
        }

        public global::Selririx.Moefan.Models.Entities.DateFinishResult.Result GetResult()
        {
            return GetResult(result);
        }

        /// <summary>
        /// Case-sensitive match of "Good" or "Great"; anything else, null included, throws
        /// InvalidEnumArgumentException naming the input.
        /// </summary>
        public static global::Selririx.Moefan.Models.Entities.DateFinishResult.Result GetResult(string name)
        {
            switch (name)
            {
                case "Good":
                    return global::Selririx.Moefan.Models.Entities.DateFinishResult.Result.Good;
                case "Great":
                    return global::Selririx.Moefan.Models.Entities.DateFinishResult.Result.Great;
            }
            throw new InvalidEnumArgumentException(name);
        }
    }
}
