/*
 * Runs the quest selection screen, which has two modes chosen by selectedArea: when it is null it
 * shows the area list for selectedCategory (Normal or Special), and otherwise it shows one area's
 * quests at difficulty level 1 to 3. Start builds the DAOs and services and begins a
 * once-per-second header refresh. It then calls Initialize, either directly or after a server
 * update, and Initialize uses SetTransition to restore the tab, area and level saved in
 * MemoryStorageManager. Area tabs go through OnAreaButtonBase, which draws areas and starts a
 * one-second refresh coroutine, while quest tabs go through OnQuestButtonBase, which stops that
 * coroutine and draws quests. Tapping a quest checks monster stock, then quest points (possibly
 * recovering them with stones), then saves the area and quest and loads the preparation scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Controllers.Tutorial.Quest1;
using Selririx.Moefan.Controllers.Tutorial.Quest2;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.UI.PopupWindow;

namespace Selririx.Moefan.Controllers.Quest
{
	using Quest = Selririx.Moefan.Models.Entities.Quest;
	public class QuestTopController : SelririxMonoBehaviour
	{
		private readonly string QuestTopSubTitleAreaSelect = "魔界の選択";
		private readonly string QuestTopDescriptionMainArea = "クエストにチャレンジして、魔界を冒険しましょう。";
		private readonly string QuestTopDescriptionSpecialArea = "スペシャルクエストは、期間限定の臨時クエストです。";
		/// <summary>
		/// UpdateHeader fills {0} with the selected area's name through Formats.
		/// </summary>
		private readonly string QuestTopDescriptionQuestSelect = "{0}への冒険に出かけましょう！";

		/// <summary>
		/// Both per-second coroutines hold this lock while they update, so a header refresh and an
		/// area-list refresh never run their bodies at the same time.
		/// </summary>
		private object lockObject = new object ();

		public Text subTitle;
		public Text description;

		public GameObject areaList;
		public GameObject questList;
		public CharacterTalkBalloonController characterTalkBalloonController;
		public AreaCellListController areaCellListController;
		public QuestCellListController questCellListController;
		public ScrollRect areaCellListScrollRect;
		public ScrollRect questCellListScrollRect;

		public Image backgroudImage;
		public Sprite specialBackgroundSprite;

		public Text levelText;
		public Slider expGauge;
		public Slider questPointGauge;
		public Text questPointText;
		public Text questPointRecoverTimeText;
		public DatePointHeartsController datePointHeartsController;
		public Text datePointRecoverTimeText;

		public GameObject areaDescriptionObject;
		public Text areaDescriptionText;

		public Image bannerBackgroundImage;
		public Image bannerImage;

		public Button returnButton;

		public Button mainAreaButton;
		public Button specialAreaButton;
		public Button normalQuestButton;
		public Button hardQuestButton;
		public Button superHardQuestButton;

		public Sprite tabLeftOnSprite;
		public Sprite tabCenterOnSprite;

		public TutorialQuest1Controller tutorialQuest1Controller;
		public TutorialQuest2Controller tutorialQuest2Controller;

		public GameObject overMaxMonsterStockWindowPrefab;

		public QuestTopBackgroundController questTopBackgroundController;
		public GameObject questPointGetPopupWindowPrefab;

		public QuestInfoController questInfoController;

		public GameObject useAreaKeyConfirmWindowPrefab;

		// DAO
		private AreaDao areaDao;
		private QuestDao questDao;
		private ClearedQuestDao clearedQuestDao;
		private UserAreaKeyDao userAreaKeyDao;
		private UserUnlockAreaDao userUnlockAreaDao;
		private UserMonsterDao userMonsterDao;
		private ConfigurationDao configurationDao;
		private AreaCategoryMessageDao areaCategoryMessageDao;

		// Service
		private BannerDownloadService bannerDownloadService;
		private UserQuestPointRecoverService userQuestPointRecoverService;
		private QuestService questService;

		// DATA
		private Area selectedArea;
		/// <summary>
		/// Set when a quest cell is tapped and cleared again when the quest point check fails;
		/// GoToTeamOrganization saves it for the next scene.
		/// </summary>
		private Quest selectedQuest;
		private Button selectedButton;
		/// <summary>
		/// Remembers the last area tab so that the return button and the timed redraw in
		/// UpdateDisplay can redraw the same category.
		/// </summary>
		private Area.Category selectedCategory;
		private List<Area> areas;
		private List<Quest> quests;
		/// <summary>
		/// Captured once by InitializeNaviko; SetDisplayNaviko compares the current x position
		/// against it to tell whether the character is in its home spot.
		/// </summary>
		private Vector3 navikoDefaultPosition;
		/// <summary>
		/// Three states: None means voices play normally; Some(false) means the area was restored
		/// from storage and its description voice may still play once; Some(true) means that one
		/// voice has played, so further automatic voices are suppressed until the return button
		/// resets this to None.
		/// </summary>
		private Option<bool> maybeVoiceBlockedBySelectingAreaAutomatically;

		/// <summary>
		/// Handle of the area-list refresh coroutine, or null when it is not running;
		/// OnAreaButtonBase starts it only when null and OnQuestButtonBase stops and nulls it.
		/// </summary>
		private Coroutine runCoroutine;

		void Start ()
		{
			// init database
			areaDao = new AreaDao ();
			questDao = new QuestDao ();
			clearedQuestDao = new ClearedQuestDao ();
			userAreaKeyDao = new UserAreaKeyDao ();
			userMonsterDao = new UserMonsterDao ();
			PlayedQuestDao playedQuestDao = new PlayedQuestDao ();
			configurationDao = new ConfigurationDao ();
			userUnlockAreaDao = new UserUnlockAreaDao ();
			areaCategoryMessageDao = new AreaCategoryMessageDao ();
			QuestContinueLockDao questContinueLockDao = new QuestContinueLockDao ();

			// init service
			questService = new QuestService (areaDao, questDao, clearedQuestDao, playedQuestDao, userAreaKeyDao, userUnlockAreaDao, areaCategoryMessageDao, questContinueLockDao);
			userQuestPointRecoverService = new UserQuestPointRecoverService (configurationDao);
			BannerDao bannerDao = new BannerDao ();
			bannerDownloadService = new BannerDownloadService (bannerDao);

			// バナー画像は製品版以外では表示しない
			if (!configurationDao.LoadOrException ().released) {
				bannerBackgroundImage.gameObject.SetActive (false);
				bannerImage.gameObject.SetActive (false);
			}

			// Must run before Initialize, because SetTransition reaches SetDisplayNaviko, which
			// compares against the default position recorded here.
			InitializeNaviko ();
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout (GlobalMenuManager.Layout.Quest);
			StartCoroutine (UpdateHeaderUserDataDisplayCoroutine ());

			// At this point selectedArea is still null, so the header shows the area-selection
			// texts until a transition sets an area.
			UpdateHeader ();

			// クエスト・エリア情報更新が必要な時はサーバーから取得
			if (!questService.IsUpdated ()) {
				Action update = () => {
					Initialize();
				};

				// Eventに関係ないデータのためerrorFillは不要
				questService.UpdateData (update, null, true);
			} else {
				Initialize ();
			}

			// Quest1 and Quest2 hand this controller to their tutorial controllers, which can
			// reach cells through the GetTutorial accessors; any status other than the three
			// listed shows an alert whose callback loads the title scene.
			switch (ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.tutorialStatus) {
			case User.TutorialStatus.Quest1:
				tutorialQuest1Controller.StartTutorial (this);
				break;
			case User.TutorialStatus.Quest2:
				tutorialQuest2Controller.StartTutorial (this);
				break;
			case User.TutorialStatus.Clear:
				// No Operation
				break;
			default:
				const string message = "チュートリアルデータエラー";

				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow (message, message, () => {
					ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Title);
				});
				break;
			}
		}

		private void Initialize ()
		{
			// Fresh lists are created here because DrawAreaList and DrawQuestList call Clear on
			// them before replacing them.
			areas = new List<Area> ();
			quests = new List<Quest> ();

			questTopBackgroundController.ReturnArea ();
			// Cleared before SetTransition, which may set it to Some(false) when it restores a
			// stored area.
			maybeVoiceBlockedBySelectingAreaAutomatically = new None<bool> ();

			SetTransition ();
			// Wires the return button and back key for whichever mode SetTransition left the
			// screen in.
			UpdateUI ();
		}

		private void SetTransition ()
		{
			// All five keys are popped before any branch returns, so every stored value is
			// consumed on each entry even when only one of them is used.
			Option<bool> maybeSpecialQuestTransition = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<bool> (MemoryStorageManager.StorageKey.SpecialQuestTransition);
			Option<Area> maybeSelectedArea = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<Area> (MemoryStorageManager.StorageKey.SelectedArea);
			Option<Quest> maybeSelectedQuest = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<Quest> (MemoryStorageManager.StorageKey.SelectedQuest);
			Option<Area> maybeOpenedArea = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<Area> (MemoryStorageManager.StorageKey.OpenedArea);
			Option<long> maybeSelectedAreaId = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<long> (MemoryStorageManager.StorageKey.SelectedAreaId);

			// Precedence: a true special flag, then a stored Area, then a stored area id that
			// still exists in the DAO, and otherwise the main tab. Example: coming back with a
			// stored normal area and a level-2 quest opens that area on the hard tab.
			if (maybeSpecialQuestTransition.IsDefined () && maybeSpecialQuestTransition.Get ()) {
				OnSpecialAreaButton ();
				return;
			}

			if (maybeSelectedArea.IsDefined ()) {
				// Only this path marks the voice as automatically selected; the area-id path below
				// leaves it None, so voices play as usual.
				maybeVoiceBlockedBySelectingAreaAutomatically = new Some<bool> (false);
				Area area = maybeSelectedArea.Get ();
				SetCurrentArea (area, maybeSelectedQuest, maybeOpenedArea);
				return;
			}

			if (maybeSelectedAreaId.IsDefined ()) {
				Option<Area> maybeArea = areaDao.FindById (maybeSelectedAreaId.Get ());
				if (maybeArea.IsDefined ()) {
					SetCurrentArea (maybeArea.Get (), maybeSelectedQuest, maybeOpenedArea);
					return;
				}
			}

			OnMainAreaButton ();
		}

		private void SetCurrentArea (Area currentArea, Option<Quest> currentQuestOption, Option<Area> openedAreaOption)
		{
			// Only Normal and Special are handled; any other category throws
			// InvalidOperationException.
			switch (currentArea.GetCategory ()) {
			case Area.Category.Normal:
				// 開放
				SetMainAreaTransition (currentArea, currentQuestOption, openedAreaOption);
				break;
			case Area.Category.Special:
				SetSpecialAreaTransition (currentArea, currentQuestOption);
				break;
			default:
				throw new InvalidOperationException ();
			}
		}

		private void SetMainAreaTransition (Area currentArea, Option<Quest> currentQuest, Option<Area> openedAreaOption)
		{
			// 開放済み
			if (openedAreaOption.IsDefined ()) {
				Area area = openedAreaOption.Get ();
				switch (area.GetCategory ()) {
				case Area.Category.Normal:
					OnMainAreaButton ();
					break;
				case Area.Category.Special:
					OnSpecialAreaButton ();
					break;
				default:
					throw new InvalidOperationException ();
				}
				return;
			} else {
				// クリア済み
				OnMainAreaButton ();
			}

			// The level defaults to 1 when no quest was stored; the quest's level picks the
			// difficulty tab, and any value other than 1, 2 or 3 throws.
			int level = 1;
			if (currentQuest.IsDefined ()) {
				level = currentQuest.Get ().level;
			}

			switch (level) {
			case 1:
				Debug.Log ("set main area transition");
				OnAreaCellTapBase (currentArea, OnNormalQuestButton);
				break;
			case 2:
				OnAreaCellTapBase (currentArea, OnHardQuestButton);
				break;
			case 3:
				OnAreaCellTapBase (currentArea, OnSuperHardQuestButton);
				break;
			default:
				throw new InvalidOperationException ();
			}
		}

		private void SetSpecialAreaTransition (Area currentArea, Option<Quest> currentQuest)
		{
			// いま開かれている MainAreaは特別クエスト背景画像背景の必要はないのでこの時点では読み込まない
			OnSpecialAreaButton ();
			Debug.Log ("set special area transition");

			int level = 1;
			if (currentQuest.IsDefined ()) {
				level = currentQuest.Get ().level;
			}

			switch (level) {
			case 1:
				OnAreaCellTapBase (currentArea, OnNormalQuestButton);
				break;
			case 2:
				OnAreaCellTapBase (currentArea, OnHardQuestButton);
				break;
			case 3:
				OnAreaCellTapBase (currentArea, OnSuperHardQuestButton);
				break;
			default:
				throw new InvalidOperationException ();
			}
		}

		private IEnumerator UpdateHeaderUserDataDisplayCoroutine ()
		{
			// Loops until Unity stops the coroutine along with this component; each pass refreshes
			// the header under the shared lock and then waits one second.
			while (true) {
				lock (lockObject) {
					UpdateHeaderUserData ();
				}

				yield return new WaitForSeconds (1);
			}
		}

		private void UpdateHeaderUserData ()
		{
			User user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;

			// プレイヤランク
			levelText.text = String.Format ("{0,3}", user.currentLevel.level);

			// プレイヤー経験値
			expGauge.maxValue = 1;
			expGauge.minValue = 0;
			expGauge.value = 1;

			user.NextLevel.Each (l => {
				// The fraction is progress within the current level, computed in double to avoid
				// integer division. Example: level start exp 100, next level exp 200, user exp 150
				// gives 50 / 100 = 0.5.
				expGauge.value = (float)((double)(user.exp - user.currentLevel.exp) / (l.exp - user.currentLevel.exp));
			});

			// クエストポイント
			questPointGauge.maxValue = user.currentLevel.maxQuestPoint;
			questPointGauge.minValue = 0;
			questPointGauge.value = user.questPoint;

			// The text shows DisplayableStaminaMax, while the gauge value above uses questPoint.
			questPointText.text = String.Format ("{0,3}/{1,3}", user.DisplayableStaminaMax, user.currentLevel.maxQuestPoint);

			Option<long> maybeNextQuestPointRecoverySeconds = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.NextQuestPointRecoverySeconds;

			if (maybeNextQuestPointRecoverySeconds.IsDefined ()) {
				questPointRecoverTimeText.enabled = true;
				TimeSpan timeSpan = TimeSpan.FromSeconds (maybeNextQuestPointRecoverySeconds.Get ());
				// Only the Minutes and Seconds components are shown; for example, 3725 seconds is
				// 1 h 2 min 5 s and displays as 02:05.
				questPointRecoverTimeText.text = String.Format ("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
			} else {
				questPointRecoverTimeText.enabled = false;
			}

			// デートポイント
			datePointHeartsController.SetDatePoints (user.datePoint);

			Option<long> maybeNextDatePointRecoverySeconds = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.NextDatePointRecoverySeconds;

			if (maybeNextDatePointRecoverySeconds.IsDefined ()) {
				datePointRecoverTimeText.enabled = true;
				TimeSpan timeSpan = TimeSpan.FromSeconds (maybeNextDatePointRecoverySeconds.Get ());
				// Uses the Hours, Minutes and Seconds components; any whole days in the span are
				// not shown.
				datePointRecoverTimeText.text = String.Format ("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
			} else {
				datePointRecoverTimeText.enabled = false;
			}
		}

		private void UpdateHeader ()
		{
			// Set Area & Quest
			if (selectedArea == null) {
				subTitle.text = QuestTopSubTitleAreaSelect;

				if (selectedCategory == Area.Category.Special) {
					description.text = QuestTopDescriptionSpecialArea;
				} else {
					description.text = QuestTopDescriptionMainArea;
				}
			} else {
				subTitle.text = selectedArea.name;
				description.text = QuestTopDescriptionQuestSelect.Formats (selectedArea.name);
			}
		}

		private void UpdateUI ()
		{
			// Area mode: the return button plays a sound and loads Home, and the back key action
			// simply invokes that same button.
			if (selectedArea == null) {
				// エリア表示中
				returnButton.onClick.RemoveAllListeners ();
				returnButton.onClick.AddListener (
					() => {
						AudioManager.PlayForSE (SEKey.CommonNegativeTap);
						ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Home);
					}
				);

				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction (
					() => {
						returnButton.onClick.Invoke();
					}
				);
			} else {
				// クエスト表示中
				TalkAreaDescriptionNaviko ();

				// The harder tabs are hidden first and then shown only when the DAO has quests for
				// this area at level 2 or 3.
				hardQuestButton.gameObject.SetActive (false);
				superHardQuestButton.gameObject.SetActive (false);

				List<Quest> hardQuests = questDao.FindByAreaIdAndLevel (selectedArea.id, 2);
				List<Quest> superHardQuests = questDao.FindByAreaIdAndLevel (selectedArea.id, 3);

				if (!hardQuests.IsEmpty ()) {
					hardQuestButton.gameObject.SetActive (true);
				}
				if (!superHardQuests.IsEmpty ()) {
					superHardQuestButton.gameObject.SetActive (true);
				}

				returnButton.onClick.RemoveAllListeners ();
				returnButton.onClick.AddListener (
					() => {
						// A tap removes the first back-key action before returning, whereas the
						// back-key action itself calls the return logic directly.
						ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
						OnClickReturnButtonWhileSelectedArea ();
					}
				);
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction (
					() => {
						OnClickReturnButtonWhileSelectedArea ();
					}
				);
			}
		}

		private void OnClickReturnButtonWhileSelectedArea ()
		{
			// Resetting to None lets the category voice play again in TalkNaviko.
			maybeVoiceBlockedBySelectingAreaAutomatically = new None<bool> ();

			AudioManager.PlayForSE (SEKey.CommonNegativeTap);
			// Clearing the area first is required, because OnAreaButtonBase redraws the area list
			// and restarts the refresh coroutine only when selectedArea is null.
			selectedArea = null;
			questTopBackgroundController.ReturnArea ();

			// There is no default branch, so any other category gets only the background reset.
			switch (selectedCategory) {
			case Area.Category.Normal:
				OnMainAreaButton ();
				break;
			case Area.Category.Special:
				OnSpecialAreaButton ();
				break;
			}

			// Rewires the return button and back key for area mode now that selectedArea is null.
			UpdateUI ();
		}

		private void DrawAreaList (Area.Category category)
		{
			// ValidateQuestPoint reads this timestamp later, so a quest's point cost is computed
			// from the time the area list was last drawn, not the time of the tap.
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<DateTime> (MemoryStorageManager.StorageKey.NowForAreaQuestPointOverride, System.DateTime.Now);

			areas.Clear ();
			areas = FindOpenedByCategory (category);
			// OrderBy and ThenByDescending are stable, so this reversal only decides the order of
			// areas that tie on both locked state and displayOrder.
			areas.Reverse ();

			SetAreaListActive ();
			// The controller is reset before cells are added, so each redraw replaces the previous
			// cells rather than adding to them.
			areaCellListController.Reset ();

			DateTime now = System.DateTime.Now;
			// Unlocked areas come before locked ones, each group sorted by descending
			// displayOrder. Example: unlocked 5 and 3 with locked 9 gives 5, 3, 9.
			areas = areas.OrderBy (a => a.IsLocked (now) ? 1 : 0).ThenByDescending (a => a.displayOrder).ToList ();
			foreach (Area area in areas) {
				areaCellListController.SetAreaCellList (area, OnAreaCellTap);
			}
		}

		private void DrawQuestList (Area area, int level)
		{
			quests.Clear ();
			quests = questDao.FindByAreaIdAndLevel (area.id, level);
			// Cells are added in the reverse of the DAO's order.
			quests.Reverse ();

			SetQuestListActive ();
			questCellListController.Reset ();

			foreach (Quest quest in quests) {
				// NOTE: クエストセルのエリアの状態を渡す
				questCellListController.SetQuestCellList (quest, OnQuestCellTap, OnQuestCellPress, OnQuestCellPressExit, area);
			}

			// Called after every cell has been added, so it covers the full quest list.
			questCellListController.InitializeLongPressScrollRect ();
		}

		private void OnAreaCellTap (AreaCellController cellController)
		{
			// A locked area opens a key-use confirmation. The back key stays blocked while the
			// popup is open, and every button unblocks it before dismissing.
			if (cellController.IsLocked ()) {
				int keyCount = cellController.KeyCount ();
				Option<long> areaKeyId = cellController.KeyId ();
				Option<string> areaKeyName = cellController.KeyName();
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction ();
				var popupView = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
					.OpenPopupWindow ();
				popupView.Initialize (
					"確認",
					c => {
						var window = Instantiate (useAreaKeyConfirmWindowPrefab);
						var popupWindow = window.GetComponent<PopupWindowUseAreaKeyConfirm>();
						popupWindow.Initialize(areaKeyId, keyCount, areaKeyName);
						return window;
					});

				// With no keys the popup offers only OK. Otherwise Yes spends a key through
				// questService.OpenArea, and No closes the popup.
				if (keyCount == 0) {
					popupView.AddAction (
						new PopupWindowAction (PopupWindowActionType.OK, (controller, contentChild) => {
							ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction ();
							controller.Dismiss ();
						})
					);
				} else {
					popupView.AddAction (
						new PopupWindowAction (PopupWindowActionType.Yes, (controller, contentChild) => {
							ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction ();
							questService.OpenArea (
								() => {
									Debug.Log ("on area cell tap with locked");
									// Runs as the OpenArea callback and opens the newly unlocked
									// area on the normal tab.
									OnAreaCellTapBase (cellController.area, OnNormalQuestButton);
								}, cellController.area.id, cellController.userAreaKey.GetOrException ()
							);
							controller.Dismiss ();
						})
					);

					popupView.AddAction (
						new PopupWindowAction (PopupWindowActionType.No, (controller, contentChild) => {
							ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction ();
							controller.Dismiss ();
						})
					);
				}

				popupView.Show ();
			} else {
				Debug.Log ("on area cell tap");
				OnAreaCellTapBase (cellController.area, OnNormalQuestButton);
			}
		}

		private void OnAreaCellTapBase (Area area, Action actionButton)
		{
			// selectedArea is set before UpdateUI and UpdateHeader so they take their quest-mode
			// branches; the tab action then draws quests, since OnQuestButtonBase acts only once
			// an area is selected.
			selectedArea = area;
			questTopBackgroundController.ChangeArea (selectedArea);

			UpdateUI ();
			UpdateHeader ();

			actionButton ();
		}

		private void OnQuestCellTap (QuestCellController cellController)
		{
			selectedQuest = cellController.quest;

			// モンスターの所持数確認
			ValidateMonsterStock(() => {
				// クエストポイントの確認
				ValidateQuestPoint(() => {
					GoToTeamOrganization();
				}, () => {
					selectedQuest = null;
				});
			});
		}

		private void OnQuestCellPress(QuestCellController cellController)
		{
			// While a quest cell is held down, the info panel shows that quest's missions;
			// releasing the press hides it.
			questInfoController.Show(cellController.quest.missions, cellController.quest.id);
		}

		private void OnQuestCellPressExit(QuestCellController cellController)
		{
			questInfoController.Hide();
		}

		// モンスターの所持数確認
		private void ValidateMonsterStock(Action onSuccess)
		{
			int monsterStockCount = userMonsterDao.SelectMonsters().Count;
			int userMaxMonsterStockCount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.maxMonsterStockCount;

			// 所持数オーバーしていた場合
			if (monsterStockCount >= userMaxMonsterStockCount)
			{
				OverMaxMonsterStockWindowController windowController = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<OverMaxMonsterStockWindowController>(overMaxMonsterStockWindowPrefab);
				windowController.SetContextName ("クエストに行けません");
				windowController.Open (onSuccess);
			}
			else
			{
				// 成功通知
				onSuccess ();
			}
		}

		// クエストポイントの確認
		private void ValidateQuestPoint(Action onSuccess, Action onFailure)
		{
			User currentUser = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
			// The cost comes from the area's override for the user's level and the quest's base
			// points at the time stored by DrawAreaList; Get requires that timestamp to have been
			// saved.
			int overriddenQuestPoint = selectedArea.GetOverriddenQuestPoint (currentUser.currentLevel.level, selectedQuest.questPoint, ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<DateTime> (MemoryStorageManager.StorageKey.NowForAreaQuestPointOverride).Get ());

			// 最大魔力が足りてない場合
			if (overriddenQuestPoint > currentUser.currentLevel.maxQuestPoint)
			{
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow ("確認", "最大魔力が足りません。\nもっとレベルをあげましょう。", null);
				onFailure ();
			}
			// クエストポイントが足りてない場合
			else if (overriddenQuestPoint > currentUser.questPoint)
			{
				RecoverQuestPoint(currentUser, onSuccess, onFailure);
			}
			else 
			{
				onSuccess ();
			}
		}

		// クエストポイントの回復
		private void RecoverQuestPoint(User currentUser, Action onSuccess, Action onFailure)
		{
			// Both the required stones and the user's total are read when the message is built,
			// and the Yes handler compares these captured values.
			int stone = configurationDao.LoadOrException ().recoverQuestPointStone;
			var userStone = currentUser.wallet.GetTotal ();

			string message = string.Format (
				"魔力が足りません。\n魔鉱石を使って回復しますか?\n\n" +
				"所持魔鉱石：{0}\n" +
				"必要魔鉱石：{1}"
				, userStone, stone
			);

			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenConfirmPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", message,
				() => {
					if (stone > userStone) {
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenConfirmPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", "魔鉱石が足りません。\n購入しますか？",
							() => {
								// The payment window receives onFailure for both of its callbacks,
								// so this path always reports failure and the quest is not started
								// from it.
								ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPaymentWindow(onFailure, onFailure);
							},
							() => {
								onFailure();
							}
						);
						return;
					}
					// On a successful recovery the popup shows before, after and the gained
					// difference (after minus before), and onSuccess runs only when OK is pressed.
					userQuestPointRecoverService.Recover (
						(beforeUser, afterUser) => {
							OpenDialogPopupWindowQuestPointRecover (beforeUser.questPoint, afterUser.questPoint, afterUser.questPoint - beforeUser.questPoint, () => {
								onSuccess ();
							});
						}
					);
				}
			);
		}

		// クエストポイント回復完了メッセージ
		private void OpenDialogPopupWindowQuestPointRecover (int before, int after, int add, Action callback = null)
		{
			// The back key stays blocked until OK is pressed; the callback runs after the popup is
			// dismissed.
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction ();
			var popupView = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
				.OpenPopupWindow ();

			popupView.Initialize (
				"完了",
				c => {
					var window = Instantiate (questPointGetPopupWindowPrefab);
					var popupWindow = window.GetComponent<PopupWindowQuestPointGet>();
					popupWindow.Initialize("回復しました", before, after, add);
					return window;
				});

			popupView.AddAction (
				new PopupWindowAction (PopupWindowActionType.OK, (controller, contentChild) => {
					ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction ();
					controller.Dismiss ();
					if (callback != null) {
						callback ();	
					}
				})
			);

			popupView.Show ();
		}

		private void GoToTeamOrganization ()
		{
			// These saved values are what SetTransition pops to restore this screen when the
			// player returns from the next scene.
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<Area> (MemoryStorageManager.StorageKey.SelectedArea, selectedArea);
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<Quest> (MemoryStorageManager.StorageKey.SelectedQuest, selectedQuest);
			// 城からの出陣、城編成の変数をクリア
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<Castle>(MemoryStorageManager.StorageKey.SelectedCastleQuest);

			ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.QuestPreparation);
		}

		public void OnMainAreaButton ()
		{
			// A null overrideSprite returns a tab to its normal sprite, so only the pressed tab
			// shows the selected sprite.
			mainAreaButton.image.overrideSprite = tabLeftOnSprite;
			specialAreaButton.image.overrideSprite = null;
			OnAreaButtonBase (mainAreaButton, Area.Category.Normal);
		}

		public void OnSpecialAreaButton ()
		{
			mainAreaButton.image.overrideSprite = null;
			specialAreaButton.image.overrideSprite = tabCenterOnSprite;
			OnAreaButtonBase (specialAreaButton, Area.Category.Special);
		}

		public void OnNormalQuestButton ()
		{
			normalQuestButton.image.overrideSprite = tabLeftOnSprite;
			hardQuestButton.image.overrideSprite = null;
			superHardQuestButton.image.overrideSprite = null;

			OnQuestButtonBase (normalQuestButton, 1);
			// Puts the super hard tab first among its siblings, while OnQuestButtonBase puts the
			// pressed tab last, which in Unity UI draws it on top.
			superHardQuestButton.transform.SetAsFirstSibling ();
		}

		public void OnHardQuestButton ()
		{
			normalQuestButton.image.overrideSprite = null;
			hardQuestButton.image.overrideSprite = tabCenterOnSprite;
			superHardQuestButton.image.overrideSprite = null;

			OnQuestButtonBase (hardQuestButton, 2);
		}

		public void OnSuperHardQuestButton ()
		{
			normalQuestButton.image.overrideSprite = null;
			hardQuestButton.image.overrideSprite = null;
			superHardQuestButton.image.overrideSprite = tabCenterOnSprite;

			OnQuestButtonBase (superHardQuestButton, 3);
			normalQuestButton.transform.SetAsFirstSibling ();
		}

		private void OnAreaButtonBase (Button Button, Area.Category category)
		{
			// Scrolls the area list to the top on every call, even in quest mode where nothing
			// else happens except UpdateHeader.
			areaCellListScrollRect.verticalNormalizedPosition = 1;

			if (selectedArea == null) {
				if (runCoroutine == null) {
					Debug.Log ("----------- Start Rest Time Coroutine -----------");
					runCoroutine = StartCoroutine (UpdateDisplayCoroutine ());
				}

				selectedCategory = category;

				if (category == Area.Category.Normal) {
					// Normal tab: the character is shown and talks, the default background is used
					// and the banner is hidden. Special tab: the character is hidden, the special
					// background and banner are shown, and the banner sprite must already be
					// loadable or GetOrException throws.
					TalkNaviko ();
					SetDisplayNaviko (true);
					backgroudImage.overrideSprite = null;
					bannerBackgroundImage.enabled = false;
					bannerImage.enabled = false;
				} else {
					SetDisplayNaviko (false);
					backgroudImage.overrideSprite = specialBackgroundSprite;
					bannerBackgroundImage.enabled = true;
					bannerImage.enabled = true;
					Banner banner = bannerDownloadService.FindOpenedByCategory (Banner.Category.Quest);
					bannerImage.sprite = bannerDownloadService.LoadSprite (banner.id, banner.GetCategory (), banner.hash).GetOrException ();
				}
				DrawAreaList (category);

				selectedButton = Button;
				// Being the last sibling draws the selected tab above the other one.
				Button.transform.SetAsLastSibling ();
			}

			UpdateHeader ();
		}

		// クエストがひとつでも開かれているエリアを取り出す
		private List<Area> FindOpenedByCategory (Area.Category category)
		{
			DateTime now = DateTime.Now;
				
			return areaDao.Select (area => {
				return area.GetCategory () == category;
			}).Filter (area => {
				Debug.Log("area -- "+ area.id + " -- " + area.name + " -- " + IsUnlockedPermanently(area.id) + " -- " + area.IsOpened(now));
				// An area with a permanent unlock record is listed only while IsOpened is true;
				// any other area is listed if it is open or has an unexpired timed unlock.
				return IsUnlockedPermanently(area.id) ? area.IsOpened(now) : (area.IsOpened (now) || UnlockExpiryTime(area.id).IsDefined ());
			});
		}

			// 常時解放状態か
		private bool IsUnlockedPermanently(long areaId)
		{
			List<UserUnlockArea> userUnlockAreas = userUnlockAreaDao.SelectByAreaId (areaId);
			// True when any of the area's unlock records is marked permanent.
			return userUnlockAreas.Exists (un => un.permanentUnlock);
		}

		// 解放有効期限を返す（解放有効期限切れならnoneを返す）
		private Option<DateTime> UnlockExpiryTime(long areaId)
		{
			List<UserUnlockArea> userUnlockAreas = userUnlockAreaDao.SelectByAreaId (areaId);
			List<DateTime> times = userUnlockAreas.Map (un => un.ExpiryTime ());
			if (times.Count == 0) {
				return new None<DateTime> ();
			}
			// Returns the first expiry after the current time, so the result is None when there
			// are no records or when every record has expired.
			return times.FindOption (t => t > System.DateTime.Now);
		}

		private void OnQuestButtonBase (Button button, int level)
		{
			questCellListScrollRect.verticalNormalizedPosition = 1;

			// Only in quest mode: the area refresh coroutine is stopped because the area list is
			// hidden, and then the quests are drawn.
			if (selectedArea != null) {
				if (runCoroutine != null) {
					Debug.Log ("----------- Stop Rest Time Coroutine -----------");
					StopCoroutine (runCoroutine);
					runCoroutine = null;
				}
				DrawQuestList (selectedArea, level);

				selectedButton = button;
				button.transform.SetAsLastSibling ();
			}
		}

		private IEnumerator UpdateDisplayCoroutine ()
		{
			while (true) {
				lock (lockObject) {
					UpdateDisplay ();
				}

				yield return new WaitForSeconds (1);
			}
		}

		private void UpdateDisplay ()
		{
			// クエストが開いている期間を判定のため、表示中のエリアのクエストの付箋ステータスを更新する
			if (areaCellListController.UpdateAreaRemainTime ()) {
				DrawAreaList (selectedCategory);
			}
		}

		private void SetAreaListActive ()
		{
			areaList.SetActive (true);
			questList.SetActive (false);
		}

		private void SetQuestListActive ()
		{
			areaList.SetActive (false);
			questList.SetActive (true);
		}

		public Option<Button> GetTutorialQuest1AreaButtonOption ()
		{
			// Quest1 uses the first area cell and the first quest cell; Quest2 uses the first area
			// cell and the last quest cell. The non-Option accessors throw
			// InvalidOperationException when the list is empty.
			return areaCellListController.GetFirstAreaTapButtonOption ();
		}

		public Button GetTutorialQuest1AreaButton ()
		{
			return GetTutorialQuest1AreaButtonOption ().GetOrException (new InvalidOperationException ("First area is not defined"));
		}

		public Button GetTutorialQuest1QuestButton ()
		{
			return questCellListController.GetFirstQuestTapButtonOption ().GetOrException (new InvalidOperationException ("First quest is not defined"));
		}

		public Option<Button> GetTutorialQuest2AreaButtonOption ()
		{
			return areaCellListController.GetFirstAreaTapButtonOption ();
		}

		public Button GetTutorialQuest2QuestButton ()
		{
			return questCellListController.GetLastQuestTapButtonOption ().GetOrException (new InvalidOperationException ("Last quest is not defined"));
		}

		// 右下ナビコ
		private void InitializeNaviko ()
		{
			characterTalkBalloonController.SetCharacterEmote (1, true);
			// Records the character's starting local position, the reference used by
			// SetDisplayNaviko.
			navikoDefaultPosition = characterTalkBalloonController.transform.localPosition;
		}

		// ナビコが喋る
		private void TalkNaviko ()
		{
			// チュートリアル中は表示しない
			if (ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.IsFinishTutorial ()) {
				Option<AreaCategoryMessage> maybeAreaCategoryMessage = areaCategoryMessageDao.Find ();
				if (maybeAreaCategoryMessage.IsDefined ()) {
					AreaCategoryMessage areaCategoryMessage = maybeAreaCategoryMessage.Get ();
					if (areaCategoryMessage.voiceId != null && !maybeVoiceBlockedBySelectingAreaAutomatically.IsDefined ()) {
						AudioClip voice = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadLineaVoice (areaCategoryMessage.voiceId);
						AudioManager.PlayForVoice (voice);
					}
					characterTalkBalloonController.DisplayOn (string.Empty, areaCategoryMessage.timeline, areaCategoryMessage.message);
				}
			}
		}

		// ナビコが喋る
		private void TalkAreaDescriptionNaviko ()
		{
			// The voice plays on None and on Some(false); when the value is defined, it then
			// becomes Some(true), so a restored area plays its description voice at most once.
			// Requires selectedArea to be non-null.
			if (selectedArea.voiceId != null && ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.IsFinishTutorial () && !maybeVoiceBlockedBySelectingAreaAutomatically.GetOrElse(false)) {
				AudioClip voice = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadLineaVoice (selectedArea.voiceId);
				AudioManager.PlayForVoice (voice);
				if (maybeVoiceBlockedBySelectingAreaAutomatically.IsDefined ()) {
					maybeVoiceBlockedBySelectingAreaAutomatically = new Some<bool> (true);
				}
			}
			characterTalkBalloonController.DisplayOn (string.Empty, selectedArea.timeline, selectedArea.description);
		}

		// ナビコの表示・非表示
		public void SetDisplayNaviko (bool display)
		{
			float xPosition = characterTalkBalloonController.transform.localPosition.x;

			// An x position equal to the default means the character is on screen, so only hiding
			// applies (-3000); any other position allows showing (3000), and only after the
			// tutorial.
			if (navikoDefaultPosition.x == xPosition) {
				if (!display) {
					characterTalkBalloonController.SetSlideXPosition (-3000);
				}
			} else {
				if (display && ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.IsFinishTutorial ()) {
					characterTalkBalloonController.SetSlideXPosition (3000);
				}
			}
		}
	}
}
