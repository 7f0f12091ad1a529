/*
 * Drives the in-app purchase flow: an age confirmation popup, then a store item window, then the
 * purchase through a platform controller. ShowList asks for a spending limit unless one is already
 * saved. ShowPaymentList fetches the product list from the platform controller and fills an
 * overlay window, and each item tap calls onPurchaseStart, which buys through the same controller.
 * The success and failure callbacks from ShowList are kept in fields so that both list failures
 * and purchase results reach them. Unity lifecycle events are forwarded to the platform
 * controller.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.Payment;
using Selririx.Moefan.Views.UI.PopupWindow;

namespace Selririx.Moefan.Managers
{
    public class PaymentManager : ApplicationSelririxMonoBehaviour<PaymentManager>
    {
        /// <summary>
        /// Non-null while the store window is open; ShowPaymentList returns early in that state,
        /// and only the purchase success path resets it to null.
        /// </summary>
        private PaymentWindowController paymentWindowController;
        private PlatformPaymentController platfromPaymentController;
        //商品のリストを取得して実行します
        private Action onSuccessEvent;
        /// <summary>
        /// Holds the callbacks from the latest ShowPaymentList call; a later call replaces those of
        /// an earlier one.
        /// </summary>
        private Action onFailureEvent;

        private PaymentInfoDao paymentInfoDao;
        private PaymentTransactionDao paymentTransactionDao;

        public void Awake()
        {
            this.paymentInfoDao = new PaymentInfoDao();
            this.paymentTransactionDao = new PaymentTransactionDao();

            // Every store call in this class goes through this one controller instance.
            this.platfromPaymentController = new GooglePlayPaymentController();
        }

        private void OnEnable()
        {
            Debug.Log("PaymentManager OnEnable");
            this.platfromPaymentController.OnEnable();
        }

        private void OnDisable()
        {
            Debug.Log("PaymentManager OnDisbale");
            this.platfromPaymentController.OnDisable();
        }

        private void OnApplicationQuit()
        {
            Debug.Log("PaymentManager OnApplicationQuit");
            this.platfromPaymentController.OnApplicationQuit();
        }

        public void ShowList(Action onSuccess, Action onFailed, Action onClose = null)
        {
            Action doOpenPaymentWindow = () => ShowPaymentList(onSuccess, onFailed, onClose);
            Action doNotOpenPaymentWindow = () => { if (onClose != null) { onClose(); } };
            // Cancelling or backing out of the age popup runs only onClose; onSuccess and onFailed
            // are not called in that case.
            OpenPaymentAgeConfirmWindow(doOpenPaymentWindow, doNotOpenPaymentWindow);
        }

        private void OpenPaymentAgeConfirmWindow(Action doOpenPaymentWindow, Action doNotOpenPaymentWindow)
        {
            // The outer Option tells whether a choice was ever saved, and the inner Option<long>
            // is the choice itself. A saved None therefore still counts as answered and skips the
            // popup.
            Option<Option<long>> savedLimitation = MemoryStorageManager.Instance.Load<Option<long>>(MemoryStorageManager.StorageKey.UsableMoneyLimitation);
            if (savedLimitation.IsDefined())
            {
                doOpenPaymentWindow();
            }
            else
            {
                PopupWindowView popup = GlobalMenuManager.Instance.OpenPopupWindow();
                popup.Initialize("あなたの年齢確認", (view) =>
                    {
                        GameObject prefab = Resources.Load<GameObject>("Prefabs/UI/PopupWindow/PopupWindowPaymentAgeConfirm");
                        PaymentAgeConfirmController controller = InstantiateAsChild(prefab).GetComponent<PaymentAgeConfirmController>();
                        // Hides the age popup while the fund settlement window is open and shows
                        // it again from that window's close callback.
                        controller.onTapFundSettlement += () =>
                            {
                                popup.gameObject.SetActive(false);
                                GlobalMenuManager.Instance.OpenFundSettlementWindow(() => popup.gameObject.SetActive(true));
                            };
                        controller.onTap += (Option<long> maybeLimitation) =>
                            {
                                // Saving the choice makes later ShowList calls skip this popup.
                                MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.UsableMoneyLimitation, maybeLimitation);
                                view.Dismiss();
                                doOpenPaymentWindow();
                                // Paired with the PushBackKeyAction call made after the popup is
                                // shown.
                                AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                            };
                        return controller.gameObject;
                    });
                popup.AddAction(new PopupWindowAction(PopupWindowActionType.Cancel, (view, content) =>
                    {
                        view.Dismiss();
                        doNotOpenPaymentWindow();
                        AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                    }));
                popup.Show(true);
                AndroidBackKeyManager.Instance.PushBackKeyAction(() =>
                    {
                        popup.Dismiss();
                        doNotOpenPaymentWindow();
                    });
            }
        }

        private void ShowPaymentList(Action onSuccess, Action onFailure, Action onClose)
        {
            // Returns without calling any callback when a window is already open, so repeated
            // requests do not stack windows.
            if (paymentWindowController != null)
            {
                return;
            }

            // Runs when the platform controller delivers the product list. It opens the overlay,
            // adds the Tapjoy entry first and then one entry per product, each wired to
            // onPurchaseStart.
            Action<List<PaymentItemViewInfo>> paymentListOnSuccess = list =>
            {
                GlobalMenuManager.Instance.ShowLoadIndicator();
                GameObject paymentWindow = Resources.Load<GameObject>("Prefabs/UI/OverlayWindow/PaymentWindow");
                paymentWindowController = GlobalMenuManager.Instance.OpenOverlay<PaymentWindowController>(paymentWindow);
                paymentWindowController.onCloseListener += onClose;
                paymentWindowController.AddTapjoyItem();

                foreach (var x in list)
                {
                    paymentWindowController.AddPaymentItem(x, onPurchaseStart);
                }
                GlobalMenuManager.Instance.HideLoadIndicator();
            };
            // Reads the field when it runs, so it reaches the onFailure assigned just below even
            // though this lambda is created first.
            Action paymentListOnFailure = () =>
            {
                if (this.onFailureEvent != null)
                {
                    this.onFailureEvent();
                }
            };

            this.onSuccessEvent = onSuccess;
            this.onFailureEvent = onFailure;

            this.platfromPaymentController.ShowPaymentList(paymentListOnSuccess, paymentListOnFailure);
        }

        /// <summary>
        /// ストア購入用のダイアログを表示します
        /// </summary>
        private void onPurchaseStart(string productId, double price)
        {
            // On success the stored onSuccess runs first; then the window is closed and the field
            // cleared so that ShowPaymentList can open a new one.
            Action onPurchaseSuccess = () =>
            {
                if (this.onSuccessEvent != null)
                {
                    this.onSuccessEvent();
                }
                if (paymentWindowController != null)
                {
                    paymentWindowController.OnClose();
                    paymentWindowController = null;
                }
            };

            Action onPurchaseFailure = () =>
            {
                if (this.onFailureEvent != null)
                {
                    this.onFailureEvent();
                }
            };

            this.platfromPaymentController.Purchase(productId, price, onPurchaseSuccess, onPurchaseFailure);
        }

        public void Restore(Action onNotOccurred, Action onSuccess, Action onFailure)
        {
            // Passes no transaction to the platform controller.
            this.platfromPaymentController.Restore(null, onSuccess, onFailure);
        }

    }
}
