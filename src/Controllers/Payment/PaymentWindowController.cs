/*
 * Builds the purchase list inside an overlay window and ties its closing to the Android back key.
 * Awake blocks back-key actions, AddPaymentItem adds one row per product wired to the caller's
 * handler, and AddTapjoyItem optionally adds an offer-wall row, then unblocks the back key with an
 * action that closes the window. Until AddTapjoyItem runs, the back key therefore does nothing
 * here.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Utils;
using System;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using UnityEngine.Events;

namespace Selririx.Moefan.Controllers.Payment
{
    public class PaymentWindowController : OverlayWindowContentController
    {
        private ConfigurationDao configurationDao;

        public GameObject paymentListContainerObject;
        public GameObject paymentItemPrefab;
        public GameObject tapjoyItemPrefab;

        public Action onCloseListener = delegate { };

        void Awake()
        {
            configurationDao = new ConfigurationDao();

            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();
        }

        public void OnClose()
        {
            // This is the close-button path; the back-key action pushed in AddTapjoyItem goes
            // straight to DoOnClose and skips this removal.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
            DoOnClose();
        }

        private void DoOnClose()
        {
            onCloseListener();
            Close();
        }

        public void AddTapjoyItem()
        {
            // The offer-wall row is added only when the loaded configuration marks it active, but
            // the back-key setup at the end of this method runs either way.
            var configuration = configurationDao.LoadOrException(null);
            if (configuration.tapjoyOfferWallActive)
            {
                var tapjoyItem = Instantiate(tapjoyItemPrefab);
                tapjoyItem.transform.SetParent(paymentListContainerObject.transform, false);
                // Moves the row to the top of the list no matter how many payment items were added
                // before it.
                tapjoyItem.transform.SetAsFirstSibling();

                var button = tapjoyItem.GetComponent<Button>();
                button.onClick.AddListener(() =>
                {
                    ApplicationSelririxMonoBehaviour<TapjoyPlacementManager>.Instance.ShowPlacement(
                        TapjoyPlacementManager.PlacementNames.OfferWall,
                        () =>
                        {
                            // Callback handed to ShowPlacement that opens a popup saying the
                            // information could not be fetched.
                            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                                "確認", "情報の取得に失敗しました。", null
                            );
                        },
                        null,
                        true
                    );
                });
            }
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() =>
            {
                DoOnClose();
            });
        }

        public void AddPaymentItem(PaymentItemViewInfo paymentItem, Action<string, double> onPurchaseStart)
        {
            var paymentItemInstance = Instantiate(paymentItemPrefab);
            paymentItemInstance.transform.SetParent(paymentListContainerObject.transform, false);

            var paymentItemController = paymentItemInstance.GetComponent<PaymentItemController>();
            paymentItemController.Initialize(
                paymentItem.productId,
                paymentItem.amount,
                paymentItem.description,
                paymentItem.price,
                paymentItem.userCanBuy,
                paymentItem.valuable,
                paymentItem.priceAmount
            );
            // Subscribes with +=, so the handler receives the row's product id and numeric price
            // each time the row is tapped.
            paymentItemController.onPurchaseStart += onPurchaseStart;
        }
    }
}
