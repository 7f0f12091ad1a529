/*
 * Works out the price of one draw and compares it with the owned amount held on tradePatternType.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    partial class Gacha
    {
        /// <summary>
        /// isFirst picks firstCost over cost, so firstCost 50 with cost 150 gives 50 on a first
        /// draw.
        /// </summary>
        public long GetTradePatternTypeRealCost()
        {
            return (this.isFirst)
                ? this.tradePatternType.firstCost
                : this.tradePatternType.cost;
        }

        public bool UserHasSufficientFunds()
        {
            // An owned amount equal to the price counts as enough.
            return this.GetTradePatternTypeRealCost() <= this.tradePatternType.ownedAmount;
        }

        public bool UserCanDraw()
        {
            return this.UserHasSufficientFunds();
        }
    }
}
