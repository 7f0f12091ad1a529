/*
 * Coordinates the battle's system controls: speed and auto-play requests are passed on to the
 * speed and auto controllers, and a pause opens a settings overlay that shows the wave and
 * treasure counts. Those counts come from the wave controller and treasure container handed to
 * Initialize, so Initialize must run before OnGamePause. Start enables pressing and subscribes to
 * auto changes. The CanPressSystemSetting setter pushes the same flag to the speed and auto
 * controllers. On pause, raycasts are blocked and onPauseListener fires. When the overlay closes,
 * raycasts are unblocked and onResumeListener fires. An abandon from the overlay raises
 * onAbandonListener.
 */
namespace Selririx.Moefan.Controllers.Battle
{
    using Selririx.Framework;
    using Selririx.Moefan.Managers;
    using System;
    using System.Collections;
    using UnityEngine;

    public class BattleSystemController : SelririxMonoBehaviour
    {
        public BattleSystemSettingsController battleSystemSettingsController;
        public BattleSystemGameSpeedController battleSystemGameSpeedController;
        public BattleSystemGameAutoController battleSystemGameAutoController;
        public GameObject raycastBlocker;
        public GameObject battleSystemSettingPrefab;
        private bool canPressSystemSetting;
        /// <summary>
        /// Null until Initialize is called; OnGamePause reads it without a check.
        /// </summary>
        private BattleWaveController battleWaveController;
        private BattleTreasureContainer battleTreasureContainer;

        /// <summary>
        /// Each event starts with an empty handler, so raising it with no subscribers does nothing
        /// instead of throwing.
        /// </summary>
        public event Action onAbandonListener = () => { };

        public event Action onPauseListener = () => { };

        public event Action onResumeListener = () => { };

        public event Action<bool> onAutoChangeListener = b => { };

        public void ChangeSpeed(GameSpeed speed)
        {
            this.battleSystemGameSpeedController.ChangeSpeed(speed);
        }

        public bool IsGameAuto()
        {
            return this.battleSystemGameAutoController.IsOn;
        }

        private void OnAbandon()
        {
            this.onAbandonListener();
        }

        /// <summary>
        /// Relays the auto controller's change to this controller's subscribers. It fires on every
        /// SwitchOn or SwitchOff, even when the state is unchanged.
        /// </summary>
        private void OnAutoChange(bool isAuto)
        {
            this.onAutoChangeListener(isAuto);
        }

        private void OnGameResume()
        {
            this.UnblockRaycast();
            this.battleSystemSettingsController.SwitchOff();
            this.onResumeListener();
        }

        public void OnGamePause()
        {
            // The flag stays false until Start runs, so a pause before Start does nothing.
            if (this.CanPressSystemSetting)
            {
                this.BlockRaycast();
                this.battleSystemSettingsController.SwitchOn();
                int currentWave = this.battleWaveController.CurrentWave;
                int maxWave = this.battleWaveController.MaxWave;
                int normalTreasureCount = this.battleTreasureContainer.GetNormalTreasureCount();
                int rareTreasureCount = this.battleTreasureContainer.GetRareTreasureCount();
                int superRareTreasureCount = this.battleTreasureContainer.GetSuperRareTreasureCount();
                long normalTreasureFoodCount = this.battleTreasureContainer.GetNormalTreasureFoodCount();
                long rareTreasureFoodCount = this.battleTreasureContainer.GetRareTreasureFoodCount();
                long superRareTreasureFoodCount = this.battleTreasureContainer.GetSuperRareTreasureFoodCount();
                // Each pause opens a new overlay. The listeners below are attached to that
                // instance only, so nothing has to be detached from an earlier overlay.
                BattleSystemSettingOverlayController controller = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<BattleSystemSettingOverlayController>(this.battleSystemSettingPrefab);
                controller.SetInfo(currentWave, maxWave, normalTreasureCount, rareTreasureCount, superRareTreasureCount, normalTreasureFoodCount, rareTreasureFoodCount, superRareTreasureFoodCount);
                // Closing the overlay resumes the game. An abandon commit also closes it, so
                // abandoning raises onAbandonListener and then onResumeListener.
                controller.onCloseListener += new Action(this.OnGameResume);
                controller.onAbandonListener += new Action(this.OnAbandon);
                this.onPauseListener();
            }
        }

        public void BlockRaycast()
        {
            this.raycastBlocker.SetActive(true);
        }

        public void Initialize(BattleWaveController battleWaveController, BattleTreasureContainer battleTreasureContainer)
        {
            this.battleWaveController = battleWaveController;
            this.battleTreasureContainer = battleTreasureContainer;
        }
        
        public void ResetSpeed()
        {
            this.battleSystemGameSpeedController.ResetSpeed();
        }
        
        /// <summary>
        /// The auto subscription is made here, so auto changes before Start are not relayed.
        /// </summary>
        private void Start()
        {
            this.battleSystemSettingsController.SwitchOff();
            this.battleSystemGameAutoController.onAutoChangeListener += new Action<bool>(this.OnAutoChange);
            this.CanPressSystemSetting = true;
        }

        /// <summary>
        /// Always goes through SwitchOn or SwitchOff, so onAutoChangeListener fires even when the
        /// requested state is already set.
        /// </summary>
        public void SetGameAuto(bool isGameAuto)
        {
            if (isGameAuto)
            {
                this.battleSystemGameAutoController.SwitchOn();
            }
            else
            {
                this.battleSystemGameAutoController.SwitchOff();
            }
        }

        public GameSpeed GetSpeed()
        {
            return this.battleSystemGameSpeedController.GetSpeed();
        }

        /// <summary>
        /// Activates the object and waits one frame, so a caller that yields on this resumes after
        /// the change.
        /// </summary>
        public IEnumerator Appear()
        {
            base.gameObject.SetActive(true);
            yield return null;
        }

        public IEnumerator Disappear()
        {
            base.gameObject.SetActive(false);
            yield return null;
        }

        public void UnblockRaycast()
        {
            this.raycastBlocker.SetActive(false);
        }

        /// <summary>
        /// Setting this also enables or disables both the auto and speed buttons, so the three
        /// always share one value.
        /// </summary>
        public bool CanPressSystemSetting
        {
            get
            {
                return this.canPressSystemSetting;
            }
            set
            {
                this.canPressSystemSetting = value;
                this.battleSystemGameAutoController.CanPress = value;
                this.battleSystemGameSpeedController.CanPress = value;
            }
        }
    }
}
