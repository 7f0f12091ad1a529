/*
 * Asks the payment host for the list of App Store purchase items with a GET to its ios/items path,
 * and decodes the JSON reply into an ApiDataList of PaymentItem.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class AppStorePaymentListApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<PaymentItem>>, ApiDataList<PaymentItem>>
    {
        public AppStorePaymentListApiRequest()
        {
            uri = GlobalSetting.Payment.HostWithPath("ios/items");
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
