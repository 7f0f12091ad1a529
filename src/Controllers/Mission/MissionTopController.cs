/*
 * Runs the mission top screen. Awake builds the mission service before Start uses it. Start sets
 * the global menu layout, registers the back-key action, starts the header display and wires the
 * return button. It also binds the description text to the list area's current tab description,
 * hooks reward claiming and loads the list. It then either runs the mission sub-tutorial first,
 * keeping the description window hidden until it finishes, or shows the navigator and window at
 * once. A claim goes through the service and opens an overlay of grouped rewards; closing that
 * overlay reloads the list and asks the global menu to update presents.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Tutorial;
using Selririx.Moefan.Controllers.Tutorial.SubTutorial.Mission;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Mission
{
	/// <summary>
	/// ミッショントップコントローラ
	/// </summary>
	public class MissionTopController : SelririxMonoBehaviour
	{
		/// <summary>
		/// 戻るボタン
		/// </summary>
		[SerializeField]
		private Button returnButton;

		/// <summary>
		/// Emote player for the navigator character; ShowNavikoAsync loads data into it only after
		/// the resource bytes arrive.
		/// </summary>
		[SerializeField]
		private EmotePlayer player;

		/// <summary>
		/// ミッションセット説明窓
		/// </summary>
		[SerializeField]
		private GameObject missionSetLoopKindDescriptionWindow;

		/// <summary>
		/// ミッションセット説明テキスト
		/// </summary>
		[SerializeField]
		private Text missionSetLoopKindDescriptionText;

		/// <summary>
		/// ミッション一覧エリアコントローラ
		/// </summary>
		[SerializeField]
		private MissionListAreaController missionListAreaController;

		/// <summary>
		/// ヘッダーユーザーデータ表示コントローラ
		/// </summary>
		[SerializeField]
		private HeaderUserDataDisplayController headerUserDataDisplayController;

		/// <summary>
		/// オーバーレイミッション報酬取得ウィンドウPrefab
		/// </summary>
		[SerializeField]
		private GameObject overlayMissionRewardReceivedWindowPrefab;

		/// <summary>
		/// サブチュートリアルミッションコントローラ
		/// </summary>
		[SerializeField]
		private SubTutorialMissionController subTutorialMissionController;

		/// <summary>
		/// ミッションサービス
		/// </summary>
		private Services.MissionService missionService;

		/// <summary>
		/// 初期化
		/// </summary>
		private void Awake() {
			// サービス作成
			this.missionService = new Services.MissionService(new Data.Dao.MissionSetLoopDao());
		}
				
		/// <summary>
		/// Use this for initialization
		/// </summary>
		private void Start()
		{
			// メニュー情報更新
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.Mission);

			// Android「BackKey」ボタンのアクションを設定する
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(ExecReturn);

			// ヘッダー情報の表示を開始する
			this.headerUserDataDisplayController.StartDisplay();

			// 戻るボタン
			this.returnButton.OnClickAsObservable().Subscribe(_ => OnExecReturn());

			// ミッション説明テキスト購読を開始
			this.missionListAreaController.CurrentTabLoopKindDescription
				.DistinctUntilChanged()
			    .SubscribeToText(this.missionSetLoopKindDescriptionText);

			// The list area reports the user mission result ids to claim through this event, and
			// ReceiveRewards handles them.
			this.missionListAreaController.OnReceiveRewards += ReceiveRewards;

			// ミッションリスト初期化
			this.InitializeMissionList();

			// チュートリアルステータス取得
			SubTutorialStatusDao subTutorialDao = new SubTutorialStatusDao();
			// The stored sub-tutorial status decides below whether this visit runs the mission
			// sub-tutorial before showing the navigator.
			SubTutorialStatus subTutorialStatus = subTutorialDao.LoadOrNew();

			// ミッショントップ未経験の場合はサブチュートリアルを行う
			if (!subTutorialStatus.finishedMission) {

				// ナビ子と説明ウィンドウを隠しておく
				this.HideNavikoAndDescriptionWindow();

				// サブチュートリアル開始
				this.subTutorialMissionController.StartSubTutorial(this.StartShowNavikoAndDescriptionWindow);
			} else {

				// ナビ子と説明ウィンドウを表示
				this.ShowNavikoAndDescriptionWindow();
			}

		}

		/// <summary>
		/// ナビ子と説明ウィンドウを表示を開始します。
		/// </summary>
		private IEnumerator StartShowNavikoAndDescriptionWindow() {

			// ナビ子と説明ウィンドウを表示
			this.ShowNavikoAndDescriptionWindow();
			// The coroutine form lets StartSubTutorial take this as its finish callback. The
			// window is shown before the first yield, so it appears as soon as the coroutine
			// starts.
			yield return null;
		}
		
		/// <summary>
		/// ナビ子と説明ウィンドウを隠します。
		/// </summary>
		/// <remarks>
		/// チュートリアル用です。
		/// 具体的なオブジェクトを参照するより、この関数にまとめておくほうが分かりやすいかもと思ったので
		/// </remarks>
		private void HideNavikoAndDescriptionWindow() {

			// ミッション一覧に説明文ウィンドウを隠しておく
			this.missionSetLoopKindDescriptionWindow.SetActive(false);
		}
		
		/// <summary>
		/// ナビ子と説明ウィンドウを表示します。
		/// </summary>
		private void ShowNavikoAndDescriptionWindow() {

			// ナビ子を再生する
			this.ShowNavikoAsync();

			// ミッション一覧に説明文ウィンドウを表示
			this.missionSetLoopKindDescriptionWindow.SetActive(true);
		}

		/// <summary>
		/// ミッションリストを初期化
		/// </summary>
		private void InitializeMissionList()
		{
			// Also called after the reward overlay closes, so the list is rebuilt once rewards
			// have been claimed.
			this.missionListAreaController.Initialize();
		}

		/// <summary>
		/// Handles the list area's claim event. An empty id list ends in an alert and a return to
		/// the title scene; otherwise the service claims the rewards and its callback opens the
		/// overlay.
		/// </summary>
		private void ReceiveRewards(List<long> userMissionResultIds)
		{

			// 取得できる報酬が存在しない場合、タイトルに戻る
			if (userMissionResultIds.IsEmpty()) {
				// The title scene loads only from the alert's callback, not right away.
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow(
					"ミッション報酬受け取りエラー", 
					"受け取れるミッション報酬がありません。\n最新データ取得のためタイトルに戻ります。", 
					() => ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title));
				// Returning here keeps the service from being called with no ids.
				return;
			}
				
			// The overlay is opened only inside this callback, so it shows the rewards the service
			// passes back.
			this.missionService.ReceiveRewards(
				userMissionResultIds,
				(rewards) => {

					var controller = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.
						OpenOverlay<OverlayMissionRewardReceivedWindowController>(this.overlayMissionRewardReceivedWindowPrefab);
					// Rewards sharing item kind and id are merged into one row before any cells
					// are built.
					controller.InitializeWithGroupingBy(rewards);
					// Closing the overlay triggers the handler below, which reloads the list and
					// refreshes presents.
					controller.onCloseListener += this.OnCloseOverlayMissionRewardReceivedWindow;
				});

		}

		/// <summary>
		/// 報酬受け取りウィンドウを閉じるイベントハンドラ
		/// </summary>
		private void OnCloseOverlayMissionRewardReceivedWindow()
		{

			// ミッションリスト初期化
			this.InitializeMissionList();

			// 親メニュー更新
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.AnsyncForceUpdatePresent();
		}

		/// <summary>
		/// ナビ子のエモートを再生する
		/// </summary>
		private void ShowNavikoAsync()
		{
			// キャラクターリソース読込
			ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.AnSyncReadEmote (1L, true, 
				(bytes) => {

					// コンフィグ取得
					var configurationDao = new ConfigurationDao();
					// The configuration is read inside the callback, after the emote bytes have
					// arrived, and supplies the bust scale applied below.
					var configuration = configurationDao.LoadOrException ();

					// エモート読込
					this.player.LoadData(bytes);

					// キャラクターのスケール適用
					this.player.bustScale = configuration.EmoteBustActionScale;

					// とりあえずデフォルトのTimeLabelを指定（ニュートラル）
					player.mainTimelineLabel = "ニュートラル";
				});
		}

		/// <summary>
		/// 戻るボタン押下処理
		/// </summary>
		public void OnExecReturn()
		{
			// The on-screen button removes the first back-key action before leaving. The back key
			// itself runs ExecReturn directly.
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
			this.ExecReturn();
		}

		/// <summary>
		/// 戻るボタン押下処理
		/// </summary>
		private void ExecReturn()
		{
			// 前のシーンへ
			ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Home);
		}

	}
}
