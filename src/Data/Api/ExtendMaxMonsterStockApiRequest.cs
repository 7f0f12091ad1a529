/*
 * Raises the user's maximum monster stock with a POST of the stone cost, the user's stone and the
 * stock value. The JSON reply is decoded into an ExtendMaxMonsterStockResult. It also holds the
 * codes and messages for the two errors the caller can handle: limit reached and not enough stone.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Api
{
    public class ExtendMaxMonsterStockApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<ExtendMaxMonsterStockResult>>, ApiDataSimple<ExtendMaxMonsterStockResult>>
    {
        /// <summary>
        /// Each code pairs with the ErrorWord of the same suffix below: StockLimit and
        /// ShortageStone.
        /// </summary>
        public static readonly string ErrorCodeStockLimit = "stock_limit";
        public static readonly string ErrorCodeShortageStone = "shortage_stone";

        public static readonly string ErrorWordStockLimit = "これ以上拡張できません。";
        public static readonly string ErrorWordShortageStone = "魔鉱石が足りません。";

        public ExtendMaxMonsterStockApiRequest(long stone, long userStone, int maxMonsterStock)
        {
            // This path has no "@me" segment, unlike the other user paths here.
            uri = GlobalSetting.Api.HostWithPath("users/max_monster_stock/extend");
            method = ApiRequestHttpMethod.Post;

            // These values use ToString, not the "{0}" pattern the other requests use.
            parameters.Add("stone",               stone.ToString());
            parameters.Add("userStone",       userStone.ToString());
            parameters.Add("maxMonsterStock", maxMonsterStock.ToString());
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(201);
            return array;
        }
    }
}
