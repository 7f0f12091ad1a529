// Stand-in for the Tapjoy SDK parts src/TapjoyUnity and the managers use (Tapjoy, TJPlacement, TJActionRequest, TapjoyRuntimeCallbacks, Internal.ApiBindingAndroid): not Tapjoy; shows nothing and grants nothing: a placement's content request fails on the main loop, so it is never ready, and no currency is ever earned.
using System;
using UnityEngine;

namespace TapjoyUnity
{
	/// <summary>
	/// Only RequestContent raises anything: it posts OnRequestFailure for its placement on the main
	/// loop. Every other method returns at once without effect, and the currency and other
	/// placement events are never raised, unlike the SDK, which fires them from its native
	/// callbacks.
	/// </summary>
	public static class Tapjoy
	{
		public delegate void OnCurrencyHandler(string currencyName, int balance);
		public delegate void OnFailureHandler(string errorMessage);

		public static event OnCurrencyHandler OnAwardCurrencyResponse;
		public static event OnFailureHandler OnAwardCurrencyResponseFailure;
		public static event OnCurrencyHandler OnSpendCurrencyResponse;
		public static event OnFailureHandler OnSpendCurrencyResponseFailure;
		public static event OnCurrencyHandler OnGetCurrencyBalanceResponse;
		public static event OnFailureHandler OnGetCurrencyBalanceResponseFailure;
		public static event OnCurrencyHandler OnEarnedCurrency;

		public static void SetDebugEnabled(bool enable) { }
		public static void SetUserID(string userId) { }
		public static void SetUserLevel(int userLevel) { }
		public static void TrackEvent(string category, string name, string parameter1, string parameter2, long value) { }
		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId) { }
	}

	public class TJActionRequest { }

	public class TJPlacement
	{
		public delegate void OnPlacementHandler(TJPlacement placement);
		public delegate void OnRequestFailureHandler(TJPlacement placement, string error);
		public delegate void OnPurchaseRequestHandler(TJPlacement placement, TJActionRequest request, string productId);
		public delegate void OnRewardRequestHandler(TJPlacement placement, TJActionRequest request, string itemId, int quantity);

		public static event OnPlacementHandler OnRequestSuccess;
		public static event OnRequestFailureHandler OnRequestFailure;
		public static event OnPlacementHandler OnContentReady;
		public static event OnPlacementHandler OnContentShow;
		public static event OnPlacementHandler OnContentDismiss;
		public static event OnPurchaseRequestHandler OnPurchaseRequest;
		public static event OnRewardRequestHandler OnRewardRequest;

		readonly string name;

		TJPlacement(string name) { this.name = name; }

		public static TJPlacement CreatePlacement(string placementName) => new TJPlacement(placementName);

		public string GetName() => name;

		public void RequestContent() => Engine.Post(() => OnRequestFailure?.Invoke(this, "No content available"));

		public bool IsContentReady() => false;

		public void ShowContent() { }
	}

	public class TapjoyRuntimeCallbacks : MonoBehaviour
	{
		public virtual string GetFyberUserId() => string.Empty;
	}
}

namespace TapjoyUnity.Internal
{
	public static class ApiBindingAndroid
	{
		public static void Install() { }
	}
}
