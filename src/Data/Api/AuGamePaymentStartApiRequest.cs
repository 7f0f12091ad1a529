/*
 * Opens an au game purchase for one item on the payment host and decodes the JSON reply into an
 * AuGamePaymentTransaction. It also holds the one error code and message that belong to this step.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class AuGamePaymentStartApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<AuGamePaymentTransaction>>, ApiDataSimple<AuGamePaymentTransaction>>
    {
        public AuGamePaymentStartApiRequest(string itemId)
        {
            uri = GlobalSetting.Payment.HostWithPath("augame/purchase/start");
            method = ApiRequestHttpMethod.Post;

            // The item id is sent as given. Nothing here checks it for null or empty.
            parameters.Add("itemId", itemId);
        }

        /// <summary>
        /// This pairs with ErrorWordProductNotFound below. Unlike the message of the same name in
        /// the finish request, this message has no order-number slot.
        /// </summary>
        public static readonly string ErrorCodeProductNotFound = "product_not_found";
        
        public static readonly string ErrorWordProductNotFound = "購入対象のアイテムが見つかりませんでした。\nサポートにお問い合わせください。";

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(201);
            return array;
        }
    }
}
