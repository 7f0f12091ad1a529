/*
 * A Unity UI cell that shows one user monster: its icon, a level, rarity, plus-value or count
 * overlay, check marks, protect and favorite marks, a skill-up badge and a selection highlight.
 * Each overlay's controller is built from its prefab the first time it is needed and is only shown
 * or hidden after that. SetMonster stores a WrappedUserMonster and can load the icon, but
 * UpdateInfo and UpdateMark must then be called to refresh the overlays from it. A tap raises
 * onTap and plays a positive or negative sound depending on what the listeners changed. A long
 * press opens a detail overlay, and a static flag keeps that to one window at a time across all
 * cells.
 */
namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    using Selririx.Framework;
    using Selririx.Moefan.Controllers.Common.MonsterCell.Detail;
    using Selririx.Moefan.Data.Dao;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Models.Entities;
    using static Selririx.Moefan.Models.Entities.Configuration;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Utils.Extensions;
    using Selririx.Moefan.Views;
    using System;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class UserMonsterCellController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Each parent/prefab pair below feeds one Init* method. The prefab is instantiated under
        /// the parent object. When LazyPositionsComponent is true, the parent field is itself
        /// treated as a prefab: it is instantiated under this cell and then replaced by that
        /// instance.
        /// </summary>
        public GameObject checkMarkParentObject;
        public GameObject checkMarkPrefab;
        public GameObject levelParentObject;
        public GameObject levelPrefab;
        public GameObject rarityParentObject;
        public GameObject rarityPrefab;
        public GameObject protectMarkParentObject;
        public GameObject protectMarkPrefab;
        public GameObject favoriteMarkParentObject;
        public GameObject favoriteMarkPrefab;
        public GameObject plusValueParentObject;
        public GameObject plusValuePrefab;
        public GameObject countParentObject;
        public GameObject countPrefab;
        public GameObject selectedCountParentObject;
        public GameObject selectedCountPrefab;
        public GameObject skillUpParentObject;
        public GameObject skillUpPrefab;
        public Image iconImage;
        public Image statusSelectedImage;
        public GameObject iconImagePrefab;
        public GameObject statusSelectedPrefab;
        public Color selectEnableColor;
        public Color selectDisableColor;
        public GameObject monsterDetailWindowPrefab;
        /// <summary>
        /// Static, so it is shared by every cell: while one detail window is open, long presses on
        /// any cell are ignored. It is cleared only by the window's close listener.
        /// </summary>
        private static bool detailOpened;
        private LevelInfoController levelInfoController;
        private RarityInfoController rarityInfoController;
        private CheckMarkInfoController checkMarkInfoController;
        private IconMarkInfoController protectMarkInfoController;
        private IconMarkInfoController favoriteMarkInfoController;
        private PlusValueInfoController plusValueInfoController;
        private CountInfoController countInfoController;
        private SkillUpInfoController skillUpInfoController;
        private SelectedCountInfoController selectedCountInfoController;
        private bool selected;
        private bool _checked;
        private bool _baseChecked;
        private bool selectEnable;
        private bool leaderChecked;
        private bool numberChecked;
        private bool selectedCountChecked;
        private SkillUpInfoController.SkillUpType skillUpTypeInfo;
        /// <summary>
        /// Number of onTap delegates present when Awake ran. OnTap plays a sound only when more
        /// listeners than this have been added since.
        /// </summary>
        private int InitialOnTapRegisteredActionsNum;
        /// <summary>
        /// When true, the Button and long-press trigger are added on the first SetIconImage call,
        /// and only once, guarded by eventAttached.
        /// </summary>
        public bool LazyAttachEventComponent;
        private bool eventAttached;
        /// <summary>
        /// When true, parent objects and the selection image are instantiated on demand rather than
        /// expected to already exist in the cell's hierarchy.
        /// </summary>
        public bool LazyPositionsComponent;
        /// <summary>
        /// Last color chosen by SelectEnable. SetImageActive reuses it with the alpha forced to 1
        /// or 0, so the RGB survives hiding and showing the icon.
        /// </summary>
        private Color imageColor;
        /// <summary>
        /// Sprite to restore when the icon is reactivated, because hiding clears overrideSprite.
        /// </summary>
        private Sprite iconSprite;
        private bool imageActive = true;

        /// <summary>
        /// Starts with a no-op handler, so invoking it never hits null and its invocation list
        /// always has at least one entry. The baseline count in Awake relies on that.
        /// </summary>
        public event Action<UserMonsterCellController> onTap = e => { };

        /// <summary>
        /// Makes the whole cell clickable without drawing anything. A fully transparent Image is
        /// added as the Button's target graphic so it has a raycast surface, and a long-press
        /// trigger routes holds to OnPress.
        /// </summary>
        private void AttachEventComponent()
        {
            //Image bg
            var bgImage = this.gameObject.AddComponent<Image>();
            var bgColor = bgImage.color;
            // Alpha 0 keeps the background invisible while it still receives raycasts.
            bgColor.a=0f;
            bgImage.color=bgColor;

            //ボタン押下(onTap)
            var btn = this.gameObject.AddComponent<Button>();
            btn.targetGraphic=bgImage;
            btn.onClick.AddListener(() => OnTap());

            //Long-press(onPress)
            var longPressTrigger = this.gameObject.AddComponent<LongPressEventTrigger>();
            // The hold time in seconds before a press counts as long.
            longPressTrigger.durationThreshold = 0.3f;//長押しで判定される間隔とかも指定できる
            longPressTrigger.onLongPress.AddListener(() => OnPress());
        }

        public bool MarkableProtect { get; set; }

        public bool MarkableFavorite { get; set; }

        public Owner OwnerType { get; set; }

        public Info InfoType { get; set; }

        public bool AutoImageLoad { get; set; }

        public bool AnSyncImageLoad { get; set; }

        /// <summary>
        /// Turning selection on in lazy mode creates the highlight image the first time. Turning it
        /// off before the image exists creates nothing.
        /// </summary>
        public bool Selected
        {
            get
            {
                return this.selected;
            }
            set
            {
                this.selected = value;
                if (this.LazyPositionsComponent && this.statusSelectedImage == null && this.selected)
                {
                    GameObject statusSelectedImageObject = Instantiate(this.statusSelectedPrefab);
                    base.transform.AppendChild(statusSelectedImageObject.transform, false);
                    this.statusSelectedImage = statusSelectedImageObject.GetComponent<Image>();
                    // First sibling, so the highlight is drawn behind the icon and the overlays.
                    this.statusSelectedImage.transform.SetAsFirstSibling();
                }

                if (this.statusSelectedImage != null)
                {
                    this.statusSelectedImage.enabled = this.selected;
                }
            }
        }

        /// <summary>
        /// Checked, BaseChecked, LeaderChecked and NumberChecked all drive the single
        /// checkMarkInfoController, and each selects its own mark type. The flags are not
        /// cross-checked against each other. For example, after BaseChecked = true, setting Checked
        /// = false hides the shared mark while _baseChecked stays true.
        /// </summary>
        public bool Checked
        {
            get
            {
                return this._checked;
            }
            set
            {
                // Setting true builds the controller if needed. Setting false only hides a
                // controller that already exists.
                this._checked = value;
                if (this._checked)
                {
                    this.InitCheckMarkInfoController();
                    this.checkMarkInfoController.UpdateView(CheckMarkInfoController.CheckMarkType.SubMark);
                    this.checkMarkInfoController.Show();
                }
                else if (this.checkMarkInfoController != null)
                {
                    this.checkMarkInfoController.Hide();
                }
            }
        }

        public bool BaseChecked
        {
            get
            {
                return this._baseChecked;
            }
            set
            {
                this._baseChecked = value;
                if (this._baseChecked)
                {
                    this.InitCheckMarkInfoController();
                    this.checkMarkInfoController.UpdateView(CheckMarkInfoController.CheckMarkType.MainMark);
                    this.checkMarkInfoController.Show();
                }
                else if (this.checkMarkInfoController != null)
                {
                    this.checkMarkInfoController.Hide();
                }
            }
        }

        public bool LeaderChecked
        {
            get
            {
                return this.leaderChecked;
            }
            set
            {
                this.leaderChecked = value;
                if (this.leaderChecked)
                {
                    this.InitCheckMarkInfoController();
                    this.checkMarkInfoController.UpdateView(CheckMarkInfoController.CheckMarkType.LeaderMark);
                    this.checkMarkInfoController.Show();
                }
                else if (this.checkMarkInfoController != null)
                {
                    this.checkMarkInfoController.Hide();
                }
            }
        }

        public bool NumberChecked
        {
            get
            {
                return this.numberChecked;
            }
            set
            {
                this.numberChecked = value;
                if (this.numberChecked)
                {
                    this.InitCheckMarkInfoController();
                    this.checkMarkInfoController.UpdateView(CheckMarkInfoController.CheckMarkType.NumberMark);
                    this.checkMarkInfoController.Show();
                }
                else if (this.checkMarkInfoController != null)
                {
                    this.checkMarkInfoController.Hide();
                }
            }
        }

        /// <summary>
        /// Needs checkMarkInfoController to exist already, so set NumberChecked, or another check
        /// flag, to true first.
        /// </summary>
        public void SetNumber(int number)
        {
            this.checkMarkInfoController.SetNumber(number);
        }

        /// <summary>
        /// Same lazy pattern as the check flags, but it uses its own controller and toggles
        /// Visibility instead of Show and Hide.
        /// </summary>
        public bool SelectedCountChecked
        {
            get
            {
                return this.selectedCountChecked;
            }
            set
            {
                this.selectedCountChecked = value;
                if (this.selectedCountChecked)
                {
                    this.InitSelectedCountController();
                    this.selectedCountInfoController.Visibility = true;
                }
                else if (this.selectedCountInfoController != null)
                {
                    this.selectedCountInfoController.Visibility = false;
                }

            }
        }

        /// <summary>
        /// Needs selectedCountInfoController to exist, which happens only after
        /// SelectedCountChecked has been set to true.
        /// </summary>
        public void SetSelectedCount(long count)
        {
            this.selectedCountInfoController.Count = count;
        }

        /// <summary>
        /// Picks the enable or disable color and applies it straight away only if the icon exists
        /// and is active. Otherwise it is stored in imageColor and applied when the icon is created
        /// or shown. Here the configured alpha is used as is, while SetImageActive overrides it.
        /// </summary>
        public bool SelectEnable
        {
            get
            {
                return this.selectEnable;
            }
            set
            {
                this.selectEnable = value;
                if (this.selectEnable)
                {
                    this.imageColor = this.selectEnableColor;
                }
                else
                {
                    this.imageColor = this.selectDisableColor;
                }
                if (this.iconImage != null && this.imageActive)
                {
                    this.iconImage.color = this.imageColor;
                }
            }
        }

        public bool DetailEnable { get; set; }

        public bool DetailOperableEnable { get; set; }

        /// <summary>
        /// A value other than None creates the badge controller if needed. None only updates a
        /// controller that already exists, so no badge object is built just to show nothing.
        /// </summary>
        public SkillUpInfoController.SkillUpType SkillUpTypeInfo
        {
            get
            {
                return this.skillUpTypeInfo;
            }
            set
            {
                this.skillUpTypeInfo = value;
                if (this.skillUpTypeInfo != SkillUpInfoController.SkillUpType.None)
                {
                    this.InitSkillUpInfoController();
                    this.skillUpInfoController.UpdateView(value);
                }
                else if (this.skillUpInfoController != null)
                {
                    // UpdateView is still called with None so an existing badge can clear itself.
                    this.skillUpInfoController.UpdateView(value);
                }
            }
        }

        public WrappedUserMonster WrappedUserMonster { get; private set; }

        public bool IsSetIconImage { get; private set; }

        /// <summary>
        /// Sets the defaults through the property setters so their side effects run. Because no
        /// overlay controllers exist yet, the false flags hide nothing and create nothing.
        /// SelectEnable = true seeds imageColor with selectEnableColor.
        /// </summary>
        private void Awake()
        {
            // Taken before any listener is added, so the baseline here is the single no-op
            // handler.
            this.InitialOnTapRegisteredActionsNum = this.GetOnTapRegisteredActionsNum();
            this.levelInfoController = null;
            this.rarityInfoController = null;
            this.checkMarkInfoController = null;
            this.plusValueInfoController = null;
            this.countInfoController = null;
            this.skillUpInfoController = null;
            this.selectedCountInfoController = null;
            this.MarkableProtect = true;
            this.MarkableFavorite = true;
            this.OwnerType = Owner.Self;
            this.InfoType = Info.Level;
            this.Selected = false;
            this.Checked = false;
            this.BaseChecked = false;
            this.LeaderChecked = false;
            this.NumberChecked = false;
            this.SelectEnable = true;
            this.AutoImageLoad = false;
            this.AnSyncImageLoad = false;
            this.DetailEnable = false;
            this.DetailOperableEnable = false;
            this.SkillUpTypeInfo = SkillUpInfoController.SkillUpType.None;
            this.ResetInfo();
        }

        /// <summary>
        /// Hides the icon by clearing its sprite and making it fully transparent. Showing restores
        /// iconSprite at alpha 1. For example, a disable color with alpha 0.5 is drawn at alpha 1
        /// after SetImageActive(true).
        /// </summary>
        public void SetImageActive(bool active)
        {
            this.imageActive = active;
            if (this.iconImage != null)
            {
                if (active)
                {
                    this.iconImage.overrideSprite = iconSprite;
                    Color newColor = this.imageColor;
                    newColor.a = 1;
                    this.iconImage.color = newColor;
                }
                else
                {
                    this.iconImage.overrideSprite = null;
                    Color newColor = this.imageColor;
                    newColor.a = 0;
                    this.iconImage.color = newColor;
                }
            }
        }

        /// <summary>
        /// Creates the icon image on first use, attaches the event components if that was deferred,
        /// and records the sprite. A null sprite from UnSet leaves IsSetIconImage false, so the
        /// next LoadImage() call reloads the image.
        /// </summary>
        private void SetIconImage(Sprite sprite)
        {
            if (iconImage == null)
            {
                GameObject iconImageObject = Instantiate(iconImagePrefab);
                base.transform.AppendChild(iconImageObject.transform, false);
                this.iconImage = iconImageObject.GetComponent<Image>();
                // The icon goes to index 0 first, and then the selection image is moved back to
                // index 0. The resulting order is the highlight, then the icon, then the overlays.
                this.iconImage.transform.SetAsFirstSibling();
                if (this.statusSelectedImage != null)
                {
                    this.statusSelectedImage.transform.SetAsFirstSibling();
                }
                this.iconImage.color = this.imageColor;
            }

            if (this.LazyAttachEventComponent && !this.eventAttached)
            {
                this.AttachEventComponent();
                this.eventAttached = true;
            }

            this.iconSprite = sprite;
            this.IsSetIconImage = sprite != null;
            this.iconImage.overrideSprite = sprite;
            // Reapplies the current active state so a hidden cell stays hidden after a new sprite
            // is assigned.
            SetImageActive(this.imageActive);
        }

        /// <summary>
        /// Hides the rarity, level, plus-value and count overlays, the protect and favorite marks,
        /// and the skill-up badge. Selection and check marks are left as they are.
        /// </summary>
        private void ResetInfo()
        {
            if (this.rarityInfoController != null)
            {
                this.rarityInfoController.Visibility = false;
            }

            if (this.levelInfoController != null)
            {
                this.levelInfoController.Visibility = false;
            }

            if (this.plusValueInfoController != null)
            {
                this.plusValueInfoController.Visibility = false;
            }

            if (this.countInfoController != null)
            {
                this.countInfoController.Visibility = false;
            }

            this.ResetMarkInfo();
            this.SkillUpTypeInfo = SkillUpInfoController.SkillUpType.None;
        }

        private void ResetMarkInfo()
        {
            if (this.protectMarkInfoController != null)
            {
                this.protectMarkInfoController.Hide();
            }

            if (this.favoriteMarkInfoController != null)
            {
                this.favoriteMarkInfoController.Hide();
            }
        }

        /// <summary>
        /// The no-op initializer counts as one entry here.
        /// </summary>
        private int GetOnTapRegisteredActionsNum()
        {
            return this.onTap.GetInvocationList().Length;
        }

        /// <summary>
        /// Snapshots three flags, runs the listeners (which may change them), and compares the
        /// results. If any of Selected, Checked or BaseChecked went from true to false, the
        /// negative sound plays, otherwise the positive one. For example, Selected true before and
        /// false after gives CommonNegativeTap. LeaderChecked and NumberChecked are not compared.
        /// </summary>
        public void OnTap()
        {
            bool prevSelected = this.Selected;
            bool prevChecked = this.Checked;
            bool prevBaseChecked = this.BaseChecked;
            this.onTap(this);
            bool currentSelected = this.Selected;
            bool currentChecked = this.Checked;
            bool currentBaseChecked = this.BaseChecked;

            // With only the baseline listeners present a tap does nothing audible, so cells with
            // no handler stay silent.
            if (this.GetOnTapRegisteredActionsNum() > this.InitialOnTapRegisteredActionsNum)
            {
                if ((prevSelected && !currentSelected)
                    || (prevChecked && !currentChecked)
                    || (prevBaseChecked && !currentBaseChecked))
                {
                    AudioManager.PlayForSE(SEKey.CommonNegativeTap);
                }
                else
                {
                    AudioManager.PlayForSE(SEKey.CommonPositiveTap);
                }
            }
        }

        /// <summary>
        /// Long-press handler. It opens the detail only when DetailEnable is on and a monster is
        /// set.
        /// </summary>
        public void OnPress()
        {
            if (this.DetailEnable && this.IsSet())
            {
                this.ShowDetail();
            }
        }

        /// <summary>
        /// Opens the detail overlay through GlobalMenuManager and passes this cell and
        /// DetailOperableEnable. The static flag is set before opening and reset by the window's
        /// close listener.
        /// </summary>
        public void ShowDetail()
        {
            if (detailOpened)
            {
                return;
            }
            detailOpened = true;
            UserMonsterDetailWindowController window = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<UserMonsterDetailWindowController>(monsterDetailWindowPrefab);
            window.onCloseListener += () => detailOpened = false;
            window.SetMonster(this, DetailOperableEnable);
        }

        public void OnPressExit()
        {
        }

        /// <summary>
        /// Skips loading when a sprite is already set. Needs WrappedUserMonster to be non-null,
        /// because the image id comes from the monster's battle image.
        /// </summary>
        public void LoadImage()
        {
            if (this.IsSetIconImage)
            {
                return;
            }
            this.LoadImage(this.WrappedUserMonster.Monster.GetBattleImageId());
        }

        public void LoadImage(long imageId)
        {
            if (this.AnSyncImageLoad)
            {
                // In the asynchronous case the callback can arrive after this cell has been
                // destroyed. Unity's overloaded equality reports a destroyed object as null, so
                // the check skips SetIconImage in that case.
                ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.AnSyncReadIconImage(imageId, delegate(Sprite sprite)
                {
                    if (this != null)
                        this.SetIconImage(sprite);
                });
            }
            else
            {
                this.SetIconImage(ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(imageId));
            }
        }

        /// <summary>
        /// Resets IsSetIconImage so LoadImage() fetches the new monster's image. The old sprite
        /// stays on screen until a load completes. Overlays are not refreshed here; call UpdateInfo
        /// and UpdateMark for that.
        /// </summary>
        public void SetMonster(WrappedUserMonster existentUserMonster)
        {
            this.IsSetIconImage = false;
            this.WrappedUserMonster = existentUserMonster;
            if (AutoImageLoad)
            {
                this.LoadImage();
            }
        }

        public void SetMonster(Monster monster, MonsterParameterDao dao, LevelSetting levelSetting)
        {
            this.SetMonster(monster, dao, levelSetting, null);
        }

        /// <summary>
        /// Builds a UserMonster that no player owns, for display only. Its level is 1 or the
        /// parameter's max level, its exp comes from that level's row, its love and skill levels
        /// are 1, and plus values are copied only when monsterPlus is given. It is then wrapped
        /// with the found parameter.
        /// </summary>
        public void SetMonster(Monster monster, MonsterParameterDao dao, LevelSetting levelSetting, MonsterPlus monsterPlus)
        {
            MonsterParameter parameter = dao.FindBy(monster).Get();
            int level = 1;
            switch (levelSetting)
            {
                case LevelSetting.Min:
                    level = 1;
                    break;
                case LevelSetting.Max:
                    level = parameter.GetMaxLevel();
                    break;
                default:
                    // Only Min and Max are handled, so any other LevelSetting value throws here.
                    throw new InvalidOperationException("unsupported LevelSetting");
            }

            UserMonster fake = new UserMonster();
            fake.id = monster.id;
            fake.level = level;
            fake.currentLoveLevel = new MonsterLoveLevel();
            fake.currentLoveLevel.level = 1;
            fake.exp = parameter.GetLevelByLevel(level).Get().exp;
            fake.monster = monster;
            fake.skill1Level = 1;
            fake.skill2Level = 1;
            fake.skill3Level = 1;
            if (monsterPlus != null)
            {
                fake.lifePointPlus = monsterPlus.lifePointPlus;
                fake.attackPowerPlus = monsterPlus.attackPowerPlus;
                fake.curePowerPlus = monsterPlus.curePowerPlus;
                fake.speedPlus = monsterPlus.speedPlus;
            }

            this.SetMonster(new WrappedUserMonster(fake, parameter));
        }

        /// <summary>
        /// Converts the lighter SimpleUserMonster into a UserMonster. Only id, name, category,
        /// element, rarity and baseMonsterId are copied into the new Monster, and the other fields
        /// keep their defaults. Exp is looked up from the parameter's level table at the given
        /// level.
        /// </summary>
        public void SetMonster(SimpleUserMonster simpleUserMonster, MonsterParameterDao dao)
        {
            SimpleMonster m = simpleUserMonster.monster;
            UserMonster userMonster = new UserMonster();
            userMonster.id = simpleUserMonster.id;
            userMonster.userId = simpleUserMonster.userId;
            userMonster.level = simpleUserMonster.level;
            userMonster.currentLoveLevel = new MonsterLoveLevel();
            userMonster.currentLoveLevel.level = 1;
            userMonster.monster = new Monster();
            userMonster.monster.id = m.id;
            userMonster.monster.name = m.name;
            userMonster.monster.category = m.category;
            userMonster.monster.element = m.element;
            userMonster.monster.rarity = m.rarity;
            userMonster.monster.baseMonsterId = m.baseMonsterId;
            MonsterParameter parameter = dao.FindBy(m).GetOrException();
            Option<MonsterLevel> optLevel = parameter.GetLevelByLevel(simpleUserMonster.level);
            userMonster.exp = optLevel.GetOrException().exp;

            SetMonster(new WrappedUserMonster(userMonster, parameter));
        }

        /// <summary>
        /// Replaces the user monster but keeps the current MonsterParameter, so a monster must
        /// already be set. Only the marks are refreshed; call UpdateInfo if level or plus values
        /// changed.
        /// </summary>
        public void UpdateUserMonster(UserMonster userMonster)
        {
            this.WrappedUserMonster = new WrappedUserMonster(userMonster, this.WrappedUserMonster.MonsterParameter);
            this.UpdateMark();
        }

        /// <summary>
        /// Clears the monster, hides the overlays, and clears the icon sprite. SetIconImage(null)
        /// still creates the icon image object if it did not exist yet.
        /// </summary>
        public void UnSet()
        {
            this.WrappedUserMonster = null;
            this.ResetInfo();
            this.SetIconImage(null);
        }

        public bool IsSet()
        {
            return this.WrappedUserMonster != null;
        }

        /// <summary>
        /// Chooses overlays by InfoType and does nothing while no monster is set. Each case hides
        /// the overlays it does not use before showing its own, so switching InfoType and calling
        /// again leaves no stale overlay visible.
        /// </summary>
        public void UpdateInfo()
        {

            if (this.WrappedUserMonster == null)
            {
                return;
            }
            switch (this.InfoType)
            {
                case Info.Level:
                    this.UnSetRarityInfo();
                    this.UnSetCountInfo();
                    this.SetTotalPlusValueInfo();
                    this.SetLevelInfo(false);
                    break;
                case Info.Rarity:
                    this.UnSetLevelInfo();
                    this.UnSetCountInfo();
                    this.SetTotalPlusValueInfo();
                    this.SetRarityInfo(false);
                    break;
                case Info.LevelOrRarity:
                    this.UnSetCountInfo();
                    this.SetTotalPlusValueInfo();
                    // LevelOrRarity is the only mode that starts the switch-fade animation on both
                    // level and rarity. The single-overlay modes stop it.
                    this.SetLevelInfo(true);
                    this.SetRarityInfo(true);
                    break;
                case Info.CountAndRarity:
                    this.UnSetTotalPlusValueInfo();
                    this.UnSetLevelInfo();
                    this.SetRarityInfo(false);
                    // In CountAndRarity, the count is shown together with the rarity overlay
                    // set by the line above.
                    this.SetCountInfo();
                    break;
                case Info.None:
                    this.UnSetTotalPlusValueInfo();
                    this.UnSetLevelInfo();
                    this.UnSetRarityInfo();
                    this.UnSetCountInfo();
                    break;
            }
        }

        /// <summary>
        /// Marks that are disallowed are hidden first, even when no monster is set. For Self, the
        /// favorite mark follows the current user's leader check and the protect mark follows
        /// userMonster.protection, each gated by its Markable flag. Other leaves marks untouched.
        /// </summary>
        public void UpdateMark()
        {
            if (!this.MarkableProtect && this.protectMarkInfoController != null)
            {
                this.protectMarkInfoController.Hide();
            }
            if (!this.MarkableFavorite && this.favoriteMarkInfoController != null)
            {
                this.favoriteMarkInfoController.Hide();
            }

            if (this.WrappedUserMonster == null)
            {
                return;
            }
            switch (this.OwnerType)
            {
                case Owner.Self:
                    User user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
                    UserMonster userMonster = this.WrappedUserMonster.UserMonster;
                    // The favorite mark is driven by whether this monster is the user's leader,
                    // not by any other per-monster flag.
                    bool isLeader = user.isLeaderMonster(userMonster.id);
                    if (isLeader && this.MarkableFavorite)
                    {
                        this.InitFavoriteMarkInfoController();
                        this.favoriteMarkInfoController.Show();
                    }
                    else if (favoriteMarkInfoController != null)
                    {
                        this.favoriteMarkInfoController.Hide();
                    }
                    if (userMonster.protection && this.MarkableProtect)
                    {
                        this.InitProtectMarkInfoController();
                        this.protectMarkInfoController.Show();
                    }
                    else if (this.protectMarkInfoController != null)
                    {
                        this.protectMarkInfoController.Hide();
                    }
                    break;
                case Owner.Other:
                    break;
                default:
                    // Any Owner value besides Self and Other throws.
                    throw new InvalidOperationException("unsupport owner type.");
            }
        }

        /// <summary>
        /// Needs the icon image to exist, meaning SetIconImage or UnSet has run at least once.
        /// </summary>
        public Sprite GetSprite()
        {
            return this.iconImage.overrideSprite;
        }

        /// <summary>
        /// Returns early once created, so the prefab and the lazy parent are instantiated at most
        /// once per cell.
        /// </summary>
        private void InitSelectedCountController()
        {
            if (this.selectedCountInfoController != null)
            {
                return;
            }

            GameObject selectedCountObject = Instantiate(this.selectedCountPrefab);

            if (this.LazyPositionsComponent)
            {
                GameObject selectedCountPositionObject = Instantiate(this.selectedCountParentObject);
                base.transform.AppendChild(selectedCountPositionObject.transform, false);
                this.selectedCountParentObject = selectedCountPositionObject;
            }
            // In lazy mode this parent is the fresh instance created above. Otherwise it is the
            // object assigned in the inspector.
            this.selectedCountParentObject.AppendChild(selectedCountObject, false);
            this.selectedCountInfoController = selectedCountObject.GetComponent<SelectedCountInfoController>();
        }

        /// <summary>
        /// Same create-once pattern as the selected count: instantiate the prefab, create the
        /// parent in lazy mode, attach, and cache the component.
        /// </summary>
        private void InitLevelInfoController()
        {
            if (this.levelInfoController != null)
            {
                return;
            }
            
            GameObject levelInfoObject = Instantiate(this.levelPrefab);
            
            if (this.LazyPositionsComponent)
            {
                GameObject levelInfoPositionObject = Instantiate(this.levelParentObject);
                base.transform.AppendChild(levelInfoPositionObject.transform, false);
                this.levelParentObject = levelInfoPositionObject;
            }
            this.levelParentObject.AppendChild(levelInfoObject, false);
            this.levelInfoController = levelInfoObject.GetComponent<LevelInfoController>();
        }

        /// <summary>
        /// Shows the monster's level and whether it is at max level. withAnimation decides whether
        /// the switch-fade runs, which LevelOrRarity uses to share the slot with rarity.
        /// </summary>
        private void SetLevelInfo(bool withAnimation)
        {
            this.InitLevelInfoController();
            this.levelInfoController.Level = this.WrappedUserMonster.UserMonster.level;
            this.levelInfoController.IsMax = this.WrappedUserMonster.IsLevelMax();
            this.levelInfoController.Visibility = true;
            if (withAnimation)
            {
                this.levelInfoController.StartSwitchFadeAnimation();
            }
            else
            {
                this.levelInfoController.StopSwitchFadeAnimation();
            }
        }

        /// <summary>
        /// Stops the animation before hiding, so a faded-out state is not left running when the
        /// overlay is shown again.
        /// </summary>
        private void UnSetLevelInfo()
        {
            if (this.levelInfoController != null)
            {
                this.levelInfoController.StopSwitchFadeAnimation();
                this.levelInfoController.Visibility = false;
            }
        }

        /// <summary>
        /// Create-once builder for the count overlay, used only by the CountAndRarity mode.
        /// </summary>
        private void InitCountInfoController()
        {
            if (this.countInfoController != null)
            {
                return;
            }

            GameObject countInfoObject = Instantiate(this.countPrefab);

            if (this.LazyPositionsComponent)
            {
                GameObject countInfoPositionObject = Instantiate(this.countParentObject);
                base.transform.AppendChild(countInfoPositionObject.transform, false);
                this.countParentObject = countInfoPositionObject;
            }
            this.countParentObject.AppendChild(countInfoObject, false);
            this.countInfoController = countInfoObject.GetComponent<CountInfoController>();
        }

        private void SetCountInfo()
        {
            this.InitCountInfoController();
            // The count comes from the user monster's current count.
            this.countInfoController.Count = this.WrappedUserMonster.UserMonster.GetCurrentCount();
            this.countInfoController.Visibility = true;
        }

        private void UnSetCountInfo()
        {
            if (this.countInfoController != null)
            {
                this.countInfoController.Visibility = false;
            }
        }

        /// <summary>
        /// Create-once builder for the rarity overlay.
        /// </summary>
        private void InitRarityInfoController()
        {
            if (this.rarityInfoController != null)
            {
                return;
            }
            
            GameObject rarityInfoObject = Instantiate(this.rarityPrefab);
            
            if (this.LazyPositionsComponent)
            {
                GameObject rarityInfoPositionObject = Instantiate(this.rarityParentObject);
                base.transform.AppendChild(rarityInfoPositionObject.transform, false);
                this.rarityParentObject = rarityInfoPositionObject;
            }
            this.rarityParentObject.AppendChild(rarityInfoObject, false);
            this.rarityInfoController = rarityInfoObject.GetComponent<RarityInfoController>();
        }

        private void SetRarityInfo(bool withAnimation)
        {
            this.InitRarityInfoController();
            // The rarity is read from the embedded Monster, so the lighter SetMonster overload
            // must have copied rarity for it to be right.
            this.rarityInfoController.Rarity = this.WrappedUserMonster.UserMonster.monster.rarity;
            this.rarityInfoController.Visibility = true;
            if (withAnimation)
            {
                this.rarityInfoController.StartSwitchFadeAnimation();
            }
            else
            {
                this.rarityInfoController.StopSwitchFadeAnimation();
            }
        }

        private void UnSetRarityInfo()
        {
            if (this.rarityInfoController != null)
            {
                this.rarityInfoController.StopSwitchFadeAnimation();
                this.rarityInfoController.Visibility = false;
            }
        }

        /// <summary>
        /// Create-once builder for the plus-value overlay.
        /// </summary>
        private void InitPlusValueInfoController()
        {
            if (this.plusValueInfoController != null)
            {
                return;
            }

            GameObject plusValueInfoObject = Instantiate(this.plusValuePrefab);

            if (this.LazyPositionsComponent)
            {
                GameObject plusValueInfoPositionObject = Instantiate(this.plusValueParentObject);
                base.transform.AppendChild(plusValueInfoPositionObject.transform, false);
                this.plusValueParentObject = plusValueInfoPositionObject;
            }
            this.plusValueParentObject.AppendChild(plusValueInfoObject, false);
            this.plusValueInfoController = plusValueInfoObject.GetComponent<PlusValueInfoController>();
        }

        private void SetTotalPlusValueInfo()
        {
            this.InitPlusValueInfoController();
            // Shows the wrapped monster's total plus points. Level, Rarity and LevelOrRarity show
            // it, while CountAndRarity and None hide it.
            this.plusValueInfoController.TotalPlusValue = this.WrappedUserMonster.GetTotalPointPlus();
            this.plusValueInfoController.Visibility = true;
        }

        private void UnSetTotalPlusValueInfo()
        {
            if (this.plusValueInfoController != null)
            {
                this.plusValueInfoController.Visibility = false;
            }
        }

        /// <summary>
        /// Create-once builder for the protect mark, called only from UpdateMark when the mark is
        /// due.
        /// </summary>
        private void InitProtectMarkInfoController()
        {
            if (this.protectMarkInfoController != null)
            {
                return;
            }

            GameObject protectMarkInfoObject = Instantiate(this.protectMarkPrefab);
            if (this.LazyPositionsComponent)
            {
                GameObject protectMarkInfoPositionObject = Instantiate(this.protectMarkParentObject);
                base.transform.AppendChild(protectMarkInfoPositionObject.transform, false);
                this.protectMarkParentObject = protectMarkInfoPositionObject;
            }
            this.protectMarkParentObject.AppendChild(protectMarkInfoObject, false);
            this.protectMarkInfoController = protectMarkInfoObject.GetComponent<IconMarkInfoController>();
        }

        /// <summary>
        /// Create-once builder for the favorite mark. It uses the same IconMarkInfoController type
        /// as the protect mark, with a different prefab.
        /// </summary>
        private void InitFavoriteMarkInfoController()
        {
            if (this.favoriteMarkInfoController != null)
            {
                return;
            }

            GameObject favoriteMarkInfoObject = Instantiate(this.favoriteMarkPrefab);
            if (this.LazyPositionsComponent)
            {
                GameObject favoriteMarkInfoPositionObject = Instantiate(this.favoriteMarkParentObject);
                base.transform.AppendChild(favoriteMarkInfoPositionObject.transform, false);
                this.favoriteMarkParentObject = favoriteMarkInfoPositionObject;
            }
            this.favoriteMarkParentObject.AppendChild(favoriteMarkInfoObject, false);
            this.favoriteMarkInfoController = favoriteMarkInfoObject.GetComponent<IconMarkInfoController>();
        }

        /// <summary>
        /// One controller serves all four check flags. UpdateView switches its mark type, so only
        /// one check mark can show at a time.
        /// </summary>
        private void InitCheckMarkInfoController()
        {
            if (this.checkMarkInfoController != null)
            {
                return;
            }

            GameObject checkMarkInfoObject = Instantiate(this.checkMarkPrefab);
            if (this.LazyPositionsComponent)
            {
                GameObject checkMarkInfoPositionObject = Instantiate(this.checkMarkParentObject);
                base.transform.AppendChild(checkMarkInfoPositionObject.transform, false);
                this.checkMarkParentObject = checkMarkInfoPositionObject;
            }
            this.checkMarkParentObject.AppendChild(checkMarkInfoObject, false);
            this.checkMarkInfoController = checkMarkInfoObject.GetComponent<CheckMarkInfoController>();
        }

        /// <summary>
        /// Create-once builder for the skill-up badge, reached only through SkillUpTypeInfo with a
        /// value other than None.
        /// </summary>
        private void InitSkillUpInfoController()
        {
            if (this.skillUpInfoController != null)
            {
                return;
            }

            GameObject skillUpInfoObject = Instantiate(this.skillUpPrefab);

            if (this.LazyPositionsComponent)
            {
                GameObject skillUpInfoPositionObject = Instantiate(this.skillUpParentObject);
                base.transform.AppendChild(skillUpInfoPositionObject.transform, false);
                this.skillUpParentObject = skillUpInfoPositionObject;
            }
            this.skillUpParentObject.AppendChild(skillUpInfoObject, false);
            this.skillUpInfoController = skillUpInfoObject.GetComponent<SkillUpInfoController>();
        }

        /// <summary>
        /// Does nothing until UpdateMark has created the favorite mark, so call it after UpdateMark
        /// to reposition or resize the mark.
        /// </summary>
        public void SetFavoriteMarkView(Vector2 localPosition, Vector2 sizeDelta)
        {
            if (this.favoriteMarkInfoController != null)
            {
                this.favoriteMarkInfoController.SetView(localPosition, sizeDelta);
            }
        }

        /// <summary>
        /// Used by SetMonster when building a display-only monster: Min means level 1, and Max
        /// means the parameter's max level.
        /// </summary>
        public enum LevelSetting
        {
            Min,
            Max,
        }

        /// <summary>
        /// Used by UpdateMark: Self evaluates the current user's leader and protection marks, and
        /// Other leaves marks unchanged.
        /// </summary>
        public enum Owner
        {
            Self,
            Other,
        }

        /// <summary>
        /// Used by UpdateInfo to pick which of the level, rarity, plus-value and count overlays are
        /// visible.
        /// </summary>
        public enum Info
        {
            Level,
            Rarity,
            LevelOrRarity,
            CountAndRarity,
            None,
        }
    }
}
