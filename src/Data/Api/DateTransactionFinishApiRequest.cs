/*
 * Finishes a date with a POST, sending the user monster id, the love exp and a token. The JSON
 * reply is decoded into a DateFinishResult. It also holds the error code and message for a date
 * point shortage.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class DateTransactionFinishApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<DateFinishResult>>, ApiDataSimple<DateFinishResult>>
    {
        /// <summary>
        /// This code pairs with ErrorWordShortageDatePoint, the message callers can show when the
        /// server returns it.
        /// </summary>
        public static readonly string ErrorCodeShortageDatePoint = "shortage_date_point";
        public static readonly string ErrorWordShortageDatePoint = "デートポイントが足りません。";

        public DateTransactionFinishApiRequest(long userMonsterId, long loveExp, string token)
        {
			uri = GlobalSetting.Api.HostWithPath("users/@me/date/transaction/finish");
			method = ApiRequestHttpMethod.Post;

			parameters.Add("userMonsterId", "{0}".Formats(userMonsterId));
            parameters.Add("loveExp", "{0}".Formats(loveExp));
			// The token also goes through the "{0}" pattern, unlike the Enhancement and Evolution
			// requests, which add their token directly.
			parameters.Add("token", "{0}".Formats(token));
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(201);
            return array;
        }
    }
}
