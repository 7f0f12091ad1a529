/*
 * Represents an enemy in battle, built from a quest monster. The base class gets a wrapper around
 * that monster and its parameters, and the quest monster's strategies go to an
 * EnemyBehaviourController. That controller supplies each action and answers every tactics and
 * warning query. A first-attack flag makes the enemy quick and gives it the enemy-first-attack
 * priority until its first action, but only while its strategy uses a first attack. Accepting a
 * silence status fires the disturb listeners. After a non-additional skill, queued poison actions
 * come first, then the status effects advance. Drops are exposed as options built from the quest
 * monster's fields.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle.Status;

namespace Selririx.Moefan.Models.Battle {
    public class EnemyBattleMonster : BattleMonster {

        /// <summary>
        /// Appended directly to the monster name by GetName when not null or empty.
        /// </summary>
        public string enemyIndex;
        // 敵の優先度。数値の大きいほうがリーダーに近い
        public int enemyPriority;

        // 敵がボスとして表示されているか
        public bool isBossEnemy;

        // 敵がボスとして表示しなければならないオプションが付いているか
        public bool isBossOption;

        EnemyBehaviourController enemyBehaviourController;
        Action<ActionProgressObject> onRestartListener = (_) => {};
        QuestMonster questMonster;
        EnemyMonsterTeam enemyMonsterTeam;
        Action onDisturbAcceptedListener = ()=>{};

        /// <summary>
        /// Stays false until Action runs or the property is set. While false, IsQuick and
        /// GetActionPriority give the first-attack answers whenever the strategy uses a first
        /// attack.
        /// </summary>
        bool finishFirstAttack;

        public EnemyBattleMonster(QuestMonster questMonster, MonsterParameter monsterParameter) :
            base(new WrappedUserMonster(questMonster.monster, monsterParameter)){
            this.questMonster = questMonster;
            // Copied once at construction, so later changes to the quest monster's priority are
            // not seen.
            this.enemyPriority = questMonster.priority;

            var enemyAI = EnemyStrategies.CreateEnemyStrategies(this, questMonster.strategies);

            this.enemyBehaviourController = new EnemyBehaviourController(enemyAI);
        }

        public void SetEnemyMonsterTeam(EnemyMonsterTeam enemyMonsterTeam) {
            this.enemyMonsterTeam = enemyMonsterTeam;
        }

        public void SetOtherMonsters(List<EnemyBattleMonster> monsters) {
            // The exclusion compares references, so only this exact instance is left out of the
            // list handed to the strategy.
            var otherMonsters = monsters.Filter((e) => {
                return e != this;
            });

            enemyBehaviourController.SetOtherMonsters(otherMonsters);
        }

        public EnemyTactics GetNextTactics() {
            return enemyBehaviourController.GetNextTactics();
        }

        public List<EnemyTacticsSetHistory> GetEnemyTacticsSetHistories() {
            return enemyBehaviourController.GetEnemyTacticsSetHistories();
        }

        public void SetEnemyTacticsSetHistories(List<EnemyTacticsSetHistory> enemyTacticsSetHistories) {
            enemyBehaviourController.SetEnemyTacticsSetHistories(enemyTacticsSetHistories);
        }

        public void SetNextTactics(EnemyTactics tactics) {
            enemyBehaviourController.SetNextTactics(tactics);
        }

        /// <summary>
        /// The custom accessors forward to private delegates that start as no-ops, so OnRestart and
        /// Accept can invoke them without a null check.
        /// </summary>
        public event Action<ActionProgressObject> onRestart {
            add {
                onRestartListener += value;
            }
            remove {
                onRestartListener -= value;
            }
        }

        public event Action onDisturbAccepted {
            add {
                onDisturbAcceptedListener += value;
            }
            remove {
                onDisturbAcceptedListener -= value;
            }
        }

        public bool FinishFirstAttack {
            get {
                return finishFirstAttack;
            }
            // Setting true also tells the controller. Setting false only clears the local flag and
            // does not notify the controller.
            set {
                this.finishFirstAttack = value;
                if(finishFirstAttack) {
                    this.enemyBehaviourController.SetFinishFirstAttack();
                }
            }
        }

        /// <summary>
        /// 今すぐ処理を開始したいか
        /// </summary>
        /// <returns></returns>
        public override bool IsQuick() {
            if(enemyBehaviourController.UseFirstAttack() && !finishFirstAttack) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 優先順位
        /// </summary>
        /// <returns></returns>
        public override ActionPriority GetActionPriority() {
            if(enemyBehaviourController.UseFirstAttack() && !finishFirstAttack) {
                return ActionPriority.EnemyFirstAttack;
            }
            return ActionPriority.Normal;
        }

        public override List<ExtraStatusAcceptable> Accept(ExistentExtraStatus extraStatus) {
            // The disturb listeners fire for every silence status offered, before base.Accept runs
            // and whatever it returns.
            if(extraStatus.ExtraStatus is SilenceStatus) {
                onDisturbAcceptedListener();
            }

            return base.Accept(extraStatus);
        }

        public bool IsSilenceStatus() {
            return GetEnableExtraStatus().Exists((e) => {
                return e.ExtraStatus is SilenceStatus;
            });
        }

        public override bool IsPlayer() {
            return false;
        }

        public override bool IsEnemy() {
            return true;
        }

        /// <summary>
        /// For example, the name "Slime" with index "B" gives "SlimeB", with no separator.
        /// </summary>
        public override string GetName() {
            if(enemyIndex.IsNullOrEmpty()) {
                return this.Param.Monster.name;
            } else {
                return "{0}{1}".Formats(new object[]{this.Param.Monster.name, enemyIndex});
            }
        }

        public override BattleMonsterAction Action() {
            // A dead enemy yields no action at all.
            if(!IsAlive()) {
                return null;
            }
            if(!finishFirstAttack) {
                // This writes the field, not the property, so the controller's
                // SetFinishFirstAttack is not called from here.
                finishFirstAttack = true;
            }
            return enemyBehaviourController.Progress(this);
        }

        public override BattleMonsterParameter GetParameter() {
            return base.GetParameter();
        }

        public override RecoverResult ReceiveRecover(BattleObject target, RecoverPower recoverPower) {
            var resultPower = 0;
            // Each power is added to life separately, and the result reports their sum. For
            // example, powers 30 and 20 make two AddLifePoint calls and a result of 50, listing
            // only this monster.
            foreach(var power in recoverPower.GetRecoverPower()) {
                AddLifePoint(power);
                resultPower += power;
            }

            return new RecoverResult(resultPower, new List<BattleMonster> {this});
        }

        public override RecoverRecastResult ReceiveRecoverRecast(BattleObject target, int recoverPower, Element element) {
            // When the element is All or matches this monster's element, every skill's recast is
            // recovered. Otherwise no skill changes and the affected list is empty, but the power
            // is still reported.
            if(element == Element.All || this.Param.Element == element) {
                Skills.ForEach((l) => {
                    l.RecoverRecast(recoverPower, true);
                });

                return new RecoverRecastResult(recoverPower, new List<BattleMonster> {this});
            } else {
                return new RecoverRecastResult(recoverPower, new List<BattleMonster>{});
            }
        }

        protected override List<BattleMonsterAction> OnSkillAfter(ActionResult actionResult) {
            // 自分が行動したら、毒を受けてから自分の状態異常の状態が加味される。
            // 自分が行動したとき以外、自分の状態異常が進める
            // 自分が攻撃を受けた場合、毒を受けてから自分の状態異常の状態が加味される。
            var result = new List<BattleMonsterAction>();

            // 追加行動では、状態異常が変化しない
            if(!actionResult.IsAdditional) {
                GetPoisonStatus().ForEach((l) => {
                    result.Add(GetPoisonAction(l));
                });

                ProgressExtraStatus();
            }

            result.AddRange(base.OnSkillAfter(actionResult));

            return result;
        }

        public bool IsNextWarn() {
            // 防がれるかどうかは見れないので、沈黙のみ対応
            return !IsSilenceStatus() && !IsStun() && enemyBehaviourController.IsNextWarn();
        }

        public bool IsPrevWarn() {
            // 防がれるかどうかは見れないので、沈黙のみ対応
            return !IsSilenceStatus() && !IsStun() && enemyBehaviourController.IsPrevWarn();
        }

        public override void OnRestart(ActionProgressObject obj) {
            onRestartListener(obj);
        }

        /// <summary>
        /// Enemies never deal critical hits or get element bonuses, and they skip skill-use
        /// validation.
        /// </summary>
        public override bool HasCritical() {
            return false;
        }

        public override bool HasElementBonus() {
            return false;
        }

        public Option<QuestMonsterDrop> GetDrop() {
            // A null drop field becomes None, so callers check the option instead of testing for
            // null.
            if(questMonster.drop == null) {
                return new None<QuestMonsterDrop>();
            }
            return new Some<QuestMonsterDrop>(questMonster.drop);
        }

        public Option<UserFood> GetDropFood() {
            if(questMonster.dropFood == null) {
                return new None<UserFood>();
            }
            return new Some<UserFood>(questMonster.dropFood);
        }

        public override Option<BattleObject> GetTeam() {
            // Always wraps whatever team SetEnemyMonsterTeam last stored.
            return new Some<BattleObject>(enemyMonsterTeam);
        }

        public override bool UseSkillValidate() {
            return false;
        }

        public override string GetNormalAttackEffectPattern() {
            return "attack_effect_enemy";
        }

    }
}
