/*
 * Defines an authenticated GET that lists the purchasable Android items from the payment host. The
 * JSON list is parsed into PaymentItem entries, and only status 200 counts as success.
 */
namespace Selririx.Moefan.Data.Api {

    using UnityEngine;
    using System.Collections.Generic;
    using Selririx.Moefan.Managers;
    using Selririx.Framework;
    using Selririx.Moefan.Models.Entities;

    public class AndroidPaymentListApiRequest :ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<PaymentItem>>,ApiDataList<PaymentItem>>
    {
        public AndroidPaymentListApiRequest(){
            uri     = GlobalSetting.Payment.HostWithPath("android/items");
            method  = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var codes = new List<int>();
            codes.Add(200);
            return codes;

        }


    }

}
