// Written from its callers (Battle scene root; BattleGameClearWipeEffect, BattleGameOverWipeEffect) and the parts it joins: runs a quest's waves, then finishes, continues or abandons the quest.
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Managers.Battle;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Battle;
using Selririx.Moefan.Views.UI.PopupWindow;
using UniLinq;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Battle
{
	/// <summary>
	/// Runs a whole battle scene. Start finds the quest transaction: the stored one, or for the
	/// tutorial one started over the API. Begin builds the services and the player team, then joins
	/// the scene controllers. StartWave sets up each wave's enemies and queues its opening effect.
	/// Update then drives effects and actions while the state is Playing. The battle ends in one of
	/// three ways: Finish after the last wave, ConfirmContinue and OnContinue after a defeat, or
	/// Abandon.
	/// </summary>
	public class BattleController : SelririxMonoBehaviour
	{
		/// <summary>
		/// The code never assigns these public fields, so all of them must already be set on the
		/// scene object before Start runs.
		/// </summary>
		public BattleSystemController battleSystemController;
		public PlayerTeamController playerTeamController;
		public EnemyTeamController enemyTeamController;
		public BattleWaveController battleWaveController;
		public MonsterActionManager monsterActionManager;
		public ChainSkillController chainSkillController;
		public FieldController fieldController;
		public BattleInformationController battleInformationController;
		public BattleGameClearWindowController battleGameClearWindowController;
		public BattleGameOverWindowController battleGameOverWindowController;
		public BattleGameResultWindowController battleGameResultWindowController;
		public GameObject continueConfirmPrefab;

		/// <summary>
		/// Ready lasts until the first wave starts, Playing lets Update run the loop, and Waiting
		/// holds the loop while the continue question is open. End stops it with no way back, since
		/// nothing sets Playing after End.
		/// </summary>
		enum State { Ready, Playing, Waiting, End }

		/// <summary>
		/// Starting at Ready keeps Update idle while the tutorial's start request is still in
		/// flight and Begin has not run.
		/// </summary>
		State state = State.Ready;
		/// <summary>
		/// OnContinue replaces this with the transaction returned by the continue call, so Finish
		/// and Abandon always send the latest one.
		/// </summary>
		QuestTransaction questTransaction;
		QuestTransactionService questTransactionService;
		BattleSessionService battleSessionService;
		BattleUserConfigService battleUserConfigService;
		/// <summary>
		/// The same lookup gives parameters to both player monsters in Begin and enemy monsters in
		/// StartWave.
		/// </summary>
		MonsterParameterDao monsterParameterDao = new MonsterParameterDao(new ConfigurationDao());
		PlayerMonsterTeam playerTeam;
		/// <summary>
		/// One container is shared by the system controller, the result window, every enemy's drop
		/// events and session playback, so all of them see the same counts.
		/// </summary>
		BattleTreasureContainer battleTreasureContainer = new BattleTreasureContainer();
		BattleEffectControllerContainer becc;
		/// <summary>
		/// Created in Begin from the team's maximum life, it gathers skill use, chain lengths and
		/// remaining life for the report Finish sends.
		/// </summary>
		DefaultBattleStateLogger logger;
		BattleMonsterActionExecutor executor = new BattleMonsterActionExecutor();
		/// <summary>
		/// Holds one entry per cleared wave: the team's life at the moment that wave fell. For
		/// example, three cleared waves give three entries in Finish.
		/// </summary>
		List<long> waveLifePoints = new List<long>();
		/// <summary>
		/// HashSet.Add returns false for a controller already present, so FindAll in StartWave
		/// yields only controllers that were never joined.
		/// </summary>
		HashSet<EnemyMonsterController> joinedEnemies = new HashSet<EnemyMonsterController>();
		/// <summary>
		/// It is raised before it is sent, so the first continue sends 1 and the second sends 2.
		/// </summary>
		int continueCount;
		GameSpeed speedBeforePause = GameSpeed.Normal;

		void Start()
		{
			var stored = MemoryStorageManager.Instance.Load<QuestTransaction>(MemoryStorageManager.StorageKey.QuestTransaction);
			// GameStart sends the tutorial's first battle here with no quest chosen: it is the tutorial area's first quest.
			if (!stored.IsDefined() && UserDataManager.Instance.CurrentUser.tutorialStatus == User.TutorialStatus.Battle1)
			{
				// Begin runs later, from the API callback, so Start must stop here and not fall
				// through to the stored transaction.
				StartTutorialQuest();
				return;
			}
			// Outside the tutorial, Begin runs at once with the transaction that an earlier scene
			// stored.
			Begin(stored.GetOrException());
		}

		void StartTutorialQuest()
		{
			// Picks the quest with the lowest priority value in the tutorial area.
			var quest = new QuestDao().FindByAreaId(GlobalSetting.TutorialAreaId).OrderBy(q => q.priority).First();
			// The team is picked as the tutorial's first quest picks it: the first two normal monsters.
			var team = new UserMonsterDao().Load().GetOrElse(new List<UserMonster>()).Filter(m => m.monster.GetCategory() == Monster.Category.Normal).Take(2).ToList().Map(m => m.id);
			var request = new QuestTransactionStartApiRequest(quest.id, quest.questPoint, UserDataManager.Instance.CurrentUser.wallet.GetTotal(), team, new None<long>(), new None<long>());
			// On success, the transaction is saved both to its DAO and to memory storage under the
			// key Start reads. The user data is renewed before Begin builds the battle from the
			// transaction.
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<QuestTransaction>>(r => {
				var transaction = r.GetApiResponse().Data.entry;
				new QuestTransactionDao().Save(transaction);
				MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.QuestTransaction, transaction);
				UserDataManager.Instance.Renew(transaction.user);
				Begin(transaction);
			}, _ => true);
			request.Send();
		}

		void Begin(QuestTransaction transaction)
		{
			// This field must be set first, since every line below reads from it.
			questTransaction = transaction;
			var userFoodDao = new UserFoodDao();
			var missionReadService = new MissionReadService(new UserMissionConfigService(new UserMissionConfigDao()), new MissionService(new MissionSetLoopDao()));
			var present = new PresentReceiveService(new UserPresentDao(), new UserMonsterDao(), new AlbumMonsterDao(), userFoodDao, new CurrencyItemService(new OwnedCurrencyItemDao(), new SellCurrencyItemIdDao()), missionReadService);
			questTransactionService = new QuestTransactionService(new QuestTransactionDao(), new QuestStartRequestDao(), new QuestDao(), new AreaDao(), new UserMonsterDao(), new UserAreaKeyDao(), new ConfigurationDao(), new AlbumMonsterDao(), present, new CastleQuestInfoDao(), userFoodDao, missionReadService);
			battleSessionService = new BattleSessionService(new BattleSessionDao());
			battleUserConfigService = new BattleUserConfigService(new BattleUserConfigDao(), new ClearedQuestDao());

			var foodAbilityService = new FoodAbilityService(new FoodAbilityDao(), new LotteryService());
			// Each user monster is wrapped with its parameters before it becomes a battle monster.
			var monsters = questTransaction.monsters.Map(m => new PlayerBattleMonster(new WrappedUserMonster(m, monsterParameterDao.FindBy(m).GetOrException(null))));
			// The food abilities of every party member are merged into one set for the whole team.
			playerTeam = new PlayerMonsterTeam(monsters, foodAbilityService.MergeUserMonsterFoodAbilities(questTransaction.monsters.Map(m => foodAbilityService.GetUserMonsterFoodAbilitiesByUserMonster(m))));
			logger = new DefaultBattleStateLogger(playerTeam.MaxLifePoint);

			// The order matters here. The action manager is initialized before the chain
			// controller receives it, and the player team exists before the logger and the team
			// controller use it.
			monsterActionManager.Initialize();
			fieldController.Initialize(questTransaction.area);
			battleWaveController.Intialize(new ConfigurationDao().LoadOrException(), questTransaction.quest.id, questTransaction.quest.waves.Count, questTransaction.area.GetCategory() == Area.Category.Special);
			playerTeamController.Initialize(playerTeam, enemyTeamController);
			chainSkillController.Initialize(monsterActionManager);
			battleSystemController.Initialize(battleWaveController, battleTreasureContainer);
			battleGameResultWindowController.Initialize(battleTreasureContainer);
			becc = new BattleEffectControllerContainer(playerTeamController, enemyTeamController, fieldController, battleInformationController);

			// Listeners are added once, after every controller is initialized, so no event can
			// reach a controller that is not ready.
			playerTeamController.playerAllSkillController.onUseSkill += OnUseSkill;
			battleSystemController.onAutoChangeListener += playerTeamController.OnChangeAutoMode;
			battleSystemController.onPauseListener += OnPause;
			battleSystemController.onResumeListener += OnResume;
			battleSystemController.onAbandonListener += OnAbandon;
			battleGameOverWindowController.onMouseDown += OnGameOverWindowTap;

			var area = questTransaction.area.id;
			// The saved speed and auto setting are applied only when the service allows them for
			// this area and quest. The team controller is told about auto mode directly as well.
			if (battleUserConfigService.CanUseBattleUserConfigArea(area, questTransaction.quest.id))
			{
				var config = battleUserConfigService.LoadBattleUserConfigArea(area);
				battleSystemController.ChangeSpeed((GameSpeed)config.gameSpeed);
				battleSystemController.SetGameAuto(config.isGameAuto);
				playerTeamController.OnChangeAutoMode(config.isGameAuto);
			}

			var session = new BattleSessionDao().Load();
			// A saved session is replayed only when it belongs to this transaction, so a session
			// left from another quest leaves the wave, treasure, log and chain state untouched.
			if (session.IsDefined() && session.Get().questTransactionId == questTransaction.id)
			{
				battleWaveController.ApplyBattleSession(session.Get());
				battleTreasureContainer.PlayBackByBattleSession(session.Get());
				logger.ApplyBattleSession(session.Get());
				chainSkillController.ApplyBattleSession(session.Get());
			}
			// The loaded session is passed on either way, and CanPlayBack in the session service
			// decides whether the first wave is replayed.
			StartWave(session);
		}

		void StartWave(Option<BattleSession> session)
		{
			// CurrentWave counts from 1, so wave 1 reads waves[0].
			var wave = questTransaction.quest.waves[battleWaveController.CurrentWave - 1];
			enemyTeamController.Initialize(wave.GetAppearMonsters().Map(q => new EnemyBattleMonster(q, monsterParameterDao.FindBy(q.monster).GetOrException(null))));
			// The layout reuses its enemy slots each wave, so each slot's drops and skill-target taps are joined once.
			enemyTeamController.GetEnemyMonsterControllers().FindAll(joinedEnemies.Add).ForEach(c => {
				c.AddOnDropTreasure(battleTreasureContainer.AddDrop);
				c.AddOnDropTreasureFood(battleTreasureContainer.AddDrop);
				c.onCommitSelectingSkillTarget += playerTeamController.playerAllSkillController.OnCommitSelectingSkillTarget;
			});
			// Only living player monsters get action turns. A monster that fell in an earlier wave
			// stays out.
			monsterActionManager.AddActionObjects(playerTeam.GetMonsters().Filter(m => m.IsAlive()));
			monsterActionManager.AddActionObjects(enemyTeamController.GetEnemyTeam().GetMonsters());
			// The session service is set up again each wave with the current objects. After the
			// first wave, OnWaveClear passes None, so only the opening wave can be replayed.
			battleSessionService.Intialize(monsterActionManager, questTransaction, battleWaveController, playerTeamController, enemyTeamController, chainSkillController, logger, battleTreasureContainer, session);
			if (battleSessionService.CanPlayBack())
			{
				playerTeamController.ApplyBattleSession(battleSessionService);
				// The service gets two callbacks: one restores an enemy controller from its saved
				// state, and the other sets that enemy's life to 0.
				battleSessionService.ApplyEnemyTeamBattleSession((c, s) => c.ApplyBattleSession(battleSessionService, s), c => c.GetMonster().SetLifePoint(0));
			}
			// Saving runs at the start of every wave, after any replay has been applied.
			battleSessionService.Save();
			// The last wave opens with the boss encounter effect. Every other wave starts its BGM
			// and opens with the wave start effect.
			if (battleWaveController.IsLastWave())
			{
				BattleEffectManager.Instance.AddEffect(new BossEncountEffect(battleWaveController, enemyTeamController, monsterActionManager, fieldController));
			}
			else
			{
				battleWaveController.PlayBattleBGM();
				BattleEffectManager.Instance.AddEffect(new WaveStartEffect(battleWaveController, playerTeam, enemyTeamController, monsterActionManager));
			}
			// Playing is set last. Update plays queued effects before it checks teams, so the
			// opening effect runs before any action.
			state = State.Playing;
		}

		void Update()
		{
			var effects = BattleEffectManager.Instance;
			// Nothing happens while the state is not Playing or while an effect is still running.
			if (state != State.Playing || effects.IsExecuting())
			{
				return;
			}
			// At most one Execute is started per frame. The battle moves on only once no effect is
			// left.
			if (effects.HasEffect())
			{
				effects.Execute();
				return;
			}
			// Defeat is checked before wave clear, so if both teams fall in the same exchange the
			// result is game over.
			if (!playerTeam.IsAlive())
			{
				OnGameOver();
				return;
			}
			if (!enemyTeamController.GetEnemyTeam().IsAlive())
			{
				OnWaveClear();
				return;
			}
			playerTeamController.Progress();
			// Each action returned by Progress runs at once, along with all of its follow-ups.
			monsterActionManager.Progress().ForEach(Run);
		}

		// Every action, follow-ups (poison, revive, counter) included, learns its two teams before it runs.
		void Run(BattleMonsterAction action)
		{
			// An empty action is still closed with an empty result, but nothing is executed or
			// shown for it.
			if (action.IsEmpty())
			{
				action.OnActionAfter(ActionResult.CreateEmpty(null, action));
				return;
			}
			var enemyTeam = enemyTeamController.GetEnemyTeam();
			// The teams depend on which side acts: a player action has the player team as its own
			// and the enemy team as the other, and an enemy action the reverse.
			action.SetSelfTeam(action.Client.IsPlayer() ? (BattleObject)playerTeam : enemyTeam);
			action.SetOtherTeam(action.Client.IsPlayer() ? (BattleObject)enemyTeam : playerTeam);
			var result = executor.Execute(action);
			// Only player skills that produced a result are logged: one use each, plus the chain
			// length at that moment.
			if (action.IsUseSkill() && action.Client.IsPlayer() && !result.IsEmpty())
			{
				logger.LogSkillUsed(1);
				logger.LogSkillChained(playerTeam.GetChainSkill().GetChain());
			}
			// Effects are only queued here. Update plays them before the next Progress.
			BattleEffectManager.Instance.CreateEffect(becc, result);
			// Follow-ups run depth first within the same frame, each of them through Run again.
			action.OnActionAfter(result).ForEach(Run);
		}

		void OnUseSkill(BattleSkill skill, PlayerBattleMonster monster, BattleMonster target)
		{
			// The chosen skill becomes an action object for the manager, and the using monster
			// gets the manager's SetPenalty.
			monsterActionManager.AddActionObject(skill);
			monsterActionManager.SetPenalty(monster);
		}

		void OnWaveClear()
		{
			// The life is recorded before NextWave, so every cleared wave, the last one too, adds
			// an entry.
			waveLifePoints.Add(playerTeam.LifePoint);
			playerTeamController.OnFinishWave();
			if (battleWaveController.NextWave())
			{
				monsterActionManager.ResetWave();
				playerTeamController.ResetWave();
				// None here keeps later waves from replaying the session loaded in Begin.
				StartWave(new None<BattleSession>());
				return;
			}
			// From here Update stays idle. That is why the clear sequence is started with Execute
			// directly below, not left to Update.
			state = State.End;
			logger.LogLifePointRemained(playerTeam.LifePoint);
			// The speed and auto setting are saved per area before ResetSpeed, so they are the
			// values used in this battle.
			battleUserConfigService.SaveBattleUserConfigArea(questTransaction.area.id, battleSystemController.GetSpeed(), battleSystemController.IsGameAuto());
			battleSystemController.ResetSpeed();
			// The steps run in order: wipe, clear window in, result window in, clear window out,
			// and Finish last.
			BattleEffectManager.Instance.AddEffect(EffectUtils.Seq(
				new BattleGameClearWipeEffect(this),
				new BattleGameClearWindowStartEffect(battleGameClearWindowController),
				new BattleGameResultWindowStartEffect(battleGameResultWindowController, playerTeam),
				new BattleGameClearWindowEndEffect(battleGameClearWindowController),
				EffectUtils.Exec(Finish())));
			BattleEffectManager.Instance.Execute();
		}

		IEnumerator Finish()
		{
			// The wave life list and the log's report go with the finish call. The callback then
			// stores the result, quest and area in memory storage for the result scene and loads
			// it.
			questTransactionService.Finish(questTransaction, waveLifePoints, logger.ToBattleStateReportOption().GetOrException(null), result => {
				MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.QuestFinishResult, result);
				MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.SelectedQuest, questTransaction.quest);
				MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.SelectedArea, questTransaction.area);
				SceneManager.Instance.Load(SceneNames.BattleResult);
			});
			// The coroutine ends at once. The scene change happens only in the callback.
			yield break;
		}

		void OnGameOver()
		{
			// Waiting stops Update's checks, so the defeat is not reported again while the
			// question is open.
			state = State.Waiting;
			playerTeamController.OnGameOver();
			playerTeamController.DisableSkillSelect();
			// The wipe plays first, then the continue question. Execute is called here because
			// Update is idle.
			BattleEffectManager.Instance.AddEffect(EffectUtils.Seq(new BattleGameOverWipeEffect(this), EffectUtils.Exec(ConfirmContinue())));
			BattleEffectManager.Instance.Execute();
		}

		IEnumerator ConfirmContinue()
		{
			// The back key stays blocked while the popup is open. Each button unblocks it before
			// dismissing, so it is freed on either answer.
			AndroidBackKeyManager.Instance.BlockBackKeyAction();
			var popup = GlobalMenuManager.Instance.OpenPopupWindow();
			popup.Initialize("コンティニュー", view => {
				var go = Instantiate(continueConfirmPrefab);
				var confirm = go.GetComponent<PopupWindowContinueConfirmView>();
				// The popup shows the reached wave against the maximum, with treasure and treasure
				// food counts by rarity, so the player sees what is at stake.
				confirm.SetMaxWaveText(battleWaveController.CurrentWave, battleWaveController.MaxWave);
				confirm.SetTreasures(battleTreasureContainer.GetNormalTreasureCount(), battleTreasureContainer.GetRareTreasureCount(), battleTreasureContainer.GetSuperRareTreasureCount());
				confirm.SetTreasureFoods(battleTreasureContainer.GetNormalTreasureFoodCount(), battleTreasureContainer.GetRareTreasureFoodCount(), battleTreasureContainer.GetSuperRareTreasureFoodCount());
				return go;
			});
			popup.AddAction(new PopupWindowAction(PopupWindowActionType.Yes, (view, content) => { AndroidBackKeyManager.Instance.UnblockBackKeyAction(); view.Dismiss(); OnContinue(); }));
			popup.AddAction(new PopupWindowAction(PopupWindowActionType.No, (view, content) => { AndroidBackKeyManager.Instance.UnblockBackKeyAction(); view.Dismiss(); ShowGameOver(); }));
			popup.Show();
			yield break;
		}

		void OnContinue()
		{
			// A shortfall of stones opens the payment window; once it closes the question is asked again.
			if (!questTransactionService.CanContinue())
			{
				GlobalMenuManager.Instance.OpenPaymentWindow(() => { }, () => { }, () => StartCoroutine(ConfirmContinue()));
				return;
			}
			// The callback runs only when the continue succeeds. Until then the state stays
			// Waiting.
			questTransactionService.Continue(questTransaction, battleWaveController.CurrentWave, ++continueCount, transaction => {
				questTransaction = transaction;
				playerTeamController.OnContinue();
				playerTeamController.EnableSkillSelect();
				StartCoroutine(Reappear());
			});
		}

		IEnumerator Reappear()
		{
			// The team reappears first, then the system UI. Only then does the state return to
			// Playing, so Update resumes after both finish.
			yield return playerTeamController.Appear();
			yield return battleSystemController.Appear();
			playerTeamController.OnContinueAfter();
			state = State.Playing;
		}

		void ShowGameOver()
		{
			// End is set before the game over window appears. A tap on that window then abandons
			// the quest.
			state = State.End;
			BattleEffectManager.Instance.AddEffect(new BattleGameOverWindowStartEffect(battleGameOverWindowController));
			BattleEffectManager.Instance.Execute();
		}

		void OnGameOverWindowTap()
		{
			questTransactionService.Abandon(questTransaction, () => SceneManager.Instance.Load(SceneNames.QuestTop));
		}

		void OnPause()
		{
			// The current speed is kept so OnResume can bring it back after the pause.
			speedBeforePause = battleSystemController.GetSpeed();
			battleSystemController.ChangeSpeed(GameSpeed.Pause);
		}

		void OnResume()
		{
			battleSystemController.ChangeSpeed(speedBeforePause);
		}

		void OnAbandon()
		{
			// End is set first so Update stops before the abandon call. The speed is set back to
			// normal before leaving.
			state = State.End;
			battleSystemController.ChangeSpeed(GameSpeed.Normal);
			playerTeam.OnAbandon();
			questTransactionService.Abandon(questTransaction, () => SceneManager.Instance.Load(SceneNames.QuestTop));
		}

		/// <summary>
		/// Public coroutine for the clear wipe. It shuts system settings and skill selection, hides
		/// the system UI and then the wave display, and marks the waves as ended.
		/// </summary>
		public IEnumerator DisappearPartsForGameClear()
		{
			battleSystemController.CanPressSystemSetting = false;
			playerTeamController.DisableSkillSelect();
			yield return battleSystemController.Disappear();
			yield return battleWaveController.Disappear();
			battleWaveController.MarkEnd();
		}

		/// <summary>
		/// Public coroutine for the game over wipe. It hides the player team first, then the system
		/// UI.
		/// </summary>
		public IEnumerator DisappearPartsForGameOver()
		{
			yield return playerTeamController.Disappear();
			yield return battleSystemController.Disappear();
		}
	}
}
