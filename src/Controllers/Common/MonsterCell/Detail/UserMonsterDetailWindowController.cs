/*
 * Drives the monster detail overlay. It fills the character view, element background, status,
 * profile, evolution and food panels for one user monster. It switches among the status, skill and
 * profile panels and a full-screen showcase. SetMonster must run before the panel, protection and
 * showcase handlers, since they read the stored monster. The character controller and the showcase
 * controller share one battle sprite: entering showcase finalizes the character view and hands
 * over its cached sprite, and leaving showcase rebuilds the character view from that same sprite.
 * Android back-key actions are pushed for closing and for leaving showcase, mirroring the
 * on-screen buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using System.Collections.Generic;
using Selririx.Moefan.Controllers.Common.GlobalMenu;

namespace Selririx.Moefan.Controllers.Common.MonsterCell.Detail
{
    public class UserMonsterDetailWindowController : OverlayWindowContentController
    {
        public UserMonsterDetailWindowCharacterController characterController;
        public UserMonsterDetailWindowShowCaseController showCaseController;
        public GameObject ui;

        public Image backgroundElementImage;
        public Sprite[] backgroundSprites;
        /// <summary>
        /// These are indices into backgroundSprites by element, so the inspector array must hold at
        /// least four sprites in this order.
        /// </summary>
        private int FireSpriteIndex = 0;
        private int WaterSpriteIndex = 1;
        private int AirSpriteIndex = 2;
        private int EarthSpriteIndex = 3;

        public MonsterStatusSetController monsterStatusSetController;
        public MonsterProfileSetController monsterProfileSetController;

        public Image protectionButtonImage;
        public Sprite protectSprite;
        public Sprite nonProtectSprite;

        public Image imageTypeToggleButtonImage;
        public Sprite imageTypeBattleSprite;
        public Sprite imageTypeEmoteSprite;
        public Sprite imageTypeToggleButtonDeactiveSprite;
        public GameObject profileButtonObject;
        public GameObject statusButtonObject;
        public GameObject monsterAllStatusAreaObject;
        public GameObject monsterProfileAreaObject;
        public GameObject monsterCommonStatusAreaObject;
        public GameObject monsterSkillStatusAreaObject;
        public Button changeSkillViewButton;
        public Button changeStatusViewButton;
        public Button imageTypeToggleButton;
        public GameObject operationButtonAreaObject;

        private WrappedUserMonster wrappedUserMonster;
        private UserMonsterCellController userMonsterCellController; // 横スクロール一覧から参照する場合にのみ使用する
        private bool isAlbumMode;
        private bool operable; // falseの場合、ボタン系を非表示にする
        private bool isShowCaseMode;
        private Configuration configuration;
        public EvolutionRouteController evolutionRouteController;
        public FoodAbilitiesController foodAbilitiesController;

        /// <summary>
        /// Loads the configuration that is later passed to the character and showcase controllers
        /// when they are initialized.
        /// </summary>
        public void Awake()
        {
            ConfigurationDao dao = new ConfigurationDao();
            this.configuration = dao.LoadOrException();
        }

        /// <summary>
        /// Keeps the cell so that closing the window can refresh its marks. Album mode is always
        /// off on this path.
        /// </summary>
        public void SetMonster(UserMonsterCellController userMonsterCellController, bool operable = true)
        {
            this.userMonsterCellController = userMonsterCellController;
            this.SetMonster(userMonsterCellController.WrappedUserMonster, false, operable);
        }

        public void SetMonster(WrappedUserMonster wrappedUserMonster, bool operable = true)
        {
            this.SetMonster(wrappedUserMonster, false, operable);
        }

        // アルバム画面から参照する際はalbumModeをtrueで呼び出す
        public void SetMonster(WrappedUserMonster wrappedUserMonster, bool albumMode, bool operable = true)
        {
            this.wrappedUserMonster = wrappedUserMonster;
            this.isAlbumMode = albumMode;
            this.operable = operable;
            // Sets up the character view first, so the battle sprite starts loading, with the load
            // indicator shown, while the rest of the window is filled in.
            this.InitializeCharacterViewComponent();
            this.SetBackground(wrappedUserMonster);

            // イラストの種類変更ボタンをアライズ以外の場合は無効にする
            // （※この処理は必ず初期化処理の最後で実行しなければならない）
            if (wrappedUserMonster.Monster.GetCategory() != Monster.Category.Normal)
            {
                imageTypeToggleButton.interactable = false;
                imageTypeToggleButtonImage.overrideSprite = imageTypeToggleButtonDeactiveSprite;
            }
            this.monsterStatusSetController.SetMonster(wrappedUserMonster, isAlbumMode);
            this.monsterProfileSetController.SetMonster(wrappedUserMonster);
            // Album mode and non-operable mode both hide the protection button. Otherwise its
            // sprite is set from the current protection flag.
            if (isAlbumMode)
            {
                this.protectionButtonImage.gameObject.SetActive(false);
            }
            else if (!operable)
            {
                this.protectionButtonImage.gameObject.SetActive(false);
            }
            else
            {
                this.ChangeProtectionSprite();
            }
            // Opens on the status panel. OnChangeStatus touches the profile and status buttons
            // only for the owner. For another user's monster, the next block hides those buttons
            // along with the operation area.
            this.OnChangeStatus();
            if (wrappedUserMonster.UserMonster.userId != ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.id)
            {
                operationButtonAreaObject.SetActive(false);
                profileButtonObject.SetActive(false);
                statusButtonObject.SetActive(false);
            }
            evolutionRouteController.SetEvolutionRoute(this.wrappedUserMonster);
            foodAbilitiesController.SetFoodAbilities(this.wrappedUserMonster, this.isAlbumMode);
            // Registers closing as the Android back-key action. OnCloseButton removes the first
            // entry when the on-screen button is used instead.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() =>
            {
                this.OnCloseExecute();
            });
        }
        private void InitializeCharacterViewComponent()
        {
            // The showcase controller is initialized up front in Battle mode, so the first switch
            // into showcase only changes its view type.
            this.showCaseController.Initialize(configuration, wrappedUserMonster.Monster, rootCanvas,
                UserMonsterDetailWindowShowCaseController.ViewType.Battle);
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
            // The load indicator is hidden only when the battle sprite callback runs. After that,
            // the character is drawn in its current mode, which is Battle here.
            this.characterController.Initialize(configuration, wrappedUserMonster.Monster, rootCanvas, UserMonsterDetailWindowCharacterController.ViewType.Battle, () => {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
                if(this.characterController != null) {
                    this.characterController.RenderWithCurrentViewType();
                }
            });
            // These hooks keep the toggle button's sprite in step with whichever mode was rendered
            // last.
            this.characterController.OnRenderWithViewTypeBattle = () => {
                imageTypeToggleButtonImage.sprite = imageTypeBattleSprite;
            };
            this.characterController.OnRenderWithViewTypeEmote = () => {
                imageTypeToggleButtonImage.sprite = imageTypeEmoteSprite;
            };
        }

        /// <summary>
        /// The status, skill and profile views are exclusive. This one shows the common status area
        /// inside the all-status area, offers the skill button and clears the status selection.
        /// </summary>
        public void OnChangeStatus()
        {
            monsterAllStatusAreaObject.SetActive(true);
            monsterProfileAreaObject.SetActive(false);
            monsterCommonStatusAreaObject.SetActive(true);
            monsterSkillStatusAreaObject.SetActive(false);
            changeSkillViewButton.gameObject.SetActive(true);
            changeStatusViewButton.gameObject.SetActive(false);
            monsterStatusSetController.ResetSelected();
            if (wrappedUserMonster.UserMonster.userId == ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.id)
            {
                profileButtonObject.SetActive(true);
                statusButtonObject.SetActive(false);
            }
        }

        public void OnChangeSkill()
        {
            monsterAllStatusAreaObject.SetActive(true);
            monsterProfileAreaObject.SetActive(false);
            monsterCommonStatusAreaObject.SetActive(false);
            monsterSkillStatusAreaObject.SetActive(true);
            changeSkillViewButton.gameObject.SetActive(false);
            changeStatusViewButton.gameObject.SetActive(true);
            // Selects the default skill so the skill area opens with an entry already chosen.
            monsterStatusSetController.SetDefaultSkill();
            if (wrappedUserMonster.UserMonster.userId == ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.id)
            {
                profileButtonObject.SetActive(true);
                statusButtonObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides all the status areas. The profile and status buttons swap only when the current
        /// user owns the monster.
        /// </summary>
        public void OnChangeProfile()
        {
            monsterAllStatusAreaObject.SetActive(false);
            monsterProfileAreaObject.SetActive(true);
            monsterCommonStatusAreaObject.SetActive(false);
            monsterSkillStatusAreaObject.SetActive(false);
            if (wrappedUserMonster.UserMonster.userId == ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.id)
            {
                profileButtonObject.SetActive(false);
                statusButtonObject.SetActive(true);
            }
        }

        /// <summary>
        /// Requests the opposite of the current flag. The local state changes only after the server
        /// responds.
        /// </summary>
        public void OnChangeProtection()
        {
            if (wrappedUserMonster.UserMonster.protection)
            {
                this.SendProtectionRequest(false);
            }
            else
            {
                this.SendProtectionRequest(true);
            }
        }

        private void SendProtectionRequest(bool protection)
        {
            // Sends the monster id, whether it is the current user's leader monster, and the
            // desired protection flag.
            MonsterChangeSettingApiRequest request = new MonsterChangeSettingApiRequest(wrappedUserMonster.UserMonster.id, ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.isLeaderMonster(wrappedUserMonster.UserMonster.id), protection);
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<User>>(
                r => {
                // DBの保護状態を更新する
                ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(r.GetApiResponse().Data.entry);
                // The stored list is saved in full with only the matching monster's flag changed.
                // If no id matches, the list is saved unchanged.
                UserMonsterDao userMonsterDao = new UserMonsterDao();
                List<UserMonster> userMonsters = userMonsterDao.SelectAll();
                foreach (var x in userMonsters)
                {
                    if (x.id == wrappedUserMonster.UserMonster.id)
                    {
                        x.protection = protection;
                        break;
                    }
                }
                userMonsterDao.Save(userMonsters);
                // インスタンスのプロテクトの状態を更新する
                wrappedUserMonster.UserMonster.protection = protection;
                // Refreshes the button sprite from the updated in-memory flag.
                this.ChangeProtectionSprite();
            });
            request.Send();
        }

        private void ChangeProtectionSprite()
        {
            if (wrappedUserMonster.UserMonster.protection)
            {
                this.protectionButtonImage.overrideSprite = protectSprite;
            }
            else
            {
                this.protectionButtonImage.overrideSprite = nonProtectSprite;
            }
        }

        private void SetBackground(WrappedUserMonster wrappedUserMonster)
        {
            // Elements other than the four listed keep index 0, which is the fire background.
            int spriteIndex = 0;
            Element element = wrappedUserMonster.Element;
            switch (element)
            {
                case Element.Fire:
                    spriteIndex = FireSpriteIndex;
                    break;
                case Element.Water:
                    spriteIndex = WaterSpriteIndex;
                    break;
                case Element.Air:
                    spriteIndex = AirSpriteIndex;
                    break;
                case Element.Earth:
                    spriteIndex = EarthSpriteIndex;
                    break;
            }
            this.backgroundElementImage.overrideSprite = this.backgroundSprites[spriteIndex];
        }

        // Androidの戻るキー発火時のコールバックに使うため、
        // 別のメソッドを戻るボタンから呼ぶようにしている
        public void OnCloseButton()
        {
            this.OnCloseExecute();
            // Deletes the first back-key action after closing, so the close action pushed in
            // SetMonster is not left behind.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
        }

        private void OnCloseExecute() {
            // Set only when the window was opened from a cell. It refreshes that cell's marks, for
            // example after a protection change, before the window closes.
            if(this.userMonsterCellController != null) {
                userMonsterCellController.UpdateMark();
            }
            this.Close();
        }

        /// <summary>
        /// wasShowCaseMode tells an entry apart from an exit. Entering pushes a back-key action
        /// that leaves showcase. Leaving by button deletes that action. A refused toggle, made
        /// before the sprite has loaded, changes neither.
        /// </summary>
        public void OnChangeShowCaseMode()
        {
            bool wasShowCaseMode = isShowCaseMode;
            this.OnChangeShowCaseModeBase();
            if (isShowCaseMode) {
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => {
                    this.OnChangeShowCaseModeBase();
                });
            } else if (wasShowCaseMode) {
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
            }
        }
        private void OnChangeShowCaseModeBase() {
            // 画像読み込み前は無効
            if (characterController.CachedMonsterBattleSprite == null)
            {
                return;
            }
            // The flag is flipped first, so the branch below handles the new mode.
            isShowCaseMode = !isShowCaseMode;
            if (isShowCaseMode)
            {
                ui.SetActive(false);
                // Finalize discards the character view's sprite and emote but keeps
                // CachedMonsterBattleSprite, which the showcase renders below.
                characterController.Finalize();
                // Maps the character view's mode onto the showcase's own enum, defaulting to
                // Battle.
                UserMonsterDetailWindowShowCaseController.ViewType viewType = UserMonsterDetailWindowShowCaseController.ViewType.Battle;
                if (characterController.CurrentViewType == UserMonsterDetailWindowCharacterController.ViewType.Emote)
                {
                    viewType = UserMonsterDetailWindowShowCaseController.ViewType.Emote;
                }
                // Initialize returns early when already initialized, so an initialized showcase
                // only has its view type changed.
                if (!showCaseController.Initialized)
                {
                    showCaseController.Initialize(configuration, wrappedUserMonster.Monster, rootCanvas, viewType);
                }
                else
                {
                    showCaseController.CurrentViewType = viewType;
                }
                showCaseController.Render(characterController.CachedMonsterBattleSprite);
            }
            else
            {
                ui.SetActive(true);
                // The sprite-taking overload starts no load and leaves CurrentViewType as it was
                // before showcase, so the window returns to the same mode without reloading.
                characterController.Initialize(configuration, wrappedUserMonster.Monster, rootCanvas, characterController.CachedMonsterBattleSprite);
                characterController.RenderWithCurrentViewType();
                showCaseController.Finalize();
                // Only when the common status area is showing are its selection cleared and the
                // evolution route set again.
                if (monsterAllStatusAreaObject.activeSelf && monsterCommonStatusAreaObject.activeSelf)
                {
                    monsterStatusSetController.ResetSelected();
                    if (wrappedUserMonster != null) { 
                        evolutionRouteController.SetEvolutionRoute(this.wrappedUserMonster);
                    }
                }
            }
        }
    }
}
