/*
 * Defines the authenticated POST that sends an App Store receipt to the payment host's iOS
 * purchase path and receives the updated User as JSON; only 201 counts as success. Its error codes
 * and Japanese messages are the same as those of the Android finish request.
 */
namespace Selririx.Moefan.Data.Api {

    using UnityEngine;
    using System.Collections.Generic;
    using Selririx.Moefan.Managers;
    using Selririx.Framework;
    using Selririx.Moefan.Models.Entities;

    public class AppStorePaymentFinishApiRequest :ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<User>>,ApiDataSimple<User>>
    {
        public static readonly string ErrorCodeOrderVerifyFailed           = "order_verify_failed";
        public static readonly string ErrorCodeProductNotFound             = "product_not_found";
        public static readonly string ErrorCodeAlreadyPurchased            = "already_purchased";

        public static readonly string ErrorWordOrderVerifyFailed           = "購入に失敗しました。\nアプリを再起動し、再度課金手順を実行してください。";
        public static readonly string ErrorWordProductNotFound             = "購入対象のアイテムが見つかりませんでした。\nサポートにお問い合わせください。\n注文番号：{0}";
        /// <summary>
        /// {0} is filled with the order number and {1} with the code shown after the gbl_ prefix.
        /// </summary>
        public static readonly string ErrorWordOtherProblem                = "購入に失敗しました。\nアプリを再起動し、再度課金手順を実行してください。\n\n問題が解消されない場合は、サポートまでお問い合わせください。\n(お問い合わせの際には下記のコードをお伝えください。)\n・注文番号：{0}\n・エラーコード[gbl_{1}]";

        public AppStorePaymentFinishApiRequest(string receipt) {
            uri     = GlobalSetting.Payment.HostWithPath("ios/purchase");
            method  = ApiRequestHttpMethod.Post;
            parameters.Add("receipt", receipt);
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var codes = new List<int>();
            codes.Add(201);
            return codes;
        }
    }

}
