/*
 * Shows the monthly purchase cap for each of three age tiers and reports which tier the user taps.
 * Start writes each tier's Option into its label, and the tap handlers pass that same Option to
 * onTap subscribers, so the caps shown and the caps reported come from one set of fields.
 */
using Selririx.Moefan.Utils.Extensions;
using UnityEngine.UI;
using Selririx.Moefan.Utils;
using System;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Payment
{
    // 特定商取引法表示に基づくユーザーの年齢情報確認画面
    public class PaymentAgeConfirmController : SelririxMonoBehaviour
    {
        // 00 ~ 15歳
        public Text text00to15;
        // 16 ~ 19歳
        public Text text16to19;
        // 20歳 ~
        public Text text20toXX;

        // 各年齢の課金可能上限
        private readonly Option<long> limitation00to15 = new Some<long>(5000L);
        private readonly Option<long> limitation16to19 = new Some<long>(20000L);
        // 20歳 ~ は特に上限がないので None
        private readonly Option<long> limitation20toXX = new None<long>();

        /// <summary>
        /// Both events start with an empty delegate, so invoking them with no subscribers does
        /// nothing instead of throwing.
        /// </summary>
        public event Action<Option<long>> onTap = delegate { };
        public event Action onTapFundSettlement = delegate { };

        private void Start()
        {
            SetLimitation(text00to15, limitation00to15);
            SetLimitation(text16to19, limitation16to19);
            SetLimitation(text20toXX, limitation20toXX);
        }

        private void SetLimitation(Text text, Option<long> maybeLimitation)
        {
            // A None cap gets the no-limit label and returns early, so Get is reached only for a
            // Some value.
            if (!maybeLimitation.IsDefined())
            {
                text.text = "(制限なし)";
                return;
            }

            var limitation = maybeLimitation.Get();
            text.text = "(1か月 {0}円まで)".Formats(NumberUtil.ToStringWithComma(limitation));
        }

        public void OnTap00to15()
        {
            onTap(limitation00to15);
        }

        public void OnTap16to19()
        {
            onTap(limitation16to19);
        }

        public void OnTap20toXX()
        {
            onTap(limitation20toXX);
        }

        public void OnTapFundSettlement()
        {
            onTapFundSettlement();
        }
    }
}
