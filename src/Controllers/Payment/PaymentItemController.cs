/*
 * Displays one purchasable product row and forwards a tap on it as a purchase request. Initialize
 * fills the labels and stores the product id and the numeric price, which OnTap later passes to
 * onPurchaseStart subscribers; the display price string is never sent on.
 */
using Selririx.Framework;
using Selririx.Moefan.Utils;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Selririx.Moefan.Controllers.Payment
{
    public class PaymentItemController : SelririxMonoBehaviour
    {
        public Text amountText;
        public Text descriptionText;
        public Text priceText;
        public Image valuableImage;

        public Button buyButton;

        public Text buyingLimitation;

        private string productId;
        private double priceValue;

        public event Action<string, double> onPurchaseStart;

        public void Initialize(
            string productId,
            int amount,
            string description,
            string price,
            bool userCanBuy,
            bool valuable,
            double priceValue
        )
        {
            this.amountText.text = NumberUtil.ToStringWithComma(amount);
            this.descriptionText.text = description;
            this.priceText.text = price;
            this.priceValue = priceValue;
            this.productId = productId;
            // Only turns buying off; with userCanBuy true the button and limitation label keep
            // whatever active state they already have.
            if (!userCanBuy)
            {
                SetUserNotAllowedToBuy();
            }
            if (valuable)
            {
                valuableImage.enabled = true;
            }
            else
            {
                valuableImage.enabled = false;
            }
        }

        private void SetUserNotAllowedToBuy()
        {
            buyButton.gameObject.SetActive(false);
            buyingLimitation.gameObject.SetActive(true);
        }

        public void OnTap()
        {
            // Unlike the events in the other payment controllers, this one has no empty default
            // delegate, so the null check keeps a tap with no subscriber from throwing.
            if (this.onPurchaseStart != null)
            {
                onPurchaseStart(productId, this.priceValue);
            }
        }
    }
}
