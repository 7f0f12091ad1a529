/*
 * Describes how a gacha is paid for. The method string maps to Method, and cost, firstCost and
 * ownedAmount feed Gacha's price and funds checks.
 */
using System.ComponentModel;

namespace Selririx.Moefan.Models.Entities
{
    public class GachaTradePatternType
    {
        public string method;
        public string name;
        public long cost;
        public long firstCost;
        public long ownedAmount;

        public bool executableToday;

        public enum Method
        {
            GachaPoint,
            GachaTicket,
            Stone,
            PaidStoneOnce,  // 後払いだけど支払いが一旦済んでいる状態
            PaidStone // 保留中を表す
        }

        public Method GetMethod()
        {
            return GetMethod(this.method);
        }

        /**
         * @return	石ガチャ(有償、無償一定数)で回せるかどうか
         */
        public bool isUseStone()
        {
            // Stone, PaidStoneOnce and PaidStone give true, while GachaPoint and GachaTicket give
            // false. An unknown method string throws before any comparison runs.
            Method thisMethod = this.GetMethod();
            return (thisMethod == Method.Stone || thisMethod == Method.PaidStoneOnce || thisMethod == Method.PaidStone);
        }

        /// <summary>
        /// Matches exact, case-sensitive strings. Null or any other value falls to default and
        /// throws InvalidEnumArgumentException.
        /// </summary>
        public static Method GetMethod(string method)
        {
            switch (method)
            {
                case "GachaPoint": return Method.GachaPoint;
                case "GachaTicket": return Method.GachaTicket;
                case "Stone": return Method.Stone;
                case "PaidStoneOnce": return Method.PaidStoneOnce;
                // サーバから新たに返却されるようになったガチャタイプ
                case "PaidStone": return Method.PaidStone;
                default: throw new InvalidEnumArgumentException(method);
            }
        }

        /**
         * 支払いコストが固定されているかどうかを判定する。
         * @return true:支払いコストが固定されている
         */
        public bool IsCostFixed()
        {
            // For example, firstCost 100 and cost 100 give true, so Gacha's first-draw choice does
            // not change the price.
            return this.firstCost == this.cost;
        }
    }
}
