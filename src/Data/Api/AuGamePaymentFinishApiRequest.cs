/*
 * Completes an au game purchase on the payment host. It posts the signature and purchase data it
 * is given and decodes the JSON reply into an AuGamePurchasedResult. It also keeps the server
 * error codes and the Japanese messages that callers can show for them.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class AuGamePaymentFinishApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<AuGamePurchasedResult>>, ApiDataSimple<AuGamePurchasedResult>>
    {
        public AuGamePaymentFinishApiRequest(string dataSignature, string purchaseData)
        {
            uri = GlobalSetting.Payment.HostWithPath("augame/purchase/finish");
            method = ApiRequestHttpMethod.Post;

            // Both strings are sent unchanged. Nothing here checks them for null or empty.
            parameters.Add("dataSignature", dataSignature);
            parameters.Add("purchaseData", purchaseData);
        }

        /// <summary>
        /// These error codes can be compared with the error the server returns, to pick one of the
        /// ErrorWord messages below.
        /// </summary>
        public static readonly string ErrorCodeOrderVerifyFailed = "order_verify_failed";
        public static readonly string ErrorCodeProductNotFound = "product_not_found";
        public static readonly string ErrorCodeAlreadyPurchased = "already_purchased";

        public static readonly string ErrorWordOrderVerifyFailed = "購入に失敗しました。\nアプリを再起動し、再度課金手順を実行してください。";
        /// <summary>
        /// The {0} slot takes the order number, for a call to string formatting.
        /// </summary>
        public static readonly string ErrorWordProductNotFound = "購入対象のアイテムが見つかりませんでした。\nサポートにお問い合わせください。\n注文番号：{0}";
        /// <summary>
        /// {0} takes the order number and {1} the error code. The error code is shown inside
        /// brackets after a gbl_ prefix, so a code "x" appears as [gbl_x].
        /// </summary>
        public static readonly string ErrorWordOtherProblem = "購入に失敗しました。\nアプリを再起動し、再度課金手順を実行してください。\n\n問題が解消されない場合は、サポートまでお問い合わせください。\n(お問い合わせの際には下記のコードをお伝えください。)\n・注文番号：{0}\n・エラーコード[gbl_{1}]";

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(201);
            return array;
        }
    }
}
