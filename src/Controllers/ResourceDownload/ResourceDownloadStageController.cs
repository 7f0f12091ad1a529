/*
 * Runs the resource download stage from plan lookup to the next scene. Awake builds the DAOs and
 * services and takes the current download service from ResourceDownloadManager, so Start can look
 * up a plan. With no plan it returns to the title. With a plan that has no tasks it records
 * completion and returns to the title. Otherwise it disables sleep, shows progress and a random
 * monster, and hands four callbacks to ProcessDownload. Progress updates the slider and counts,
 * and either failure shows an error popup before going to the title. Success records the plan,
 * then checks for an unplayed date result and then an uncommitted quest to choose DateTalk, Battle
 * or GameStart.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.Device;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Views.UI.PopupWindow;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Controllers.ResourceDownload
{
	// ダウンロードリソース準備を行うためのステージ
	public class ResourceDownloadStageController : SelririxMonoBehaviour
	{
		public Slider slider; // 進行率表示
		public Image monsterImage; // オレモン画像
		public Text monsterNameText; // オレモン名
		public ScrollRect profileScrollRect; // テキストスクロールバー
		public Text profileText; // プロフィールテキスト
		public List<Image> rarityStars; // レア度表示用オブジェクト配列
		public Text progressLabel; // ラベル
		public Text progressText; // 進行率テキスト(1/10)のような表示
		public SleepController sleepController; // スリープ管理

		ConfigurationDao configurationDao;
		TutorialReportStatusDao tutorialReportStatusDao;
		ResourceDownloadService resourceDownloadService;
		DateTransactionService dateTransactionService;
		QuestTransactionService questTransactionService;
		List<Monster> monsters;
		/// <summary>
		/// Holds the kind whose label is on screen, so DrawInstallInfomation rewrites progressLabel
		/// only when a task's kind differs from it.
		/// </summary>
		ResourceDownloadTask.Kind currentProcessKind;

		void Awake()
		{
			var userMonsterDao = new UserMonsterDao();
			var albumMonsterDao = new AlbumMonsterDao();
			var userFoodDao = new UserFoodDao();
			var userMissionConfigDao = new UserMissionConfigDao();
			var missionSetLoopDao = new MissionSetLoopDao();
			var userMissionConfigService = new UserMissionConfigService(userMissionConfigDao);
			var missionService = new MissionService(missionSetLoopDao);
			var missionReadService = new MissionReadService(userMissionConfigService, missionService);
			var userPresentDao = new UserPresentDao();
			var ownedCurrencyItemDao = new OwnedCurrencyItemDao();
			var sellCurrencyItemIdDao = new SellCurrencyItemIdDao();
			var currencyItemService = new CurrencyItemService(ownedCurrencyItemDao, sellCurrencyItemIdDao);
			var presentReceiveService = new PresentReceiveService(userPresentDao, userMonsterDao, albumMonsterDao, userFoodDao, currencyItemService, missionReadService);
			configurationDao = new ConfigurationDao();
			tutorialReportStatusDao = new TutorialReportStatusDao();
			dateTransactionService = new DateTransactionService(new DateFinishResultDao());
			questTransactionService = new QuestTransactionService(
				new QuestTransactionDao(),
				new QuestStartRequestDao(),
				new QuestDao(),
				new AreaDao(),
				userMonsterDao,
				new UserAreaKeyDao(),
				configurationDao,
				albumMonsterDao,
				presentReceiveService,
				new CastleQuestInfoDao(),
				userFoodDao,
				missionReadService);
			// Awake runs before Start, so this service is set before Start calls FindPlan on it.
			resourceDownloadService = SceneSelririxMonoBehaviour<ResourceDownloadManager>.Instance.GetCurrenctResourceDownloadService();
		}

		void Start()
		{
			var planOption = resourceDownloadService.FindPlan();
			if (!planOption.IsDefined()) {
				// プラン作成失敗
				GoTitle();
				return;
			}

			var plan = planOption.Get();
			// A plan with no tasks still goes through MarkFinish, so the version is recorded and
			// the reports are sent before the title loads.
			if (plan.tasks.Count == 0) {
				// プランに作業指示がない場合(再び来た時など)
				MarkFinish(plan, () => GoTitle());
				return;
			}

			if (!UserDataManager.Instance.CurrentUser.IsFinishTutorial()) {
				//初回の更新開始レポート
				if (this.tutorialReportStatusDao.MarkStatus(TutorialReportStatus.ReportStatus.FirstDownloadStart)) {
					KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.FirstDownloadStart.ToString());
				}
			}

			// Sleep stays off for the whole download. GoTitle and the success path turn it back
			// on, and both failure popups end in GoTitle.
			sleepController.Disable();
			Initialize(plan);
			StartDownload(plan);
		}

		public void ChangeMonster()
		{
			DrawMonster();
		}

		void Initialize(ResourceDownloadPlan plan)
		{
			// ChoiceMonsterId indexes this list, so it must hold at least one monster.
			monsters = configurationDao.LoadOrException().resourceDownloadImageMonsters;
			// Starting at Download means progressLabel is rewritten only if the first task is an
			// Install. For a Download first task the label keeps its existing text.
			currentProcessKind = ResourceDownloadTask.Kind.Download;
			// The slider uses weights, not task counts. With totalWeight 200 and completedWeight
			// 50, a resumed plan opens a quarter full.
			slider.maxValue = (float) plan.totalWeight;
			slider.value = (float) plan.completedWeight;
			// tasks[0] exists because Start has already returned for an empty task list.
			DrawInstallInfomation(plan, plan.tasks[0]);
			DrawMonster();
		}

		void DrawInstallInfomation(ResourceDownloadPlan plan, ResourceDownloadTask task)
		{
			if (currentProcessKind != task.kind) {
				currentProcessKind = task.kind;
				switch (currentProcessKind) {
					case ResourceDownloadTask.Kind.Download:
						progressLabel.text = "ダウンロード中";
						break;
					case ResourceDownloadTask.Kind.Install:
						progressLabel.text = "インストール中";
						break;
				}
			}
			// The counter follows the current kind, e.g. 3 of 10 resources downloaded shows
			// "3/10", and installs use completedInstall instead.
			switch (currentProcessKind) {
				case ResourceDownloadTask.Kind.Download:
					progressText.text = string.Format("{0}/{1}", plan.completedDownload, plan.totalResource);
					break;
				case ResourceDownloadTask.Kind.Install:
					progressText.text = string.Format("{0}/{1}", plan.completedInstall, plan.totalResource);
					break;
			}
		}

		void DrawMonster()
		{
			var monster = ChoiceMonsterId();
			monsterImage.sprite = LoadMonsterSprite(monster.GetBattleImageId());
			monsterNameText.text = monster.name;
			profileScrollRect.verticalNormalizedPosition = 1.0f; // スクロールを一番上に戻す
			profileText.text = monster.description;
			// All stars are cleared first so a lower-rarity monster does not keep stars from the
			// previous draw. Rarity 3 enables stars 0 to 2, so rarity must not exceed
			// rarityStars.Count.
			foreach (Image star in rarityStars) {
				star.enabled = false;
			}
			for (var i = 0; i < monster.rarity; i++) {
				rarityStars[i].enabled = true;
			}
		}

		// オレモンの画像をリソースファイルから読み込む
		Sprite LoadMonsterSprite(long id)
		{
			// The d10 format pads the id to ten digits, e.g. 42 becomes 0000000042 in the path.
			return Resources.Load<Sprite>(string.Format("Images/ResourceDownload/{0:d10}/image_battle_dither", id));
		}

		Monster ChoiceMonsterId()
		{
			// The int overload of Random.Range excludes its upper bound, so the index runs from 0
			// to Count - 1.
			var index = UnityEngine.Random.Range(0, monsters.Count);
			return monsters[index];
		}

		void StartDownload(ResourceDownloadPlan plan)
		{
			// The voice plays only for plans with more than ten tasks. onSuccess stops audio once
			// the plan is recorded.
			if (plan.tasks.Count > 10) {
				var src = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadLineaVoice("003");
				AudioManager.PlayForVoice(src);
			}

			Action onSuccess = () => {
				MarkFinish(plan, () => {
					AudioManager.Stop();
					sleepController.Enable();
					CheckDateTransaction();
				});
			};
			// Called per task with the plan and task, so the slider and the label/counter stay in
			// step with each finished unit.
			Action<ResourceDownloadPlan, ResourceDownloadTask> onProgress = (p, t) => {
				slider.value = (float) p.completedWeight;
				DrawInstallInfomation(p, t);
			};
			// A signature failure leaves the stored plan in place and only returns to the title.
			Action onSignatureFailure = () => {
				var popup = GlobalMenuManager.Instance.OpenPopupWindow();
				popup.Initialize("通信エラー",
					TextManager.GetTextByRequestError(RequestError.Error),
					PopupWindowStyle.Alert);
				popup.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (PopupWindowView controller, GameObject contentChild) => {
					popup.Dismiss();
					GoTitle();
				}));
				popup.Show();
				return;
			};
			Action onDownloadFailure = () => {
				// A download failure deletes the stored plan before the popup, unlike
				// onSignatureFailure.
				resourceDownloadService.DeletePlan();
				var popup = GlobalMenuManager.Instance.OpenPopupWindow();
				popup.Initialize("通信エラー",
					TextManager.GetTextByRequestError(RequestError.Error),
					PopupWindowStyle.Alert);
				popup.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (PopupWindowView controller, GameObject contentChild) => {
					popup.Dismiss();
					GoTitle();
				}));
				popup.Show();
				return;
			};
			resourceDownloadService.ProcessDownload(onSuccess, onProgress, onSignatureFailure, onDownloadFailure, plan, this);
		}

		void CheckDateTransaction()
		{
			// The first callback handles a pending date result by going to DateTalk. The second
			// runs only when there is none, and moves on to the quest check.
			this.dateTransactionService.CheckUnplayedResult(
				(DateFinishResult result) => {
					// デートトランザクションがある場合は、デートの結果を表示する
					SceneManager.Instance.Load(SceneNames.DateTalk);
				},
				() => {
					CheckQuestTransaction();
				}
			);
		}

		void CheckQuestTransaction()
		{
			GlobalMenuManager.Instance.ShowLoadIndicator(); // ゲームスタート画面で使用しているアセットを破棄しているので、ローディングインジケータを出す
			// After the tutorial the player is asked whether to resume. During the tutorial the
			// quest resumes without asking.
			questTransactionService.CheckUncommitTransaction(
				transaction => {
					if (UserDataManager.Instance.CurrentUser.IsFinishTutorial()) {
						ConfirmQuestResume(transaction);
					}
					else {
						GoToQuest(transaction);
					}
				},
				() => {
					// クエストトランザクションがない場合は、通常通りスタートページに移動する
					SceneManager.Instance.Load(SceneNames.GameStart);
				}
			);
		}
		void CheckTutorialResourceDownloadVersions(Action doSuccess)
		{
			// Only a plan marked as before the tutorial waits for the manager's after-tutorial
			// version check. Any other plan continues at once.
			if (resourceDownloadService.IsBeforeTutorialPlan()) {
				// 開始：３ページチュートリアルの画像先読み処理
				SceneSelririxMonoBehaviour<ResourceDownloadManager>.Instance.CheckAfterTutorialResourceVersion(() => {
					doSuccess();
				});
			}
			else {
				doSuccess();
			}
		}
		void GoToQuest(QuestTransaction questTransaction)
		{
			// The transaction is saved under the QuestTransaction key only after the background
			// download check calls back. The Battle scene then loads.
			TutorialBackgroundResourceDownloadManager.Instance.CheckBackgroundDownload(() => {
				MemoryStorageManager.Instance.Save(
					MemoryStorageManager.StorageKey.QuestTransaction,
					questTransaction
				);
				SceneManager.Instance.LoadWithProgress(SceneNames.Battle);
			});
		}
		void ConfirmQuestResume(QuestTransaction questTransaction)
		{
			var popup = GlobalMenuManager.Instance.OpenPopupWindow();
			popup.Initialize("確認",
				"進行途中のクエストが存在します。\n復元しますか？",
				PopupWindowStyle.Normal);
			popup.AddAction(new PopupWindowAction(PopupWindowActionType.Yes, (PopupWindowView controller, GameObject contentChild) => {
				popup.Dismiss();
				GoToQuest(questTransaction);
			}));
			popup.AddAction(new PopupWindowAction(PopupWindowActionType.No, (PopupWindowView controller, GameObject contentChild) => {
				popup.Dismiss();
				// Declining abandons the quest, and GameStart loads only after Abandon calls back.
				questTransactionService.Abandon(questTransaction,
					() => {
						SceneManager.Instance.Load(SceneNames.GameStart);
					}
				);
			}));
			popup.Show();
		}

		// 指定プランの作業完了を記録する
		void MarkFinish(ResourceDownloadPlan plan, Action onSuccess)
		{
			// The order is: version check, record latestVersion, then reports, then the caller's
			// continuation. FirstDownloadFinish is sent only before the tutorial is finished.
			// AllFinish is sent when the plan is the after-tutorial one.
			CheckTutorialResourceDownloadVersions(() => {
				resourceDownloadService.MarkFinish(plan.latestVersion);
				// 完了レポート
				if (!UserDataManager.Instance.CurrentUser.IsFinishTutorial()) {
					if (this.tutorialReportStatusDao.MarkStatus(TutorialReportStatus.ReportStatus.FirstDownloadFinish)) {
						KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.FirstDownloadFinish.ToString());
					}
				}
				if (resourceDownloadService.IsAfterTutorialPlan()) {
					if (this.tutorialReportStatusDao.MarkStatus(TutorialReportStatus.ReportStatus.AllFinish)) {
						KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.AllFinish.ToString());
					}
				}
				onSuccess();
			});
		}
		void GoTitle()
		{
			sleepController.Enable();
			SceneManager.Instance.Load(SceneNames.Title);
		}
	}
}
