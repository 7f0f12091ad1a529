/*
 * Defines the authenticated POST that opens an Android purchase for one product id on the payment
 * host and returns a transaction entity as JSON; only 201 counts as success. It also keeps the
 * product-not-found error code and its Japanese message, which, unlike the finish request's, has
 * no order-number placeholder.
 */
namespace Selririx.Moefan.Data.Api {

    using UnityEngine;
    using System.Collections.Generic;
    using Selririx.Moefan.Managers;
    using Selririx.Framework;
    using Selririx.Moefan.Models.Entities;

    public class AndroidPaymentStartApiRequest :ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<AndroidPaymentTransaction>>,ApiDataSimple<AndroidPaymentTransaction>>
    {
        public static readonly string ErrorCodeProductNotFound             = "product_not_found";

        public static readonly string ErrorWordProductNotFound             = "購入対象のアイテムが見つかりませんでした。\nサポートにお問い合わせください。";

        public AndroidPaymentStartApiRequest(string productId){
            uri     = GlobalSetting.Payment.HostWithPath("android/purchase/start");
            method  = ApiRequestHttpMethod.Post;
            parameters.Add("productId", productId);
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var codes = new List<int>();
            codes.Add(201);
            return codes;
        }
    }

}
