/*
 * Runs in-app purchases through the Google Play billing plugin, with the game server starting and
 * finishing each order. OnEnable subscribes to the plugin's static events and initializes billing
 * once, and the plugin's replies then arrive through the private handlers. Each flow first fetches
 * the server's product list and queries the store inventory, then goes purchase → server finish →
 * consume. The public entry points and the handlers share state through fields: the SKU list, the
 * product in progress and three callback fields. Each entry point stores its callbacks in those
 * fields, and the handler that runs later reads them.
 */
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Prime31;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Payment
{
    public class GooglePlayPaymentController : Selririx.Moefan.Managers.PlatformPaymentController
    {
        /// <summary>
        /// Response codes the plugin passes to purchaseFailedEvent. Only IABHELPER_USER_CANCELLED
        /// and BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED get their own branch there, and any other
        /// code reaches the default branch.
        /// </summary>
        public const int BILLING_RESPONSE_RESULT_OK = 0;
        public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;
        public const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3;
        public const int BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE = 4;
        public const int BILLING_RESPONSE_RESULT_DEVELOPER_ERROR = 5;
        public const int BILLING_RESPONSE_RESULT_ERROR = 6;
        public const int BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED = 7;
        public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;
        public const int IABHELPER_ERROR_BASE = -1000;
        public const int IABHELPER_REMOTE_EXCEPTION = -1001;
        public const int IABHELPER_BAD_RESPONSE = -1002;
        public const int IABHELPER_VERIFICATION_FAILED = -1003;
        public const int IABHELPER_SEND_INTENT_FAILED = -1004;
        public const int IABHELPER_USER_CANCELLED = -1005;
        public const int IABHELPER_UNKNOWN_PURCHASE_RESPONSE = -1006;
        public const int IABHELPER_MISSING_TOKEN = -1007;

        /// <summary>
        /// Makes OnEnable call GoogleIAB.init only the first time, so disabling and re-enabling the
        /// controller does not initialize billing again.
        /// </summary>
        private bool Initialized = false;
        /// <summary>
        /// Starts false and is changed only by the plugin's billing-support events, so
        /// ShowPaymentList reports billing as unavailable until billingSupportedEvent has arrived.
        /// </summary>
        private bool IsBillingSupported = false;
        /// <summary>
        /// Set only after the server accepts a purchase start. The ITEM_ALREADY_OWNED branch uses
        /// it to consume the stuck product, and it is cleared after a cancel, another failure or a
        /// successful consume.
        /// </summary>
        private string currentProductId;
        private GameObject paymentListContainerObject;
        private GameObject paymentItemPrefab;
        private List<PaymentItem> myPaymentItems;
        private GoogleSkuInfo currentSku;
        /// <summary>
        /// Store SKUs from the latest inventory query. Purchase and consumePurchaseSucceededEvent
        /// look products up here, so an inventory query must have succeeded first.
        /// </summary>
        private List<GoogleSkuInfo> currentSkuList;
        private string bilingNotSupportError = string.Empty;
        /// <summary>
        /// Callback slots that ShowPaymentList, Restore and Purchase overwrite to select what the
        /// shared plugin handlers do next, for example whether an inventory result builds the list
        /// or completes a restore.
        /// </summary>
        private System.Action<List<PaymentItemViewInfo>> onQueryInventorySucceededEvent;
        private System.Action onPurchaseSucceededEvent;
        private System.Action onPurchaseFailedEvent;

        public GooglePlayPaymentController()
        { }

        public override void OnEnable()
        {
            // The plugin events are static, so every handler added here must be removed in
            // OnDisable, or a disabled controller would keep receiving billing results.
            GoogleIABManager.billingSupportedEvent += this.billingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += this.billingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += this.queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += this.queryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += this.purchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent += this.purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += this.purchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += this.consumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += this.consumePurchaseFailedEvent;

            if (!Initialized)
            {
                GoogleIAB.init(GlobalSetting.GooglePlayLicenseKey);
                // With auto-verification on, the plugin checks purchase signatures itself before
                // reporting success, and the server still receives the signature in
                // sendSuccessRequest.
                GoogleIAB.setAutoVerifySignatures(true);
                Initialized = true;
            }
        }

        public override void OnDisable()
        {
            GoogleIABManager.billingSupportedEvent -= this.billingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent -= this.billingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent -= this.queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent -= this.queryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= this.purchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent -= this.purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent -= this.purchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent -= this.consumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent -= this.consumePurchaseFailedEvent;
        }

        public override void OnApplicationQuit()
        {
            GoogleIAB.unbindService();
        }

        private void billingSupportedEvent()
        {
            Debug.Log("Call billingSupportedEvent");
            this.IsBillingSupported = true;
        }

        private void billingNotSupportedEvent(string error)
        {
            Debug.Log("Call billingNotSupportedEvent: " + error);
            this.IsBillingSupported = false;
            this.bilingNotSupportError = error;
        }

        /// <summary>
        /// Fetches the server's product list and then queries the store for those product ids. The
        /// list is delivered later through queryInventorySucceededEvent, not from this method.
        /// </summary>
        public override void ShowPaymentList(System.Action<List<PaymentItemViewInfo>> onSuccess, System.Action onFailure)
        {
            var menu = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance;
            menu.ShowLoadIndicator();

            if (this.IsBillingSupported)
            {
                var request = new AndroidPaymentListApiRequest();
                request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataList<PaymentItem>>(success =>
                    {
                        this.myPaymentItems = success.GetApiResponse().Data.entry;
                        List<string> productIdList = this.myPaymentItems.Map(e => e.productId);

                        // Only the list callback is kept, so an inventory result in this flow
                        // builds the item list instead of acting as a restore.
                        this.onQueryInventorySucceededEvent = onSuccess;
                        this.onPurchaseSucceededEvent = null;
                        this.onPurchaseFailedEvent = null;

                        GoogleIAB.queryInventory(productIdList.ToArray());
                    },
                    failed =>
                    {
                        var menuManager = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance;
                        menuManager.HideLoadIndicator();
                        onFailure.Invoke();
                        return false;
                    });
                request.Send();
            }
            else
            {
                // When billing is not supported, the user sees a dialog and onFailure runs when it
                // is closed, so no server request is made.
                menu.OpenDialogPopupWindow("確認", "課金が出来ない状態になっています。設定をご確認の上実施してください。", () => { onFailure.Invoke(); });
            }
        }

        /// <summary>
        /// Uses the same server-list and inventory query as ShowPaymentList, but with the purchase
        /// callbacks set, so an inventory with no pending purchases ends by calling onSuccess.
        /// </summary>
        public override void Restore(PaymentTransaction paymentTransaction, System.Action onSuccess, System.Action onFailure)
        {
            if (this.IsBillingSupported)
            {
                var menu = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance;
                menu.ShowLoadIndicator();

                var request = new AndroidPaymentListApiRequest();
                request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataList<PaymentItem>>(success =>
                    {
                        this.myPaymentItems = success.GetApiResponse().Data.entry;
                        List<string> productIdList = this.myPaymentItems.Map(e => e.productId);

                        this.onQueryInventorySucceededEvent = null;
                        this.onPurchaseSucceededEvent = onSuccess;
                        this.onPurchaseFailedEvent = onFailure;

                        GoogleIAB.queryInventory(productIdList.ToArray());
                    },
                    failed =>
                    {
                        var menuManager = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance;
                        menuManager.HideLoadIndicator();
                        onFailure.Invoke();
                        return false;
                    });
                request.Send();
            }
            else
            {
                // With billing unsupported there is nothing to restore, so the restore is reported
                // as successful at once.
                onSuccess.Invoke();
            }
        }

        /// <summary>
        /// Handles every inventory result, and the first matching branch decides the flow. Pending,
        /// unconsumed purchases take priority: after the dialog, only purchases[0] is sent to the
        /// server, and its consume result finishes the flow. Otherwise the list is built if a list
        /// callback is waiting, or a restore is completed.
        /// </summary>
        private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            Debug.Log(@"queryInventorySucceededEvent. total purchases: {0}, total skus: {1}".Formats(purchases.Count, skus.Count));
            Prime31.Utils.logObject(purchases);
            Prime31.Utils.logObject(skus);
            if (purchases.Count > 0)
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                    "確認", 
                    "購入途中の情報が存在しますので、復元を開始します。", () => { 
                        this.currentSkuList = skus;
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
                        this.sendSuccessRequest(purchases[0]);
                    });
            }
            else if (this.onQueryInventorySucceededEvent != null)
            {
                this.currentSkuList = skus;
                var itemList = new List<PaymentItemViewInfo>();

                // Walks the server's items in server order and skips any that has no matching
                // store SKU, so the store's prices and the server's coin amounts are joined by
                // productId.
                foreach (var myPaymentItem in this.myPaymentItems)
                {
                    var sku = skus.FindOption(s => s.productId == myPaymentItem.productId);
                    if (!sku.IsDefined()) continue;
                    var paymentItem = myPaymentItem;

                    // Load yields a nested option, and FlatMap flattens it into one optional
                    // monthly limit. With no limit stored, GetOrElse(true) lets the user buy.
                    // Example: limit 5000, used 4500, so remain is 500, and a price of 600 gives
                    // false.
                    var canUserPurchase = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<Option<long>>(MemoryStorageManager.StorageKey.UsableMoneyLimitation)
                        .FlatMap(maybeLimitation => maybeLimitation)
                        .Map(limitation =>
                        {
                            var remain = limitation - ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.usedMoneyInThisMonth;
                            // Converts store micro-units to whole currency units, for example
                            // 120000000 micros gives 120, for the comparison with the remaining
                            // allowance.
                            var paymentMicroPrice = sku.Get().priceAmountMicros / 1000000;
                            return (remain >= paymentMicroPrice).Wrap();
                        })
                        .GetOrElse(true);
                    
                    var info = new PaymentItemViewInfo();
                    info.productId = sku.Get().productId;
                    info.amount = paymentItem.coin;
                    info.description = paymentItem.description;
                    info.price = sku.Get().price;
                    info.userCanBuy = canUserPurchase;
                    info.valuable = paymentItem.valuable;
                    // Divides by 1000000.0 so the displayed numeric price keeps its fraction, for
                    // example 99500000 micros gives 99.5.
                    info.priceAmount = sku.Get().priceAmountMicros/1000000.0;
                    
                    itemList.Add(info);
                }
                this.onQueryInventorySucceededEvent(itemList);
                // Clearing the callback makes a later inventory result, such as one from a
                // restore, not rebuild the list.
                this.onQueryInventorySucceededEvent = null;
            }
            else if (this.onPurchaseSucceededEvent != null)
            {
                this.onPurchaseSucceededEvent();
            }
        }
        
        /// <summary>
        /// A failed inventory query in either the list or the restore flow ends with a dialog and a
        /// return to the title scene.
        /// </summary>
        private void queryInventoryFailedEvent(string error)
        {
            Debug.Log("queryInventoryFailedEvent Error {0}".Formats(error));

            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", 
                "アイテム一覧の取得に失敗しました。\n{0}".Formats(error),
                () => { ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title); });
        }

        private void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
        {
            Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
        }

        /// <summary>
        /// Locks the Android back key, asks the server to open an order, then starts the store
        /// purchase with the payload the server returned. The back key is unlocked only in the
        /// purchase-failed and consume handlers.
        /// </summary>
        public override void Purchase(string productId, double price, System.Action onSuccess, System.Action onFailure)
        {
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();

            // Remembers the SKU for the requested product from the last inventory query.
            this.currentSku = this.currentSkuList.Find(s => s.productId == productId);

            var request = new AndroidPaymentStartApiRequest(productId);
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<AndroidPaymentTransaction>>(success =>
                {
                    var payload = success.GetApiResponse().Data.entry.payload;
                    Debug.Log("Start Purchase Success. DeveloperPayload[{0}]".Formats(payload));

                    // Recorded only after the server accepts the order, so the ITEM_ALREADY_OWNED
                    // branch knows which product to consume.
                    this.currentProductId = productId;

                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
                    this.onPurchaseSucceededEvent = onSuccess;
                    this.onPurchaseFailedEvent = onFailure;
                    // The server's payload is passed to the store as the developer payload of the
                    // purchase.
                    GoogleIAB.purchaseProduct(productId, payload);
                },
                failed =>
                {
                    string error = failed.GetApiResponse().Error;

                    // A missing-product error from the server gets its own message, and every
                    // other error shows the raw server error. Both call onFailure when the dialog
                    // closes.
                    if (error == AndroidPaymentStartApiRequest.ErrorCodeProductNotFound)
                    {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー",
                            AndroidPaymentStartApiRequest.ErrorWordProductNotFound, () => { onFailure.Invoke(); });
                    }
                    else
                    {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー",
                            "購入開始に失敗しました。\n{0}".Formats(failed.GetApiResponse().Error), () => { onFailure.Invoke(); });
                    }
                    return false;
                });
            request.Send();
        }

        private void purchaseSucceededEvent(GooglePurchase purchase)
        {
            Debug.Log("purchaseSucceededEvent: " + purchase);

            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();

            this.sendSuccessRequest(purchase);
        }

        /// <summary>
        /// Sends the purchase's signature and original JSON to the server to be credited. The
        /// product is consumed only after the server accepts it or reports it as already credited,
        /// and consuming lets the same product be bought again.
        /// </summary>
        private void sendSuccessRequest(GooglePurchase purchase)
        {
            var request = new AndroidPaymentFinishApiRequest(purchase.signature, purchase.originalJson);
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<User>>(success =>
            {
                // Applies the user data returned by the server, such as the wallet, before the
                // consume starts.
                ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(success.GetApiResponse().Data.entry);

                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
                GoogleIAB.consumeProduct(purchase.productId);
            },
            failed =>
            {
                string error = failed.GetApiResponse().Error;

                // The server already credited this order, so the product is consumed without
                // crediting it again.
                if (error == AndroidPaymentFinishApiRequest.ErrorCodeAlreadyPurchased)
                {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
                    GoogleIAB.consumeProduct(purchase.productId);
                }
                else if (error == AndroidPaymentFinishApiRequest.ErrorCodeProductNotFound)
                {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー",
                        AndroidPaymentFinishApiRequest.ErrorWordProductNotFound.Formats(purchase.orderId), () =>
                        {
                            if (this.onPurchaseFailedEvent != null)
                            {
                                this.onPurchaseFailedEvent();
                            }
                        });
                }
                else if (error == AndroidPaymentFinishApiRequest.ErrorCodeOrderVerifyFailed)
                {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー",
                        AndroidPaymentFinishApiRequest.ErrorWordOrderVerifyFailed, () =>
                        {
                            if (this.onPurchaseFailedEvent != null)
                            {
                                this.onPurchaseFailedEvent();
                            }
                        });
                }
                else
                {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー",
                        AndroidPaymentFinishApiRequest.ErrorWordOtherProblem.Formats(purchase.orderId, error), () =>
                        {
                            if (this.onPurchaseFailedEvent != null)
                            {
                                this.onPurchaseFailedEvent();
                            }
                        });
                }
                return false;
            });
            request.Send();
        }

        /// <summary>
        /// Unlocks the back key and hides the indicator first, because every branch below ends the
        /// purchase attempt.
        /// </summary>
        private void purchaseFailedEvent(string error, int code)
        {
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
            Debug.Log("purchaseFailedEvent: " + error + ", " + code);
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();

            switch (code)
            {
                case IABHELPER_USER_CANCELLED:
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("購入キャンセル", "購入がキャンセルされました。", null);
                    this.currentProductId = null;
                    break;
                // The store still holds an unconsumed copy of this product. If this session
                // started the purchase, the dialog consumes it, which leads on to
                // consumePurchaseSucceededEvent. Otherwise the purchase failure callback runs.
                case BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED:
                    {
                        if (this.currentProductId != null)
                        {
                            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー", "以前の購入が完了していないアイテムです。購入完了状態にします。", () =>
                                {
                                    GoogleIAB.consumeProduct(this.currentProductId);
                                });
                        }
                        else if (this.onPurchaseFailedEvent != null)
                        {
                            this.onPurchaseFailedEvent();
                        }
                    }
                    break;
                default:
                    {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー",
                            "購入に失敗しました。\n{0}".Formats(code), () =>
                            {
                                if (this.onPurchaseFailedEvent != null)
                                {
                                    this.onPurchaseFailedEvent();
                                }
                            });
                        this.currentProductId = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// Final step of a purchase or restore. It reports the sale with the SKU's currency and
        /// decimal price, for example 120000000 micros gives 120.0, shows the completion dialog and
        /// runs the success callback when the dialog is closed.
        /// </summary>
        private void consumePurchaseSucceededEvent(GooglePurchase purchase)
        {
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();

            Debug.Log("consumePurchaseSucceededEvent: {0} ".Formats(purchase.productId) + purchase);

            // The SKU is looked up in the list from the last inventory query, so the consumed
            // product must have been in that query.
            var currentSkuInfo = this.currentSkuList.Find(l => l.productId == purchase.productId);
            double purchasedPriceAmount = currentSkuInfo.priceAmountMicros / 1000000.0;

            ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SendPaymentAction(purchase.productId, currentSkuInfo.priceCurrencyCode, purchasedPriceAmount);
            
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("購入完了", "購入が完了しました。", () =>
                {
                    if (this.onPurchaseSucceededEvent != null)
                    {
                        this.onPurchaseSucceededEvent();
                    }
                });
            
            // Cleared here, before the user closes the dialog, so the callback runs with no
            // product in progress.
            this.currentProductId = null;
        }

        /// <summary>
        /// A failed consume leaves the purchase credited on the server but still owned in the
        /// store, so it reappears as a pending purchase in the next inventory query.
        /// </summary>
        private void consumePurchaseFailedEvent(string error)
        {
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();

            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
            Debug.Log("consumePurchaseFailedEvent: " + error);

            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー", 
                "アイテムの消費に失敗しました。 {0}".Formats(error), () =>
            {
                if (this.onPurchaseFailedEvent != null)
                {
                    this.onPurchaseFailedEvent();
                }
            });
        }
    }
}
