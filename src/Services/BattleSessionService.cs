/*
 * Captures the state of a running quest battle into a BattleSession and later writes it back, so
 * that an interrupted battle can resume where it stopped. Intialize stores the battle's
 * controllers and managers, then either adopts a stored session for the same quest transaction or
 * starts a fresh one and snapshots it at once. UpdateBattleSession copies the wave, treasure
 * counts, logged stats, team, player monsters and enemies into the in-memory session, and Save
 * passes it to the DAO. The Apply methods go the other way, restoring the team, each player
 * monster, and enemies matched by priority, and they rebuild saved extra statuses into executed
 * commands. Every method except the constructor reads fields set in Intialize, so Intialize must
 * run first.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers.Battle;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using UniRx;

namespace Selririx.Moefan.Services
{
    /// <summary>
    /// バトルのセッションに関わるアプリケーション
    /// </summary>   
    public class BattleSessionService
    {
        /// <summary>
        /// アクションを管理するマネージャー
        /// </summary>
        private MonsterActionManager monsterActionManager;
        /// <summary>
        /// 現在実行中の戦闘のセッション
        /// </summary>
        private BattleSession battleSession;
        /// <summary>
        /// セッションを保存したり、読み込んだりするDAO
        /// </summary>
        private BattleSessionDao battleSessionDao;
        /// <summary>
        /// HPなどのステータスを記録するクラス
        /// </summary>
        private DefaultBattleStateLogger defaultBattleStateLogger;
        /// <summary>
        /// クエストでスタミナを消費して、クエストを開始した際のトランザクション
        /// </summary>
        private QuestTransaction questTransaction;
        /// <summary>
        /// ウェーブを管理するコントローラー
        /// </summary>
        private BattleWaveController battleWaveController;
        /// <summary>
        /// プレイヤーのチームを管理するコントローラー
        /// </summary>
        private PlayerTeamController playerTeamController;
        /// <summary>
        /// 敵のチームを管理するコントローラー
        /// </summary>
        private EnemyTeamController enemyTeamController;
        /// <summary>
        /// チェインスキルを管理するコントローラー
        /// </summary>
        private ChainSkillController chainSkillController;
        /// <summary>
        /// モンスターを倒した時に出る宝箱を管理するクラス
        /// </summary>
        private BattleTreasureContainer battleTreasureContainer;
        /// <summary>
        /// バトルが中断したところからやり直せるかどうか。
        /// </summary>
        private bool canPlayBack;

        /// <summary>
        /// IoCで依存解決する
        /// </summary>
        /// <param name="battleSessionDao">戦闘のセッションのDao</param>
        public BattleSessionService(BattleSessionDao battleSessionDao)
        {
            // Only the DAO is set here; every other field stays null until Intialize runs, so
            // calling UpdateBattleSession or any Apply method first would dereference null fields.
            this.battleSessionDao = battleSessionDao;
        }
        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="monsterActionManager">MonsterActionマネージャー</param>
        /// <param name="questTransaction">クエストトランザクション</param>
        /// <param name="battleWaveController">バトルウェーブコントローラー</param>
        /// <param name="playerTeamController">プレイヤーのパーティコントローラー</param>
        /// <param name="enemyTeamController">敵のパーティコントローラー</param>
        /// <param name="chainSkillController">チェインスキルのコントローラー</param>
        /// <param name="defaultBattleStateLogger">バトルのステータスのロガー</param>
        /// <param name="battleTreasureContainer">戦闘中で出現する宝箱を管理するクラス</param>
        /// <param name="battleSession">バトルセッション</param>
        public void Intialize(MonsterActionManager monsterActionManager,
                              QuestTransaction questTransaction,
                              BattleWaveController battleWaveController,
                              PlayerTeamController playerTeamController,
                              EnemyTeamController enemyTeamController,
                              ChainSkillController chainSkillController,
                              DefaultBattleStateLogger defaultBattleStateLogger,
                              BattleTreasureContainer battleTreasureContainer,
                              Option<BattleSession> battleSession)
        {
            // All collaborators are assigned before the branch below, because the fresh-session
            // path calls UpdateBattleSession, which reads every one of these fields.
            this.monsterActionManager = monsterActionManager;
            this.questTransaction = questTransaction;
            this.battleWaveController = battleWaveController;
            this.playerTeamController = playerTeamController;
            this.enemyTeamController = enemyTeamController;
            this.chainSkillController = chainSkillController;
            this.defaultBattleStateLogger = defaultBattleStateLogger;
            this.battleTreasureContainer = battleTreasureContainer;
            // A stored session is resumed only when it exists and was written for this same quest
            // transaction id; a session left from another quest is ignored and replaced.
            if (battleSession.IsDefined() && battleSession.Get().questTransactionId == questTransaction.id)
            {
                // canPlayBack records which branch was taken, so callers can decide between
                // restoring through the Apply methods and starting from the beginning.
                this.canPlayBack = true;
                this.battleSession = battleSession.Get();
            }
            else
            {
                this.canPlayBack = false;
                // The new session is filled immediately, so it holds a complete snapshot even
                // before the first explicit update.
                this.battleSession = new BattleSession();
                this.UpdateBattleSession();
            }
        }
        /// <summary>
        /// バトルを最初からではなく、途中から始めることが可能かどうか。
        /// </summary>
        /// <returns>バトルを最初からではなく、途中から始めることが可能かどうか。</returns>
        public bool CanPlayBack()
        {
            // Fixed by Intialize; nothing else in this class changes it.
            return this.canPlayBack;
        }
        /// <summary>
        /// 現在のバトルのセッションを取得する
        /// </summary>
        /// <returns>現在のバトルのセッション</returns>
        public BattleSession GetCurrentSession()
        {
            // Returns the session held in the field, which UpdateBattleSession rewrites in place
            // on each call.
            return this.battleSession;
        }
        /// <summary>
        /// バトルのセッションを保存する
        /// </summary>
        public void Save()
        {
            // UpdateBattleSession only changes the in-memory session, so a state is persisted only
            // when Save is called after it.
            this.battleSessionDao.Save(this.battleSession);
        }
        /// <summary>
        /// 現在実行中のバトルのセッションを更新する。セッションを途中で保存できるように、
        /// バトルの状態も同時に更新しておく。
        /// </summary>
        public void UpdateBattleSession()
        {
            // sameWave is computed before the wave is overwritten on the next lines, because it
            // compares the previously saved wave with the current one.
            bool sameWave = this.battleSession.wave == battleWaveController.CurrentWave;
            this.battleSession.questTransactionId = this.questTransaction.id;
            this.battleSession.wave = battleWaveController.CurrentWave;
            // Counts snapshots within one wave: saved wave 2 with current wave 2 and count 3 gives
            // 4, while current wave 3 resets it to 1.
            this.battleSession.updateCount = sameWave ? this.battleSession.updateCount + 1 : 1;
            // The six treasure counters are copied as plain numbers from the container at the
            // moment of the snapshot.
            this.battleSession.normalTreasureCount = this.battleTreasureContainer.GetNormalTreasureCount();
            this.battleSession.rareTreasureCount = this.battleTreasureContainer.GetRareTreasureCount();
            this.battleSession.superRareTreasureCount = this.battleTreasureContainer.GetSuperRareTreasureCount();
            this.battleSession.normalTreasureFoodCount = this.battleTreasureContainer.GetNormalTreasureFoodCount();
            this.battleSession.rareTreasureFoodCount = this.battleTreasureContainer.GetRareTreasureFoodCount();
            this.battleSession.superRareTreasureFoodCount = this.battleTreasureContainer.GetSuperRareTreasureFoodCount();
            // A new log object replaces the previous one on each update, so only the latest logger
            // values are kept.
            this.battleSession.battleStateLog = new BattleStateLog();
            this.battleSession.battleStateLog.maxLifePoint = defaultBattleStateLogger.MaxLifePoint;
            this.battleSession.battleStateLog.lifePointRemained = defaultBattleStateLogger.LifePointRemained;
            this.battleSession.battleStateLog.lifePointRecovered = defaultBattleStateLogger.LifePointRecovered;
            this.battleSession.battleStateLog.skillUsed = defaultBattleStateLogger.SkillUsed;
            this.battleSession.battleStateLog.maxSkillChained = defaultBattleStateLogger.MaxSkillChained;
            PlayerMonsterTeam playerMonsterTeam = playerTeamController.GetPlayerTeam();
            this.battleSession.battlePlayerTeamSession = new BattlePlayerTeamSession();
            // Team life point, chain count and remaining chain time are stored once for the whole
            // team, apart from the per-monster entries.
            this.battleSession.battlePlayerTeamSession.lifePoint = playerMonsterTeam.LifePoint;
            this.battleSession.battlePlayerTeamSession.currentChain = this.chainSkillController.GetCurrentChain();
            // Takes the current gauge speed of the first progress of the chain time-limit type;
            // when no such progress exists, the saved chain time is 0.
            this.battleSession.battlePlayerTeamSession.restChainTime = this.monsterActionManager
                .FindProgressByActionObjectType(ActionObjectType.ChargeSkillTimeLimit)
                .Map(l => l.GetCurrentGaugeSpeed().Wrap())
                .FirstOption()
                .GetOrElse(0f);
            // Team-wide extra statuses with the Bind ability are left out here; the same filtered
            // list is later used as the ignore list for each monster.
            var enableExtraStatus = playerMonsterTeam.GetEnableExtraStatus().Filter(l => l.AbilityParameter.Ability != SkillParameter.Ability.Bind);
            this.battleSession.battlePlayerTeamSession.extraStatus = this.SetBattleExtraStatusSession(
                enableExtraStatus, new List<ExistentExtraStatus>());
            // The index picks one of five fixed slots: 0 goes to slot 1, up to 4 going to slot 5.
            // A monster at index 5 or beyond still gets a session object, but it is assigned to no
            // slot.
            foreach (var i in this.playerTeamController.GetPlayerMonsterControllers().ZipWithIndex())
            {
                var playerMonsterController = i.Item1;
                var index = i.Item2;
                var monster = i.Item1.GetMonster();
                var playerBattleMonsterSession = new BattlePlayerMonsterSession();
                if (index == 0)
                {
                    this.battleSession.battlePlayerMonsterSession1 = playerBattleMonsterSession;
                }
                else if (index == 1)
                {
                    this.battleSession.battlePlayerMonsterSession2 = playerBattleMonsterSession;
                }
                else if (index == 2)
                {
                    this.battleSession.battlePlayerMonsterSession3 = playerBattleMonsterSession;
                }
                else if (index == 3)
                {
                    this.battleSession.battlePlayerMonsterSession4 = playerBattleMonsterSession;
                }
                else if (index == 4)
                {
                    this.battleSession.battlePlayerMonsterSession5 = playerBattleMonsterSession;
                }
                // The slot is assigned before it is filled; the fill writes into that same object,
                // so the slot receives the values.
                SetBattlePlayerMonsterSession(playerBattleMonsterSession, monster);
            }
            // The enemy list is rebuilt from scratch on each update, so enemies defeated since the
            // last snapshot drop out.
            this.battleSession.battleEnemyMonsterSessions = new List<BattleEnemyMonsterSession>();
            var enemyMonsterControllers = this.enemyTeamController.GetEnemyMonsterControllers();
            // A null or empty controller list leaves the session with an empty enemy list instead
            // of throwing.
            if (enemyMonsterControllers != null && enemyMonsterControllers.NonEmpty())
            {
                enemyMonsterControllers.ForEach(l =>
                {
                    var enemyBattleMonsterSession = new BattleEnemyMonsterSession();
                    // Each enemy entry is added even if the fill below finds no action progress
                    // for that enemy, in which case the entry keeps none of the enemy's values.
                    SetBattleEnemyMonsterSession(enemyBattleMonsterSession, l.GetMonster());
                    this.battleSession.battleEnemyMonsterSessions.Add(enemyBattleMonsterSession);
                });
            }
        }
        /// <summary>
        /// 戦闘中のプレイヤーのモンスターのセッションを更新する
        /// </summary>
        /// <param name="battlePlayerMonsterSession">戦闘中のプレイヤーのモンスターのセッション</param>
        /// <param name="monster">更新するプレイヤーのモンスター</param>
        private void SetBattlePlayerMonsterSession(BattlePlayerMonsterSession battlePlayerMonsterSession, PlayerBattleMonster monster)
        {
            // Progresses are looked up by the monster's action object type and matched by Id;
            // without a matching progress, the whole session stays unfilled, including skills and
            // statuses.
            var actionProgresses = monsterActionManager.FindProgressByActionObjectType(monster.GetActionObjectType());
            actionProgresses.FindOption(l => l.actionObject.Id() == monster.Id()).Each(l =>
            {
                battlePlayerMonsterSession.currentSpeed = l.GetCurrentGaugeSpeed();
                battlePlayerMonsterSession.restPenartyTime = l.GetPenartyTime();
                // Only the first three skills are stored in the fixed skill slots; any further
                // skills are not saved.
                for (var i = 0; i < monster.Skills.Count; i++)
                {
                    var skill = monster.Skills[i];
                    if (i == 0)
                    {
                        battlePlayerMonsterSession.currentSkill1Id = skill.Id();
                        battlePlayerMonsterSession.skill1Recast = skill.Recast;
                        battlePlayerMonsterSession.skill1ExecutedCount = skill.ExecutedCount;
                    }
                    else if (i == 1)
                    {
                        battlePlayerMonsterSession.currentSkill2Id = skill.Id();
                        battlePlayerMonsterSession.skill2Recast = skill.Recast;
                        battlePlayerMonsterSession.skill2ExecutedCount = skill.ExecutedCount;
                    }
                    else if (i == 2)
                    {
                        battlePlayerMonsterSession.currentSkill3Id = skill.Id();
                        battlePlayerMonsterSession.skill3Recast = skill.Recast;
                        battlePlayerMonsterSession.skill3ExecutedCount = skill.ExecutedCount;
                    }
                }
                // The team-level statuses already saved in the team session are passed as the
                // ignore list, so each status is saved once; Bind statuses are not in that list,
                // so a monster keeps its own Bind entries.
                var enableExtraStatus = playerTeamController.GetPlayerTeam().GetEnableExtraStatus();
                enableExtraStatus = enableExtraStatus.Filter(ll => ll.AbilityParameter.Ability != SkillParameter.Ability.Bind);
                battlePlayerMonsterSession.extraStatus = SetBattleExtraStatusSession(monster.GetEnableExtraStatus(), enableExtraStatus);
            });
        }
        /// <summary>
        /// 戦闘中の敵のモンスターのセッションを更新する
        /// </summary>
        /// <param name="battleEnemyMonsterSession">戦闘中の敵のモンスターのセッション</param>
        /// <param name="monster">更新する敵のモンスター</param>
        private void SetBattleEnemyMonsterSession(BattleEnemyMonsterSession battleEnemyMonsterSession, EnemyBattleMonster monster)
        {
            var actionProgresses = monsterActionManager.FindProgressByActionObjectType(monster.GetActionObjectType());
            // Enemies are matched to their progress by object identity under ==, while the player
            // side above matches by Id.
            actionProgresses.FindOption(l => l.actionObject == monster).Each(l =>
            {
                // The priority saved here is the key that ApplyEnemyTeamBattleSession later uses
                // to pair each enemy with its entry.
                battleEnemyMonsterSession.priority = monster.enemyPriority;
                battleEnemyMonsterSession.lifePoint = monster.CurrentLifePoint;
                battleEnemyMonsterSession.currentSpeed = l.GetCurrentGaugeSpeed();
                // The next planned tactics and the tactics history are saved, so a resumed enemy
                // continues the same action pattern.
                battleEnemyMonsterSession.enemyTactics = monster.GetNextTactics();
                battleEnemyMonsterSession.enemyTacticsSetHistories = monster.GetEnemyTacticsSetHistories();
                battleEnemyMonsterSession.finishFirstAttack = monster.FinishFirstAttack;
                // Enemies have no team-level status list to exclude, so an empty ignore list keeps
                // all of their statuses.
                battleEnemyMonsterSession.extraStatus = SetBattleExtraStatusSession(monster.GetEnableExtraStatus(), new List<ExistentExtraStatus>());
            });
        }
        /// <summary>
        /// 戦闘中の追加能力のセッションを設定する
        /// </summary>
        /// <param name="extraStatus">設定する添付能力。追加能力はバトルモンスターごとに設定する</param>
        /// <param name="ignoreStatus">セッションに含めない追加能力</param>
        /// <returns>戦闘中の追加能力のセッション</returns>
        private List<BattleExtraStatusSession> SetBattleExtraStatusSession(List<ExistentExtraStatus> extraStatus, List<ExistentExtraStatus> ignoreStatus)
        {
            var exSessions = new List<BattleExtraStatusSession>();
            // Builds one flat, serializable record per extra status; the resulting list has the
            // input's order minus the ignored entries.
            extraStatus.ForEach(ex =>
            {
                // A status is skipped when the ignore list holds one equal to it under ==.
                if (ignoreStatus.Exists(l => l == ex))
                {
                    // 無視する
                    return;
                }
                var battleExtraStatusSession = new BattleExtraStatusSession();
                // Ability, element and target are stored as their ToString names, and
                // ApplyExtraStatusSession turns them back through Elements.GetElement,
                // SkillParameter.GetAbility and SkillParameter.GetTarget.
                battleExtraStatusSession.ability = ex.AbilityParameter.Ability.ToString();
                battleExtraStatusSession.effectCount = ex.EffectCount;
                // Only the bonus's Value is saved; restoring wraps it in a new Rate.
                battleExtraStatusSession.bonus = ex.AbilityParameter.Bonus.Value;
                battleExtraStatusSession.duration = ex.AbilityParameter.Duration;
                battleExtraStatusSession.effectPattern = ex.AbilityParameter.EffectPattern;
                battleExtraStatusSession.element = ex.AbilityParameter.Element.ToString();
                battleExtraStatusSession.isDefenseThrough = ex.AbilityParameter.IsDefenseThrough;
                battleExtraStatusSession.power = ex.AbilityParameter.Power;
                battleExtraStatusSession.target = ex.AbilityParameter.Target.ToString();
                // The parent skill is recorded by skill Id together with its owner monster's Id,
                // because restoring needs both ids to find that skill among all monsters' skills.
                if (ex.AbilityParameter.ParentBattleSkill != null)
                {
                    battleExtraStatusSession.parentSkillId = ex.AbilityParameter.ParentBattleSkill.Id();
                    battleExtraStatusSession.parentSkillOwnerUserMonsterId = ex.AbilityParameter.ParentBattleSkill.BattleMonster.Id();
                }
                // When there is no original skill parameter, originalSkillParameterId is not set
                // and keeps whatever the new object holds.
                if (ex.AbilityParameter.OriginalSkillParameter != null)
                {
                    battleExtraStatusSession.originalSkillParameterId = ex.AbilityParameter.OriginalSkillParameter.id;
                }
                exSessions.Add(battleExtraStatusSession);
            });
            return exSessions;
        }
        /// <summary>
        /// メモリー上の戦闘中のセッションをプレイヤーのチームに反映する
        /// </summary>
        /// <param name="onFinish">セッションをプレイヤーのチームに反映したタイミングで呼ばれるイベント</param>
        public void ApplyPlayerTeamBattleSession(Action<BattleSession> onFinish)
        {
            var gg = this.playerTeamController;
            var playerTeam = playerTeamController.GetPlayerTeam();
            // Life point and team statuses are restored unconditionally; chain state is restored
            // only when a chain was in progress.
            playerTeam.LifePoint = this.battleSession.battlePlayerTeamSession.lifePoint;
            ApplyExtraStatusSession(playerTeam, this.battleSession.battlePlayerTeamSession.extraStatus);
            // A saved chain of 0 counts as no chain, so no chain skill is added and the remaining
            // chain time is not applied.
            var chainExists = this.battleSession.battlePlayerTeamSession.currentChain > 0;
            if (chainExists)
            {
                playerTeam.GetChainSkill().SetChain(this.battleSession.battlePlayerTeamSession.currentChain);
                // The chain skill is added as an action object first, and the saved remaining time
                // is then written to each chain time-limit progress found by the lookup that
                // follows.
                this.monsterActionManager.AddActionObject<ChainSkill>(playerTeam.GetChainSkill());
                this.monsterActionManager.FindProgressByActionObjectType(ActionObjectType.ChargeSkillTimeLimit)
                                         .ForEach(l => l.SetCurrentSpeed(this.battleSession.battlePlayerTeamSession.restChainTime));
            }
            // onFinish receives the session even when no chain was restored.
            onFinish(this.battleSession);
        }
        /// <summary>
        /// メモリー上の戦闘中のセッションからプレイヤーのモンスターに反映する
        /// </summary>
        /// <param name="playerBattleMonster">プレイヤーのモンスター</param>
        /// <param name="battlePlayerMonsterSession">戦闘中のセッション</param>
        /// <param name="onFinish">セッションをバトルオブジェクトに反映したタイミングで呼ばれるイベント</param>
        public void ApplyPlayerMonsterBattleSession(PlayerBattleMonster playerBattleMonster, BattlePlayerMonsterSession battlePlayerMonsterSession, Action onFinish)
        {
            // The gauge speed and remaining penalty are restored only if a progress with the
            // monster's Id exists; otherwise they are skipped silently.
            this.monsterActionManager.FindProgressByActionObjectType(playerBattleMonster.GetActionObjectType())
                .FindOption(l => l.actionObject.Id() == playerBattleMonster.Id())
                .Each(l =>
                      {
                          l.SetCurrentSpeed(battlePlayerMonsterSession.currentSpeed);
                          l.SetPenalty(battlePlayerMonsterSession.restPenartyTime);
                      });
            playerBattleMonster.Skills
                .ZipWithIndex()
                .ForEach(l =>
                         {
                             // skillIDId starts as the skill's current Id, and recast and executed
                             // count start at 0; positions 3 and above keep these defaults,
                             // because only three slots are saved.
                             var index = l.Item2;
                             var skillIDId = l.Item1.Id();
                             var skillRecast = 0;
                             var skillExecutedCount = 0;
                             if (index == 0)
                             {
                                 skillIDId = battlePlayerMonsterSession.currentSkill1Id;
                                 skillRecast = battlePlayerMonsterSession.skill1Recast;
                                 skillExecutedCount = battlePlayerMonsterSession.skill1ExecutedCount;
                             }
                             else if (index == 1)
                             {
                                 skillIDId = battlePlayerMonsterSession.currentSkill2Id;
                                 skillRecast = battlePlayerMonsterSession.skill2Recast;
                                 skillExecutedCount = battlePlayerMonsterSession.skill2ExecutedCount;
                             }
                             else if (index == 2)
                             {
                                 skillIDId = battlePlayerMonsterSession.currentSkill3Id;
                                 skillRecast = battlePlayerMonsterSession.skill3Recast;
                                 skillExecutedCount = battlePlayerMonsterSession.skill3ExecutedCount;
                             }
                             var skill = l.Item1;
                             // The saved skill Id is looked up among the monster's additional
                             // skills; if it is found, that skill receives the saved recast and
                             // executed count instead of the current one.
                             var sessionSkill = playerBattleMonster.AdditionalSkills.Find(ll => ll.Id() == skillIDId);
                             if (sessionSkill != null)
                             {
                                 // 現在使用しているスキルに、以前使用されていた効果を与える
                                 skill = sessionSkill;
                             }
                             // With no additional skill matching the saved Id, the current skill
                             // in this position receives the saved recast and count.
                             skill.SetRecast(skillRecast);
                             skill.SetExecutedCount(skillExecutedCount);
                             // If the chosen skill differs from the current one, it takes that
                             // position: with current skill A and saved Id B found in
                             // AdditionalSkills, B gets the saved values and replaces A.
                             if (skill.Id() != l.Item1.Id())
                             {
                                 // スキルを別のスキルに入れ替える
                                 playerBattleMonster.ReplaceSkill(l.Item1, skill);
                             }
                         });
            // Statuses are applied after the skills are replaced, so any parent skill referenced
            // by a status is searched among the updated skill lists.
            ApplyExtraStatusSession(playerBattleMonster, battlePlayerMonsterSession.extraStatus);
            onFinish();
        }
        /// <summary>
        /// メモリー上の戦闘中のセッションから敵のチームに反映する
        /// </summary>
        /// <param name="onEnemyFound">敵が見つかった際に呼ばれるイベント</param>
        /// <param name="onEnemyNotFound">敵が見つからなかった際に呼ばれるイベント</param>
        public void ApplyEnemyTeamBattleSession(Action<EnemyMonsterController, BattleEnemyMonsterSession> onEnemyFound,
                                                Action<EnemyMonsterController> onEnemyNotFound)
        {
            // Each live enemy is paired with the first saved entry whose priority equals its
            // enemyPriority; if two entries share a priority, the first one is used for every
            // enemy with that priority.
            enemyTeamController.GetEnemyMonsterControllers().ForEach(l =>
            {
                // プライオリティから、モンスターを探す
                var monsterSession = battleSession.battleEnemyMonsterSessions.FindOption(s =>
                {
                    return l.GetMonster().enemyPriority == s.priority;
                });
                if (monsterSession.IsDefined())
                {
                    onEnemyFound(l, monsterSession.Get());
                }
                else
                {
                    // Enemies without a saved entry are passed to onEnemyNotFound, leaving the
                    // caller to handle them.
                    onEnemyNotFound(l);
                }
            });
        }
        /// <summary>
        /// メモリー上の戦闘中のセッションから敵のモンスターに反映する
        /// </summary>
        /// <param name="enemyBattleMonster">敵のモンスター</param>
        /// <param name="battleEnemyMonsterSession">戦闘中のセッション</param>
        /// <param name="onFinish">セッションをバトルオブジェクトに反映したタイミングで呼ばれるイベント</param>
        public void ApplyEnemyMonsterBattleSession(EnemyBattleMonster enemyBattleMonster, BattleEnemyMonsterSession battleEnemyMonsterSession, Action onFinish)
        {
            // Here the enemy's progress is matched by Id, and only its gauge speed is restored.
            this.monsterActionManager.FindProgressByActionObjectType(enemyBattleMonster.GetActionObjectType()).FindOption(l => l.actionObject.Id() == enemyBattleMonster.Id())
                .Each(l => l.SetCurrentSpeed(battleEnemyMonsterSession.currentSpeed));
            // Life point, next tactics, tactics history and the first-attack flag are written back
            // directly on the enemy.
            enemyBattleMonster.SetLifePoint(battleEnemyMonsterSession.lifePoint);
            enemyBattleMonster.SetNextTactics(battleEnemyMonsterSession.enemyTactics);
            enemyBattleMonster.SetEnemyTacticsSetHistories(battleEnemyMonsterSession.enemyTacticsSetHistories);
            enemyBattleMonster.FinishFirstAttack = battleEnemyMonsterSession.finishFirstAttack;
            ApplyExtraStatusSession(enemyBattleMonster, battleEnemyMonsterSession.extraStatus);
            onFinish();
        }

        /// <summary>
        /// Rebuilds saved extra statuses into ability parameters and executes one command per
        /// status against battleObject.
        /// </summary>
        private void ApplyExtraStatusSession(BattleObject battleObject, List<BattleExtraStatusSession> battleExtraStatusSession)
        {
            var extraStatusSession = battleExtraStatusSession;
            var buffs = new List<Tuple<AbilityParameter, AddedExtraStatusAbiliityCommand>>();
            var debuffs = new List<Tuple<AbilityParameter, AddedExtraStatusAbiliityCommand>>();
            // スキル能力のアウトプットを生成して、効果を追加する
            var allSkillList = new List<BattleSkill>();
            // Skills of every monster on both teams are gathered, because a status on one side can
            // come from a skill owned by the other side.
            this.playerTeamController.GetPlayerTeam().GetMonsters().ForEach(l => allSkillList.AddRange(l.AllSkills));
            this.enemyTeamController.GetEnemyTeam().GetMonsters().ForEach(l => allSkillList.AddRange(l.AllSkills));
            extraStatusSession.ForEach(l =>
            {
                var abilityParameter = new AbilityParameter();
                abilityParameter.Bonus = new Rate(l.bonus);
                // The saved remaining effectCount is used both as Duration and as the command's
                // override duration; the saved duration field is not read here.
                abilityParameter.Duration = l.effectCount;
                abilityParameter.EffectPattern = l.effectPattern;
                abilityParameter.Element = Elements.GetElement(l.element);
                abilityParameter.IsDefenseThrough = l.isDefenseThrough;
                abilityParameter.Power = l.power;
                abilityParameter.Ability = SkillParameter.GetAbility(l.ability);
                abilityParameter.Target = SkillParameter.GetTarget(l.target);
                abilityParameter.TargetObject = battleObject;
                // A skill is found only if both the owner monster Id and the skill Id match; with
                // no match, ParentBattleSkill is null and the original skill parameter is not
                // looked up.
                var skill = allSkillList.Find(sk => sk.BattleMonster.Id() == l.parentSkillOwnerUserMonsterId && sk.Id() == l.parentSkillId);
                abilityParameter.ParentBattleSkill = skill;
                // スキルのIDはスキルに含まれているスキルパラメーターのIDなので、スキルパラメーターからスキル能力を復元する
                if (skill != null)
                {
                    abilityParameter.OriginalSkillParameter = skill.Skill.skillParameters.Find(skp => skp.id == l.originalSkillParameterId);
                }
                var command = new AddedExtraStatusAbiliityCommand(abilityParameter.Ability);
                command.SetOverrideDuration(l.effectCount);
                var tuple = new Tuple<AbilityParameter, AddedExtraStatusAbiliityCommand>(abilityParameter, command);
                // Statuses whose ability type is Buff or None go to the buff list; every other
                // type is treated as a debuff.
                if (command.GetAbilityType() == Models.Battle.Ability.AbilityType.Buff || command.GetAbilityType() == AbilityType.None)
                {
                    // バフ
                    buffs.Add(tuple);
                }
                else
                {
                    // デバフ
                    debuffs.Add(tuple);
                }
            });
            // All debuffs are executed before any buff, each with null as its first argument and
            // its rebuilt ability parameter.
            debuffs.ForEach(l => l.Item2.Execute(null, l.Item1));
            buffs.ForEach(l => l.Item2.Execute(null, l.Item1));
        }
    }
}
