// Stand-in for Prime31's Google IAB plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo, Utils): not Prime31; billing is supported, the store knows the asked products but has no price for them, and every purchase is cancelled by the user, unless a test sets GoogleIAB.TestOnlyPurchaseResult. Events are raised on the engine's main loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	public class GooglePurchase
	{
		public string productId;
		public string orderId;
		public string originalJson;
		public string signature;
		public string developerPayload;

		public override string ToString() => "<GooglePurchase> productId: " + productId + ", orderId: " + orderId;
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string price = "";
		public long priceAmountMicros;
		public string priceCurrencyCode = "";

		public override string ToString() => "<GoogleSkuInfo> productId: " + productId;
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void BillingSupported() => Engine.Post(() => billingSupportedEvent?.Invoke());
		internal static void InventoryQueried(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) => Engine.Post(() => queryInventorySucceededEvent?.Invoke(purchases, skus));
		internal static void PurchaseSucceeded(GooglePurchase purchase) => Engine.Post(() => purchaseSucceededEvent?.Invoke(purchase));
		internal static void PurchaseFailed(string error, int response) => Engine.Post(() => purchaseFailedEvent?.Invoke(error, response));
		internal static void ConsumeSucceeded(GooglePurchase purchase) => Engine.Post(() => consumePurchaseSucceededEvent?.Invoke(purchase));
		internal static void ConsumeFailed(string error) => Engine.Post(() => consumePurchaseFailedEvent?.Invoke(error));
	}

	public static class GoogleIAB
	{
		// The plug-in's response code for a purchase the user cancelled.
		const int UserCancelled = -1005;
		static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();

		// Stand-in only, for tests: the next purchaseProduct succeeds with this purchase (its productId and payload filled
		// in if empty), then it is cleared. Nothing in the game sets it.
		public static GooglePurchase TestOnlyPurchaseResult;

		public static void init(string publicKey) => GoogleIABManager.BillingSupported();

		public static void setAutoVerifySignatures(bool shouldVerify) { }

		public static void unbindService() { }

		public static void queryInventory(string[] skus)
		{
			var infos = skus.Select(id => new GoogleSkuInfo { productId = id }).ToList();
			GoogleIABManager.InventoryQueried(owned.Values.Where(p => skus.Contains(p.productId)).ToList(), infos);
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			var purchase = TestOnlyPurchaseResult;
			TestOnlyPurchaseResult = null;
			if (purchase == null) {
				GoogleIABManager.PurchaseFailed("User canceled.", UserCancelled);
				return;
			}
			purchase.productId = purchase.productId ?? sku;
			purchase.developerPayload = purchase.developerPayload ?? developerPayload;
			owned[purchase.productId] = purchase;
			GoogleIABManager.PurchaseSucceeded(purchase);
		}

		public static void consumeProduct(string sku)
		{
			if (owned.TryGetValue(sku, out var purchase)) {
				owned.Remove(sku);
				GoogleIABManager.ConsumeSucceeded(purchase);
			} else {
				GoogleIABManager.ConsumeFailed("Item not owned: " + sku);
			}
		}
	}

	public static class Utils
	{
		public static void logObject(object obj) =>
			Debug.Log(obj is IEnumerable items && !(obj is string) ? "[" + string.Join(", ", items.Cast<object>()) + "]" : obj?.ToString() ?? "null");
	}
}
