/*
 * Runs the quest preparation screen. Start reads the selected area, quest and optional castle from
 * MemoryStorageManager, wires the helper-select and confirm child controllers, and opens on the
 * helper step. OnShowHelperSelect and OnHelperSelected switch between the two steps, and
 * isHelperSelecting routes back-key returns to whichever step is showing. When the confirm step
 * calls OnBattleExec, the organized team is sent in a quest-transaction-start request. On success
 * the transaction, team order and played-quest record are stored, and GoToNextScene plays a voice,
 * waits, then loads either the quest's unread opening story or the battle scene.
 */
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Controllers.TeamOrganization;
using Selririx.Moefan.Controllers.Tutorial.TeamOrganization1;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using System;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan .Controllers.QuestPreparation
{	
	public class QuestPreparationController : SelririxMonoBehaviour
	{
		//======================================================================
		// Fields
		//======================================================================
		object lockObject = new object();

		/// <summary>
		/// Start attaches callbacks to both of these children, so the children report back through
		/// OnHelperSelected and OnBattleExec rather than changing scenes themselves.
		/// </summary>
		public QuestPreparationHelperSelectController questPreparationHelperSelectController;
		public QuestPreparationConfirmController questPreparationConfirmController;
		
		public Text headerTitleText;
		public Text headerDescriptionText;
		
		public Text levelText;
		public Slider expGauge;
		
		public Slider questPointGauge;
		public Text questPointText;
		public Text questPointRecoverTimeText;

		public DatePointHeartsController datePointHeartsController;
		public Text datePointRecoverTimeText;

        public TutorialTeamOrganizationController tutorialTeamOrganizationController;

		/// <summary>
		/// Set in Start by GetOrException, so OnBattleExec and GoToNextScene rely on a selected
		/// area and quest having been stored before this scene loads.
		/// </summary>
		Models.Entities.Quest quest;
		Models.Entities.Area area;
		
		/// <summary>
		/// True while the helper step is visible; ExecReturn reads it to pick which child handles a
		/// return.
		/// </summary>
		bool isHelperSelecting;

        StoryReadDao storyReadDao;
        PlayedQuestDao playedQuestDao;
        AreaDao areaDao;

        UserQuestHelperService userQuestHelperService;
        LotteryService lotteryService;

        /// <summary>
        /// Defined only when a castle quest was selected; it decides the castleId sent with the
        /// request, the voice in GoToNextScene and how a not-found error is handled.
        /// </summary>
        Option<Models.Entities.Castle> maybeCastle;

		//======================================================================
		// Unity's built-in events
		//======================================================================

		void Awake()
		{
            // Created in Awake so they exist before Start and before any API callback uses them.
            storyReadDao = new StoryReadDao();
            playedQuestDao = new PlayedQuestDao();
			areaDao = new AreaDao();

			userQuestHelperService = new UserQuestHelperService(new UserQuestHelperDao());
            lotteryService = new LotteryService();
		}
		
		void Start()
		{
			GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.Quest);
			area = MemoryStorageManager.Instance.Load<Models.Entities.Area>(MemoryStorageManager.StorageKey.SelectedArea).GetOrException();
			quest = MemoryStorageManager.Instance.Load<Models.Entities.Quest>(MemoryStorageManager.StorageKey.SelectedQuest).GetOrException();
            // Unlike area and quest, no castle is required, so this stays an Option.
            maybeCastle = MemoryStorageManager.Instance.Load<Models.Entities.Castle>(MemoryStorageManager.StorageKey.SelectedCastleQuest);
			
			StartCoroutine(UpdateHeaderUserDataDisplayCoroutine());
			
			// Each child gets the same area and quest before its callback is attached.
			questPreparationConfirmController.Initalize(area, quest);
			questPreparationConfirmController.onBattleExec = OnBattleExec;
			
			questPreparationHelperSelectController.Initalize(area, quest);
			questPreparationHelperSelectController.onHelperSelected = OnHelperSelected;
			
			// Entering the helper step here also pushes the first ExecReturn back-key action.
			OnShowHelperSelect();

            // The tutorial starts only after both steps are wired, and it receives this
            // controller.
            if (tutorialTeamOrganizationController.IsTutorial())
            {
                tutorialTeamOrganizationController.StartTutorial(this);
            }
		}

		//======================================================================
		// QuestPreparationController Events
		//======================================================================

		public void OnReturnExec() {
			// The on-screen return removes one registered back-key action and then routes the same
			// way the Android back key does, through ExecReturn.
			AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
			
			ExecReturn();
		}
		
		void ExecReturn() {
			if (isHelperSelecting) {
				questPreparationHelperSelectController.OnReturnExec();
			} else {
				questPreparationConfirmController.OnReturnExec();
			}
		}

		/// <summary>
		/// Every switch into a step pushes another ExecReturn onto AndroidBackKeyManager, so each
		/// step change adds one back-key action.
		/// </summary>
		public void OnShowHelperSelect() {
			questPreparationConfirmController.Hide();
			
			questPreparationHelperSelectController.Show(this);
			isHelperSelecting = true;
			
			AndroidBackKeyManager.Instance.PushBackKeyAction(ExecReturn);
		}
		
		/// <summary>
		/// Hands the chosen helper to the confirm step, which lays out the team and later calls
		/// OnBattleExec.
		/// </summary>
		public void OnHelperSelected(WrappedUserMonster helperUserMonster) {
			questPreparationHelperSelectController.Hide();
			
			questPreparationConfirmController.Show(this, helperUserMonster);
			isHelperSelecting = false;
			
			AndroidBackKeyManager.Instance.PushBackKeyAction(ExecReturn);
		}

		public void OnBattleExec(TeamOrganizationLayoutController teamOrganizationLayoutController) {
			Models.Entities.User myUser = UserDataManager.Instance.CurrentUser;

			// MonsterCell の状態から、UserMonster の情報を更新
			var organizedMonsterCells = teamOrganizationLayoutController.OrganizedMonsterCells
																		.Filter(t => t.IsSet());
			// Only cells that hold a monster are kept, so empty slots add no ids to the request.
			var userMonsters = organizedMonsterCells
				.Map(t => t.WrappedUserMonster.UserMonster);
			// Monsters owned by another user are left out of this list; the friend cell's monster
			// is sent separately as friendUserMonsterId.
			var myUserMonsterIdList = userMonsters
				.Filter(t => t.userId == myUser.id)
				.Map(t => StructUtil.Wrap(t.id));
			
			Option<long> friendUserMonsterId;
			// The friend id is Some only when the friend cell holds a monster.
			if (teamOrganizationLayoutController.FriendUserMonsterCell.IsSet()) {
				friendUserMonsterId = new Some<long>(teamOrganizationLayoutController.FriendUserMonsterCell.WrappedUserMonster.UserMonster.id);
			} else {
				friendUserMonsterId = new None<long>();
			}

			// Transaction 明示開始
			QuestStartRequestDao questStartRequestDao = new QuestStartRequestDao();
			QuestStartRequest questStartRequestData = new QuestStartRequest();
			questStartRequestData.questId = (quest.id);
			// A local record with the quest id is saved before the request is sent, so it exists
			// whether or not the call succeeds.
			questStartRequestDao.Save (questStartRequestData);
			Option<long> castleId = maybeCastle.Map(l => StructUtil.Wrap(l.id));
			// The stamina cost comes from the area, which may override the quest's base cost using
			// the user's level and a stored time; Get assumes that time was stored earlier.
			int questPoint = area.GetOverriddenQuestPoint(myUser.currentLevel.level, quest.questPoint, MemoryStorageManager.Instance.Load<DateTime>(MemoryStorageManager.StorageKey.NowForAreaQuestPointOverride ).Get() );
			var apiRequest = new QuestTransactionStartApiRequest(quest.id, questPoint, myUser.wallet.GetTotal(),
				myUserMonsterIdList, friendUserMonsterId, castleId);
			// On success the steps run in this order: record the quest as played, replace the
			// stored transaction, refresh the user, save the team, clear the helper, then change
			// scene.
			apiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<QuestTransaction>>((success) => {
				// クエストプレイ済みリストに登録
				playedQuestDao.Add(area.id, quest.id);
				
                QuestTransactionDao questTransactionDao = new QuestTransactionDao();
				// 取っておいた情報を削除
				questTransactionDao.Delete();
				
				// The new transaction is stored both in the DAO and in memory for the result
				// screen.
				QuestTransaction transaction = success.GetApiResponse().Data.entry;
				
				// QuestResult画面で使用する情報
				questTransactionDao.Save(transaction);
                MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.QuestTransaction, transaction);

                MemoryStorageManager.Instance.PopLoad<Models.Entities.Castle>(MemoryStorageManager.StorageKey.SelectedCastleQuest);

				Debug.Log ("!!!!Transaction Start!!!!::::: " + transaction.id);
				// Renewing the user from the transaction lets the next header tick show the spent
				// stamina.
				UserDataManager.Instance.Renew(transaction.user);

                // 編成情報保存
                TeamOrgnaizationDao teamOrgnaizationDao = new TeamOrgnaizationDao();
                List<TeamOrganizationDetail> teamOrganizationDetailList = new List<TeamOrganizationDetail>();
                // Cells are walked by index and each set cell keeps its slot index as priority, so
                // gaps stay in place: cells set in slots 0 and 2 save priorities 0 and 2.
                for(int i = 0; i < teamOrganizationLayoutController.OrganizedMonsterCells.Count; i ++)
                {
                    var userMonsterCellController = teamOrganizationLayoutController.OrganizedMonsterCells[i];
                    if (userMonsterCellController.IsSet())
                    {
                        TeamOrganizationDetail detail = new TeamOrganizationDetail();
                        detail.userMonsterId = userMonsterCellController.WrappedUserMonster.UserMonster.id;
                        detail.priority = i;
                        teamOrganizationDetailList.Add(detail);
                    }
                }
                // The team order is keyed by the quest's area id and level.
                teamOrgnaizationDao.Save(quest.areaId, quest.level, teamOrganizationDetailList);
				
                // 応戦キャラクターをクリアしておく
                userQuestHelperService.DeleteData();

			    KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.QuestStart, quest.id);

				// The indicator shown here is hidden in GoToNextScene after its four-second wait.
				GlobalMenuManager.Instance.ShowLoadIndicator();
				StartCoroutine(GoToNextScene());
			}, (fail) => {
				// The two known codes get their own dialog and return false; any other error
				// returns true.
				string errorCode = fail.GetApiResponse().Error;
				if (errorCode == QuestTransactionStartApiRequest.ErrorCodeBadQuestInrushCondition) {
					// Server-supplied title and description are used when present, otherwise fixed
					// fallback text.
					GlobalMenuManager.Instance.OpenDialogPopupWindow( fail.GetApiResponse().ErrorTitle.GetOrElse("クエスト突入条件エラー"), fail.GetApiResponse().ErrorDescription.GetOrElse("クエスト突入条件エラーです。")	,null );
					return false;
				}
				else if( errorCode == QuestTransactionStartApiRequest.ErrorCodeNotFound && castleId.IsDefined() ){
					GlobalMenuManager.Instance.OpenDialogPopupWindow( "確認", "クエストが存在しないか、終了しています。", ()=>{
						CastleQuestService.ReserveUpdate();
						SceneManager.Instance.Load(SceneNames.Home);
					} );
					return false;
				}
				return true;
			});
			apiRequest.Send();
		}

		/// <summary>
		/// Chooses a departure voice, waits four seconds for it, then picks the next scene.
		/// </summary>
		IEnumerator GoToNextScene()
		{
            // ボイス再生
            if (maybeCastle.IsDefined())
            {
                AudioManager.PlayForVoice(MonsterResourceManager.Instance.ReadVoice(3L, "059"));
            }
            else
            {
                bool shuenCleared = ( areaDao.FindById(10L).IsDefined() );  // シュエンクリア？
                bool existsShuenVoice = MonsterResourceManager.Instance.ExistsSound(3L, "058", false);  // シュエンボイスあり？

				// The first voice needs all three checks to pass: the voice exists, the area
				// record is found, and the lottery draw wins; if any fails, the fallback voice
				// plays.
				if(existsShuenVoice && shuenCleared && lotteryService.IsWin(5000)){	// 50%
					AudioManager.PlayForVoice(MonsterResourceManager.Instance.ReadVoice(3L, "058"));
				}else{
					AudioManager.PlayForVoice(MonsterResourceManager.Instance.ReadLineaVoice("014"));
				}
            }

            yield return new WaitForSeconds(4.0f);
			GlobalMenuManager.Instance.HideLoadIndicator();
			
			// Battle is the destination either directly or, when a story plays first, as the scene
			// stored under StoryPlanNextScene.
			SceneNames nextScene = SceneNames.Battle;

			var storyPlan = new QuestResourceManager.StoryPlan(quest.id, QuestResourceManager.StoryPlan.Type.QuestBegin);
			// The opening story plays only when a scenario exists for this quest and its
			// begin-story type has not been marked read.
			if (QuestResourceManager.Instance.IsScenarioExist(storyPlan) && !storyReadDao.IsReadByIdAndType(storyPlan.questId, storyPlan.type.ToString()))
			{
				// 戻り先のセーブ
				MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.StoryPlan, storyPlan);
				// The area's background id is saved with the plan for the story scene.
				MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.StoryPlanBackgroundId, area.backgroundImageId);
				MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.StoryPlanNextScene, nextScene);
				
				// 遷移前に既読にしておかないと再度表示されてしまうので、ここで予約する
				storyReadDao.Save(storyPlan.questId, storyPlan.type.ToString());
				
				SceneManager.Instance.LoadWithProgress(SceneNames.BattleStory);
			}
			else
			{
				SceneManager.Instance.LoadWithProgress(nextScene);
			}
		}

		/// <summary>
		/// Refreshes the header once per second, with no exit condition, until the coroutine is
		/// stopped; each refresh runs inside the lock.
		/// </summary>
		IEnumerator UpdateHeaderUserDataDisplayCoroutine () {
			while (true) {
				lock (lockObject) {
					UpdateHeaderUserData ();
				}
				
				yield return new WaitForSeconds (1.0f);
			}
		}

		void UpdateHeaderUserData () {
			var user = UserDataManager.Instance.CurrentUser;
			
			// Pads the level to width 3, so level 7 shows as "  7".
			levelText.text = string.Format("{0,3}", user.currentLevel.level);
			
			expGauge.maxValue = 1.0f;
			expGauge.minValue = 0.0f;
			// NextLevel is empty at the maximum level, so the gauge is first set to full and
			// overwritten only when a next level exists.
			expGauge.value = 1.0f;	// 最大レベルの場合
			user.NextLevel.Each (l => {
				// The gauge shows progress within the current level: with a current-level exp of
				// 100, a next-level exp of 300 and a user exp of 150, it becomes 50/200 = 0.25.
				expGauge.value = (float)(((double)(user.exp - user.currentLevel.exp)) / ((double)(l.exp - user.currentLevel.exp)));
			});

			questPointGauge.maxValue = user.currentLevel.maxQuestPoint;
			questPointGauge.minValue = 0.0f;
			questPointGauge.value = (float)user.questPoint;
			// The text shows DisplayableStaminaMax over the level's maximum, while the gauge uses
			// questPoint.
			questPointText.text = string.Format("{0,3}/{1,3}", user.DisplayableStaminaMax, user.currentLevel.maxQuestPoint);
			
			var nextQuestPointRecoverySeconds = UserDataManager.Instance.NextQuestPointRecoverySeconds;
			if (nextQuestPointRecoverySeconds.IsDefined()) {
				questPointRecoverTimeText.enabled = true;
				var t = TimeSpan.FromSeconds(nextQuestPointRecoverySeconds.Get());
				// Only minutes and seconds are shown, so 3725 seconds appears as "02:05".
				questPointRecoverTimeText.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
			} else {
				// The timer text is hidden when no recovery time is defined.
				questPointRecoverTimeText.enabled = false;
			}

			datePointHeartsController.SetDatePoints(user.datePoint);

			var nextDatePointRecoverySeconds = UserDataManager.Instance.NextDatePointRecoverySeconds;
			if (nextDatePointRecoverySeconds.IsDefined()) {
				datePointRecoverTimeText.enabled = true;
				var t = TimeSpan.FromSeconds(nextDatePointRecoverySeconds.Get());
				// Hours are included here, so 3725 seconds shows as "01:02:05".
				datePointRecoverTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
			} else {
				datePointRecoverTimeText.enabled = false;
			}
		}

		/// <summary>
		/// Overwrites both header texts; nothing in this controller sets them back.
		/// </summary>
		public void SetHeaderText (string title, string message) {
			headerTitleText.text = title;
			headerDescriptionText.text = message;
		}
	}
}
