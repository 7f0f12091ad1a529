/*
 * Fills the pause overlay with wave and treasure figures and handles its two modes: default, and
 * abandon-confirm. Every mode change pushes one back-key action to AndroidBackKeyManager and
 * counts it. That count lets close and abandon remove exactly what this overlay pushed. SetInfo
 * must be called once after the overlay opens, because it sets up the first mode and the first
 * back-key action.
 */
namespace Selririx.Moefan.Controllers.Battle
{
    using Selririx.Framework;
    using Selririx.Moefan.Controllers.Common.GlobalMenu;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Utils.Extensions;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class BattleSystemSettingOverlayController : OverlayWindowContentController
    {
        /// <summary>
        /// Counts the back-key actions this overlay has pushed and that are still on the stack, so it
        /// can remove exactly that many.
        /// </summary>
        private int backKeyActionCounter;
        public Text waveInfoText;
        public Text normalTreasureCountText;
        public Text rareTreasureCountText;
        public Text superRareTreasureCountText;
        public Text normalTreasureFoodCountText;
        public Text rareTreasureFoodCountText;
        public Text superRareTreasureFoodCountText;
        public GameObject defaultLabelObject;
        public GameObject abandonLabelObject;
        public GameObject abandonWarningObject;
        public GameObject defaultAbandonButtonObject;
        public GameObject abandonCommitButtonObject;
        public GameObject defaultCancelButtonObject;
        public GameObject abandonCommitCancelButtonObject;                

        private void AddBackKeyAction(Action action)
        {
            // The back key pops the action before running it, so a run action is no longer counted.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => { this.backKeyActionCounter--; action(); });
            this.backKeyActionCounter++;
        }

        /// <summary>
        /// Each call pushes one more action. For example, default then abandon-confirm leaves two
        /// counted actions: close and return-to-default.
        /// </summary>
        private void ChangeMode(bool defaultMode)
        {
            this.defaultLabelObject.SetActive(defaultMode);
            this.abandonLabelObject.SetActive(!defaultMode);
            this.abandonWarningObject.SetActive(!defaultMode);
            this.defaultAbandonButtonObject.SetActive(defaultMode);
            this.abandonCommitButtonObject.SetActive(!defaultMode);
            this.defaultCancelButtonObject.SetActive(defaultMode);
            this.abandonCommitCancelButtonObject.SetActive(!defaultMode);
            if (defaultMode)
            {
                this.AddBackKeyAction(() => this.DoOnClose());
            }
            else
            {
                this.AddBackKeyAction(() => this.DoOnCommitCancal());
            }
        }

        private void ClearBackKeyAction()
        {
            // Decrements before comparing, so it runs once per counted action. With the counter at
            // 2 it deletes twice and stops when the decrement gives -1.
            while ((this.backKeyActionCounter = this.backKeyActionCounter - 1) >= 0)
            {
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
            }
        }

        private void DoOnClose()
        {
            // Back-key actions are cleared before listeners run and before the window closes, so
            // none of this overlay's actions stay on the stack afterwards.
            this.ClearBackKeyAction();
            this.onCloseListener();
            base.Close();
        }

        private void DoOnCommitCancal()
        {
            this.ChangeMode(true);
        }

        /// <summary>
        /// Raises the abandon listener, then closes through OnClose, which raises the close
        /// listener too. The second clear finds nothing to delete.
        /// </summary>
        public void OnAbandonCommit()
        {
            this.ClearBackKeyAction();
            this.onAbandonListener();
            this.OnClose();
        }

        public void OnAbandonConfirm()
        {
            this.ChangeMode(false);
        }

        public void OnClose()
        {
            this.DoOnClose();
        }

        /// <summary>
        /// The button path pops the return-to-default action itself. The back-key path has already
        /// popped it in the wrapper pushed by AddBackKeyAction.
        /// </summary>
        public void OnCommitCancel()
        {
            this.RemoveBackKeyAction();
            this.DoOnCommitCancal();
        }

        private void RemoveBackKeyAction()
        {
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
            this.backKeyActionCounter--;
        }

        /// <summary>
        /// Ends in default mode. This pushes the first back-key action, so the back key closes the
        /// overlay.
        /// </summary>
        public void SetInfo(int currentWave, int maxWave, int normalTreasure, int rareTreasure, int superRareTreasure, long normalTreasureFood, long rareTreasureFood, long superRareTreasureFood)
        {
            this.waveInfoText.text = StringExtensions.Formats("{0}/{1}", currentWave, maxWave);
            // The #,0 pattern asks for group separators and at least one digit, so a count of 0
            // shows as 0.
            this.normalTreasureCountText.text = StringExtensions.Formats("{0:#,0}", normalTreasure);
            this.rareTreasureCountText.text = StringExtensions.Formats("{0:#,0}", rareTreasure);
            this.superRareTreasureCountText.text = StringExtensions.Formats("{0:#,0}", superRareTreasure);
            this.normalTreasureFoodCountText.text = StringExtensions.Formats("{0:#,0}", normalTreasureFood);
            this.rareTreasureFoodCountText.text = StringExtensions.Formats("{0:#,0}", rareTreasureFood);
            this.superRareTreasureFoodCountText.text = StringExtensions.Formats("{0:#,0}", superRareTreasureFood);
            this.ChangeMode(true);
        }

        /// <summary>
        /// Both events start with empty handlers, so raising them needs no subscriber.
        /// </summary>
        public event Action onAbandonListener = () => { };

        public event Action onCloseListener = () => { };
    }
}
