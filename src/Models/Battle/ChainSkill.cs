/*
 * Keeps the state of a chain: a counter raised by AddChain or set by SetChain, the latest progress
 * rate reported through OnProgress, and a table of bonus rates looked up by chain count. As an
 * ActionObject it has the fixed id -1 and a speed taken from stored battle speed settings. Its
 * action has an after-action callback that calls Reset, which zeroes the counter and the progress
 * and then notifies every died listener. GetChainBonus returns nothing until a chain has started,
 * unless the caller marks the skill as the one that starts the chain.
 */
using System;
using System.Collections.Generic;
using UniRx;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Battle.Ability;

namespace Selririx.Moefan.Models.Battle {
    public class ChainSkill : ActionObject {

        int chain;
        float progressRate;
        Dictionary<Ability.AbilityType, List<Tuple<Rate, int>>> bonusMap;

        System.Action<ActionObject> onDiedListener = (_) => {};

        BattleSpeed battleSpeed;
        Rate chainTimeAddedRate;


        public ChainSkill(Rate chainTimeAddedRate) {
            // Fifteen rates rising in equal steps of 570. ZipWithIndex pairs each with an int, and
            // GetChainBonus compares that int to the chain count.
            var bonusList = new List<Rate> {
                new Rate(570),
                new Rate(1140),
                new Rate(1710),
                new Rate(2280),
                new Rate(2850),
                new Rate(3420),
                new Rate(3990),
                new Rate(4560),
                new Rate(5130),
                new Rate(5700),
                new Rate(6270),
                new Rate(6840),
                new Rate(7410),
                new Rate(7980),
                new Rate(8550),
            }.ZipWithIndex();

            // Every listed ability type maps to the same list instance, so all of them get
            // identical bonuses for a given chain count.
            bonusMap = new Dictionary<Ability.AbilityType, List<Tuple<Rate, int>>>() {
                {Ability.AbilityType.Attack, bonusList},
                {Ability.AbilityType.Heal, bonusList},
                {Ability.AbilityType.Buff, bonusList},
                {Ability.AbilityType.Debuff, bonusList},
                {Ability.AbilityType.DispelBuff, bonusList},
                {Ability.AbilityType.DispelDebuff, bonusList},
                {Ability.AbilityType.CureRecast, bonusList},
                {Ability.AbilityType.None, bonusList},
            };

            this.chainTimeAddedRate = chainTimeAddedRate;

            // Battle speed is read once here, and GetSpeed and CurrentMaxSpeed use this value for
            // the life of the object.
            var dao = new BattleSpeedDao();
            battleSpeed = dao.Get();
        }

        public bool IsChainStarted() {
            return chain != 0;
        }

        public float GetRestTimeRate() {
            return progressRate;
        }

        public int GetChain() {
            return chain;
        }

        public void AddChain() {
            chain = chain + 1;
        }

        public void SetChain(int chain) {
            this.chain = chain;
        }

        public void Reset() {
            chain = 0;
            progressRate = 0.0f;
            // Listeners run after the counter and progress are cleared, so a listener that calls
            // GetChain sees 0.
            onDiedListener(this);
        }

        /// <summary>
        /// The current chain count is matched against each rate's paired int. If no pair matches,
        /// the last rate (8550) is used, so counts past the table keep the top bonus. If the map
        /// has no entry for t, the FlatMap gives no bonus. With isChainStartedSkill true and chain
        /// 0, the lookup runs for count 0.
        /// </summary>
        public Option<Rate> GetChainBonus(Ability.AbilityType t, bool isChainStartedSkill = false) {
            var currentChain = chain;

            // チェイン発動していない && チェイン発動スキル以外
            if(currentChain == 0 && !isChainStartedSkill) {
                return new None<Rate>();
            }

            return bonusMap.GetValueOption(t).FlatMap((bonusList) => {
                var findValueOpt = bonusList.FindOption((l) => {
                    return l.Item2 == currentChain;
                });

                if(findValueOpt.IsDefined()) {
                    return findValueOpt.Map((l) => {
                        return l.Item1;
                    });
                } else {
                    return bonusList.LastOption().Map((l) => {
                        return l.Item1;
                    });
                }
            });
        }

        public long Id() {
            return -1;
        }

        /// <summary>
        /// Ratio of the stored active speed to CurrentMaxSpeed. For example, active speed 2 and a
        /// scaled chain time of 8 give 0.25.
        /// </summary>
        public float GetSpeed() {
            return (battleSpeed.activeSpeed / CurrentMaxSpeed());
        }

        public float CurrentMaxSpeed() {
            var speed = (float) battleSpeed.chainTime;
            // The chain time from settings is passed as an int to chainTimeAddedRate.convert,
            // which scales it.
            var convert = chainTimeAddedRate.convert((int) speed);

            return convert;
        }

        public BattleMonsterAction Action() {
            var result = BattleMonsterAction.Create();
            // Resetting after the action ends the chain once its action has run, and it also fires
            // the died listeners.
            result.AddOnActionAfterForAction((l) => {
                Reset();
            });

            return result;
        }

        public void OnRestart(ActionProgressObject obj) {
        }

        public void OnProgress(ActionProgressObject obj, float progressRate){
            // Only the latest reported rate is kept, and GetRestTimeRate returns it unchanged.
            this.progressRate = progressRate;
        }

        public void OnPenaltyChanged(bool penalized) {
        }

        public ActionObjectType GetActionObjectType() {
            return ActionObjectType.ChargeSkillTimeLimit;
        }

        public void AddOnDiedListener(System.Action<ActionObject> diedListener) {
            // Listeners are added onto a no-op delegate, so Reset can invoke it when nobody has
            // registered.
            onDiedListener += diedListener;
        }

        /// <summary>
        /// 今すぐ処理を開始したいか
        /// </summary>
        /// <returns></returns>
        public bool IsQuick() {
            return false;
        }

        /// <summary>
        /// 優先順位
        /// </summary>
        /// <returns></returns>
        public ActionPriority GetActionPriority() {
            return ActionPriority.Normal;
        }

    }
}
