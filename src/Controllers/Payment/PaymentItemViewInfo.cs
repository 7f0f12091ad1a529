namespace Selririx.Moefan.Controllers.Payment
{
    public class PaymentItemViewInfo
    {
        /// <summary>
        /// Must match the store's product id.
        /// </summary>
        public string productId; //should be identical to the one on platform
        public int amount; //amount of stone or coin to be purchased
        public string description;
        /// <summary>
        /// Display text only; priceAmount is the numeric value.
        /// </summary>
        public string price; // should be for display only
        public bool userCanBuy;
        public bool valuable;
        public double priceAmount;
    }
}
