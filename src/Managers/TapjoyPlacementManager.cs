using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TapjoyUnity;
using Selririx.Framework;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Managers {

/// <summary>
/// Tapjoyと連動するマネージャー
/// </summary>
public class TapjoyPlacementManager : ApplicationSelririxMonoBehaviour<TapjoyPlacementManager> {
    /// <summary>
    /// Passed to TJPlacement.CreatePlacement and used as keys in both maps. The two offer walls get
    /// the longer wait in Wait.
    /// </summary>
    public static class PlacementNames {
        public static readonly string OfferWall = "OfferWallInStore";
        public static readonly string OfferWallInHome = "OfferWallInHome";
        public static readonly string BattleLose = "Announcement_BattleLose";
        public static readonly string HomeTop = "Announcement_HomeTop";
        public static readonly string GachaTop = "Announcement_GachaTop";
        public static readonly string EnhancementTop = "Announcement_EnhancementTop";
        public static readonly string EvolutionTop = "Announcement_EvolutionTop";
        public static readonly string DateTop = "Announcement_DateTop";
    }

    /// <summary>
    /// Holds one placement per name. Only SaveCache takes lockObject.
    /// </summary>
    Dictionary<string, TJPlacement> cachedTJPlacement = new Dictionary<string, TJPlacement>();
    /// <summary>
    /// Holds one dismiss listener per name. A listener is not removed after it fires, so it runs
    /// again on each later dismiss of that name until SetDismiss replaces or clears it.
    /// </summary>
    Dictionary<string, Action> onDismissListenerMap = new Dictionary<string, Action>();
    object lockObject = new object();

    void Awake() {
    }

    // Tjプレースメントのイベント登録
    void OnEnable() {
        // Interstitial and Offerwall
        TJPlacement.OnContentDismiss += OnContentDismiss;
        TJPlacement.OnContentReady += OnContentReady;
        TJPlacement.OnContentShow += OnContentShow;
        TJPlacement.OnPurchaseRequest += OnPurchaseRequest;
        TJPlacement.OnRequestFailure += OnRequestFailure;
        TJPlacement.OnRequestSuccess += OnRequestSuccess;
        TJPlacement.OnRewardRequest += OnRewardRequest;

        // Currency
        Tapjoy.OnAwardCurrencyResponse += OnAwardCurrencyResponse;
        Tapjoy.OnAwardCurrencyResponseFailure += OnAwardCurrencyResponseFailure;
        Tapjoy.OnSpendCurrencyResponse += OnSpendCurrencyResponse;
        Tapjoy.OnSpendCurrencyResponseFailure += OnSpendCurrencyResponseFailure;
        Tapjoy.OnGetCurrencyBalanceResponse += OnGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure += OnGetCurrencyBalanceResponseFailure;
        Tapjoy.OnEarnedCurrency += OnEarnedCurrency;
    }

    /// <summary>
    /// Removes exactly the handlers added in OnEnable, so enabling again does not subscribe twice.
    /// Any handler added there needs its removal here.
    /// </summary>
    void OnDisable() {
        TJPlacement.OnRequestSuccess -= OnRequestSuccess;
        TJPlacement.OnRequestFailure -= OnRequestFailure;

        TJPlacement.OnContentReady -= OnContentReady;
        TJPlacement.OnContentShow -= OnContentShow;
        TJPlacement.OnContentDismiss -= OnContentDismiss;
        TJPlacement.OnPurchaseRequest -= OnPurchaseRequest;
        TJPlacement.OnRewardRequest -= OnRewardRequest;

        Tapjoy.OnAwardCurrencyResponse -= OnAwardCurrencyResponse;
        Tapjoy.OnAwardCurrencyResponseFailure -= OnAwardCurrencyResponseFailure;
        Tapjoy.OnSpendCurrencyResponse -= OnSpendCurrencyResponse;
        Tapjoy.OnSpendCurrencyResponseFailure -= OnSpendCurrencyResponseFailure;
        Tapjoy.OnGetCurrencyBalanceResponse -= OnGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure -= OnGetCurrencyBalanceResponseFailure;
        Tapjoy.OnEarnedCurrency -= OnEarnedCurrency;
    }

    /// <summary>
    /// Only these four are preloaded. ShowPlacementByCache for any other name finds no entry and
    /// just runs onDismiss.
    /// </summary>
    public void PreLoad() {
        this.LoadStart(PlacementNames.HomeTop);
        this.LoadStart(PlacementNames.EnhancementTop);
        this.LoadStart(PlacementNames.EvolutionTop);
        this.LoadStart(PlacementNames.DateTop);
    }

    private void LoadStart(string name) {
        // A repeat LoadStart for the same name replaces the cached placement with this new
        // request.
        var placement = TJPlacement.CreatePlacement(name);
        placement.RequestContent();
        this.SaveCache(placement);
    }

    private void SaveCache(TJPlacement placement) {
        lock (lockObject) {
            var name = placement.GetName();
            var old = cachedTJPlacement.GetValueOption(name);
            // Dictionary.Add throws on an existing key, so the old entry is removed first.
            if (old.IsDefined()) {
                cachedTJPlacement.Remove(name);
            }
            cachedTJPlacement.Add(name, placement);
        }
    }

    private void SetDismiss(string name, Action onDismiss) {
        if (onDismissListenerMap.ContainsKey(name)) {
            onDismissListenerMap.Remove(name);
        }
        // A null onDismiss only clears the previous listener.
        if (onDismiss != null) {
            onDismissListenerMap.Add(name, onDismiss);
        }
    }

    public void ShowPlacementByCache(string name, Action onDismiss = null) {
        var option = cachedTJPlacement.GetValueOption(name);
        // If nothing is cached or the content is not ready yet, nothing is shown and onDismiss
        // runs at once, so the caller carries on as if the ad had been closed. No listener is
        // registered in that case.
        if (option.IsDefined() && option.Get().IsContentReady() == true) {
            SetDismiss(name, onDismiss);
            option.Get().ShowContent();
        } else {
            if (onDismiss != null) {
                onDismiss();
            }
        }
    }

    /// <summary>
    /// Always makes a new request and ignores the cache. The listener is set before the coroutine
    /// starts, so it is in place when the content closes. onFailure must not be null, because it is
    /// called without a check.
    /// </summary>
    public void ShowPlacement(string name, Action onFailure, Action onDismiss = null, bool useIndicator = true) {
        SetDismiss(name, onDismiss);
        this.StartCoroutine(this.Wait(name, onFailure, useIndicator));
    }

    private IEnumerator Wait(string name, Action onFailure, bool useIndicator) {
        var placement = TJPlacement.CreatePlacement(name);
        if (placement != null) {
            if (useIndicator) {
                GlobalMenuManager.Instance.ShowLoadIndicator();
            }

            placement.RequestContent();

            // The total is split over ten waits: 3 s / 10 = 0.3 s each, and 20 s / 10 = 2 s for
            // offer walls.
            var totalWaitTime = 3f;
            if (name == PlacementNames.OfferWall || name == PlacementNames.OfferWallInHome) {
                totalWaitTime = 20f;
            }

            var retry = 10f;
            var waitTime = totalWaitTime / retry;
            // retry-- is post-decrement, so the loop tests 10 down to 0. That gives up to 11
            // waits, i.e. 3.3 s or 22 s. The ready check comes first and ends the loop without
            // touching retry.
            for (; placement.IsContentReady() == false && retry-- >= 0f;) {
                yield return new WaitForSeconds(waitTime);
            }

            // The indicator is hidden on both outcomes, before ShowContent or onFailure.
            if (placement.IsContentReady() == true) {
                if (useIndicator) {
                    GlobalMenuManager.Instance.HideLoadIndicator();
                }
                placement.ShowContent();
            } else {
                if (useIndicator) {
                    GlobalMenuManager.Instance.HideLoadIndicator();
                }
                onFailure();
            }
        } else {
            // No indicator was shown on this path, so there is nothing to hide.
            onFailure();
        }
    }

    /// <summary>
    /// Called after an Interstitial or Offerwall ad is dismissed.
    /// </summary>
    /// <param name='placement'>The TJPlacement whose ad content was dismissed.</param>
    private void OnContentDismiss(TJPlacement placement) {
        Debug.Log("CALL OnContentDismiss: " + placement.GetName());

        // Fires for any dismissed placement with this name, whether it was shown from the cache or
        // by ShowPlacement.
        var option = onDismissListenerMap.GetValueOption(placement.GetName());
        if (option.IsDefined()) {
            option.Get()();
        }
    }

    /// <summary>
    /// Called when content is available for an Interstitial or Offerwall placement.
    /// </summary>
    /// <param name='placement'>The TJPlacement that is now ready.</param>
    private void OnContentReady(TJPlacement placement) {
        Debug.Log("CALL OnContentReady: " + placement.GetName());
    }

    /// <summary>
    /// Called after an Interstitial or Offerwall ad is shown.
    /// </summary>
    /// <param name='placement'>The TJPlacement whose ad content was shown.</param>
    private void OnContentShow(TJPlacement placement) {
        Debug.Log("CALL OnContentShow: " + placement.GetName());
    }

    /// <summary>
    /// Called when a purchase request is received from a placement.
    /// </summary>
    /// <param name='placement'>The TJPlacement associated with this request.</param>
    /// <param name='request'>The TJActionRequest.</param>
    /// <param name='productId'>The product id.</param>
    private void OnPurchaseRequest(TJPlacement placement, TJActionRequest request, string productId) {
        Debug.Log("CALL OnPurchaseRequest: " + placement.GetName() + ", " + productId);
    }

    /// <summary>
    /// Called if an Interstitial or Offerwall content request fails.
    /// </summary>
    /// <param name='placement'>The TJPlacement whose content request failed.</param>
    /// <param name='error'>The description of the error.</param>
    private void OnRequestFailure(TJPlacement placement, string error) {
        Debug.Log("CALL OnRequestFailure: " + placement.GetName() + ", " + error);
    }

    /// <summary>
    /// Called when Interstitial or Offerwall content is successfully preloaded from the server.
    /// </summary>
    /// <param name='placement'>The TJPlacement whose content request succeeded.</param>
    private void OnRequestSuccess(TJPlacement placement) {
        Debug.Log("CALL OnRequestSuccess: " + placement.GetName());
    }

    /// <summary>
    /// Called when a reward request is received from a placement.
    /// </summary>
    /// <param name='placement'>The TJPlacement associated with this request.</param>
    /// <param name='request'>The TJActionRequest.</param>
    /// <param name='itemId'>The item id in the offer.</param>
    /// <param name='quantity'>The quantity of item to be awarded.</param>
    private void OnRewardRequest(TJPlacement placement, TJActionRequest request, string itemId, int quantity) {
        // Only logged; no item is granted here.
        Debug.Log("CALL OnRewardRequest: " + placement.GetName() + ", " + itemId + ", " + quantity);
    }

    /// <summary>
    /// (Android Only) Calls when Tapjoy has successfully dispensed bonus currency for any reason, typically from Display Ads, Currency Server-To-Server Callbacks, Offerwall rewards.
    /// </summary>
    /// <param name='currencyName'>The name of the currency bonus awarded.</param>
    /// <param name='balance'>The balance of the currency.</param>
    private void OnAwardCurrencyResponse(string currencyName, int balance) {
        Debug.Log("CALL OnAwardCurrencyResponse: " + currencyName + ", " + balance);
    }

    /// <summary>
    /// (Android Only) Calls when Tapjoy fails to dispense bonus currency.
    /// </summary>
    /// <param name='errorMessage'>The failure message.</param>
    private void OnAwardCurrencyResponseFailure(string errorMessage) {
        Debug.Log("CALL OnAwardCurrencyResponseFailure: " + errorMessage);
    }

    /// <summary>
    /// (Android Only) Calls when Tapjoy has successfully spent earned currency.
    /// </summary>
    /// <param name='currencyName'>The name of the spent currency.</param>
    /// <param name='balance'>The new balance of the currency.</param>
    private void OnSpendCurrencyResponse(string currencyName, int balance) {
        Debug.Log("CALL OnSpendCurrencyResponse: " + currencyName + ", " + balance);
    }

    /// <summary>
    /// (Android Only) Calls when Tapjoy fails to spend earned currency.
    /// </summary>
    /// <param name='errorMessage'>The failure message.</param>
    private void OnSpendCurrencyResponseFailure(string errorMessage) {
        Debug.Log("CALL OnSpendCurrencyResponseFailure: " + errorMessage);
    }

    /// <summary>
    /// (Android Only) Calls when Tapjoy has fetched the balance of the specified currency.
    /// </summary>
    /// <param name='currencyName'>The name of the currency type.</param>
    /// <param name='balance'>The balance of the currency.</param>
    private void OnGetCurrencyBalanceResponse(string currencyName, int balance) {
        Debug.Log("CALL OnGetCurrencyBalanceResponse: " + currencyName + ", " + balance);
    }

    /// <summary>
    /// (Android Only) Calls when Tapjoy fails to retrieve the balance of the specified currency.
    /// </summary>
    /// <param name='errorMessage'>The failure message.</param>
    private void OnGetCurrencyBalanceResponseFailure(string errorMessage) {
        Debug.Log("CALL OnGetCurrencyBalanceResponseFailure: " + errorMessage);
    }

    /// <summary>
    /// (Android Only) Calls when Tapjoy has indicated Tapjoy has dispensed currency to the user after the device goes to sleep or is offline.
    /// </summary>
    /// <param name='currencyName'>The name of currency earned.</param>
    /// <param name='amount'>The amount of earned currency.</param>
    private void OnEarnedCurrency(string currencyName, int amount) {
        Debug.Log("CALL OnEarnedCurrency: " + currencyName + ", " + amount);
    }
}
}
