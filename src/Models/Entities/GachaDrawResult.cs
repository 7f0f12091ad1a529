/*
 * Outcome of a gacha draw. The payment method is resolved from its stored string, and the obtained
 * monsters are scanned for rarity 5 or above.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class GachaDrawResult
    {
        public User user;
        public string drawTradePatternMethod;
        public List<GotUserMonster> gotUserMonsters;
        public List<Gacha> gachas;

        public GachaTradePatternType.Method DrawTradePatternMethod
        {
            get
            {
                // Logs the raw string on every read. The string then goes to
                // GachaTradePatternType.GetMethod, which throws for unknown values.
                Debug.Log("drawTradePatternMethod: " + this.drawTradePatternMethod);
                return GachaTradePatternType.GetMethod(drawTradePatternMethod);
            }
        }

        /// <summary>
        /// モンスターリストの中に、★5以上のモンスターが含まれているかどうかを取得する。
        /// </summary>
        public bool ContainsNewRare5()
        {
            // The loop checks the whole list and does not stop at the first match; an empty list
            // gives false.
            bool contains = false;

            for (int i = 0, len = this.gotUserMonsters.Count; i < len; i++)
            {
                GotUserMonster monster = this.gotUserMonsters[i];
                // Both conditions must hold, so a repeat monster of rarity 6 does not count here.
                if (monster.isFirst && monster.monster.monster.rarity >= 5)
                {
                    contains = true;
                }
            }

            return contains;
        }

        /// <summary>
        /// ★5以上のモンスターが含まれているかどうかを取得する。
        /// </summary>
        public bool ContainsRare5()
        {
            bool contains = false;

            for (int i = 0, len = this.gotUserMonsters.Count; i < len; i++)
            {
                GotUserMonster monster = this.gotUserMonsters[i];
                // Unlike ContainsNewRare5, isFirst is ignored, so a repeat monster of rarity 5
                // counts.
                if (monster.monster.monster.rarity >= 5)
                {
                    contains = true;
                }
            }

            return contains;
        }
    }
}
