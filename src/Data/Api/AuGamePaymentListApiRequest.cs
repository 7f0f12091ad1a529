/*
 * Fetches the au game purchase item list with a GET to the payment host's augame/items path, and
 * decodes the JSON reply into an ApiDataList of PaymentItem.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class AuGamePaymentListApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<PaymentItem>>, ApiDataList<PaymentItem>>
    {
        public AuGamePaymentListApiRequest()
        {
            uri = GlobalSetting.Payment.HostWithPath("augame/items");
            method = ApiRequestHttpMethod.Get;
        }

        /// <summary>
        /// Only HTTP 200 is listed as a success status.
        /// </summary>
        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(200);
            return array;
        }
    }
}
