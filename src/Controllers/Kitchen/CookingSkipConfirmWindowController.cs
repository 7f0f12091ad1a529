/*
 * Confirmation window for finishing a kitchen space's cooking early by paying from the wallet.
 * Initialize stores the space, recipe, food and cost, reads the wallet total and calls Render,
 * which fills the texts and starts a half-second timer for the remaining time and slider. The exec
 * button runs the caller's onExec when the wallet covers the cost, opens the payment window when
 * it does not, or offers a scene reload once the timer has seen the cooking finish. Both the close
 * button and the pushed Android back-key action close the overlay.
 */
using UnityEngine;
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using UnityEngine.UI;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Services;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Common;

namespace Selririx.Moefan.Controllers.Kitchen
{
    public class CookingSkipConfirmWindowController : OverlayWindowContentController
    {
        public Text descriptionText;
        public Text needCountText;
        public Text ownedCountText;
        public GameObject iconAreaGameObject;
    	public Text recipeNameText;
        public Text remainingTimeText;
        public Slider remainingSlider;
        public GameObject foodCellPrefab;

        public Color sufficientColor;
        public Color insufficientColor;

        // Action
        private Action onExec;
        private UserKitchenSpace userKitchenSpace;
        private CookingRecipe receipe;
        private Food food;
        private long needCount;
        private long ownedCount;

        /// <summary>
        /// Set by the timer when the remaining-time string becomes empty; from then on OnTapExec
        /// only offers a scene reload.
        /// </summary>
        private bool isCookingCompleted;

        // Coroutine
        private Coroutine updateRemainingTimeCoroutine;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="userKitchenSpace"></param>
        /// <param name="receipe"></param>
        /// <param name="food"></param>
        /// <param name="needCount"></param>
        /// <param name="onExec"></param>
        public void Initialize(UserKitchenSpace userKitchenSpace, CookingRecipe receipe, Food food, long needCount, Action onExec)
        {
            // A back-key action is pushed for this window; OnCloseButton deletes the first
            // back-key entry again after closing.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() =>
            {
                Close();
            });
            this.userKitchenSpace = userKitchenSpace;
            this.receipe = receipe;
            this.food = food;
            this.needCount = needCount;
            // ownedCount is the wallet total, not a food count, and is what IsSufficient compares
            // against needCount.
            ownedCount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.GetTotal();
            this.onExec = onExec;

            Render();
        }

        void Render()
        {
            var date = DateTime.Now;
            remainingTimeText.text = userKitchenSpace.GetRemainingTimeString(date);

            var go = Instantiate(foodCellPrefab);
            go.transform.SetParent(iconAreaGameObject.transform, false);
            var foodCellController = go.GetComponent<FoodCellController>();
            foodCellController.Initialize(food);

            recipeNameText.text = "{0}".Formats(food.name);
            needCountText.text = "{0}".Formats(needCount);
            ownedCountText.text = "{0}".Formats(ownedCount);
            // Sufficient means the total is at least the cost, e.g. 10 owned against a cost of 10
            // is sufficient; the description text and the cost color switch with it.
            if (IsSufficient())
            {
                descriptionText.text = "魔鉱石を使用してこの料理を完成させますか?".Formats(needCount);
                needCountText.color = sufficientColor;
            }
            else
            {
                descriptionText.text = "今すぐ完成するためには{0}魔鉱石必要です。\n魔鉱石が足りません。\n購入しますか？".Formats(needCount);
                needCountText.color = insufficientColor;
            }
            
            StartUpdateRemainingTime();
        }

        private bool IsSufficient()
        {
            return ownedCount >= needCount;
        }

        // 閉じる
        public void OnCloseButton()
        {
            Close();
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
        }

        // 実行ボタンタップ時のコールバック
        public void OnTapExec()
        {
            // Checked before the balance, so after completion neither onExec nor the payment
            // window is reached; the dialog's callback reserves a kitchen update and reloads the
            // scene.
            if (isCookingCompleted)
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", "完成している可能性がありますので、画面を更新します。",
                    () =>
                    {
                        KitchenService.ReserveUpdate();
                        ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Reload();
                    }
                );
            }
            else if (IsSufficient())
            {
                if (onExec != null)
                {
                    onExec();
                }
            }
            else
            {
                // 課金ウィンドウが閉じたときのコールバック
                var onClose = new Action(() => {
                    // When the payment window closes the wallet is read again and Render redraws,
                    // so a purchase that now covers the cost turns the window sufficient.
                    ownedCount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.GetTotal();
                    Render();
                });

                // 致命的なエラーになった時のコールバック
                var onWalletSelririxApiFatalError = new Action(() => {
                    ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                });

                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPaymentWindow(onClose, onWalletSelririxApiFatalError, null);
            }
        }

        // 残り時間を更新するコルーチンを始める
        void StartUpdateRemainingTime()
        {
            // Stopping the previous coroutine keeps a single timer running when Render is called
            // again after a payment.
            if (updateRemainingTimeCoroutine != null)
            {
                StopCoroutine(updateRemainingTimeCoroutine);
            }
            updateRemainingTimeCoroutine = StartCoroutine(UpdateRemainingTimeCoroutine());
        }

        // 残り時間を更新するコルーチン
        IEnumerator UpdateRemainingTimeCoroutine()
        {
            while (true)
            {
                SetReminingTimeText();
                yield return new WaitForSeconds(0.5f);
            }
        }

        // 残り時間のテキストを更新する
        void SetReminingTimeText()
        {
            var now = DateTime.Now;
            var time = userKitchenSpace.GetRemainingTimeString(now);
            // An empty remaining-time string is treated as completion: the flag is set and the
            // timer stops itself.
            if (time == String.Empty)
            {
                isCookingCompleted = true;
                if (updateRemainingTimeCoroutine != null)
                {
                    StopCoroutine(updateRemainingTimeCoroutine);
                }
            }
            else
            {
                var diffTime = userKitchenSpace.GetDiffTime(now);
                remainingSlider.minValue = 0;
                // The slider spans the recipe's duration in seconds and the diff is clamped into
                // it; for requireMinutes 30 the maximum is 1800, so a diff of 2000 seconds shows
                // as 1800 and a negative one as 0.
                remainingSlider.maxValue = receipe.requireMinutes * 60;
                remainingSlider.value = (float)diffTime.TotalSeconds;
                if (remainingSlider.value > remainingSlider.maxValue)
                {
                    remainingSlider.value = (float)remainingSlider.maxValue;
                }
                else if (remainingSlider.value < 0)
                {
                    remainingSlider.value = 0;
                }
                remainingTimeText.text = "{0}".Formats(time);
            }
        }
    }
}
