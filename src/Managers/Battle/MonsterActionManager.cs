/*
 * Decides which battle participant acts next by keeping one gauge per action object and advancing
 * the gauges on each call to Progress. Objects enter through AddActionObjects or AddActionObject,
 * which give them staggered starting gauges. They leave when their died listener fires or when
 * ResetWave drops them. Progress first lets player skills act on their own, advances all gauges
 * only while none is full, and then lets full gauges act in sorted order until one yields a usable
 * action. Penalties freeze a gauge for the time configured in BattleSpeed.
 */
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace Selririx.Moefan.Managers.Battle
{
    public class MonsterActionManager : SelririxMonoBehaviour
    {
        private List<MonsterActionProgress> actionProgresses;
        /// <summary>
        /// Divisor for the starting-gauge step between objects added together.
        /// </summary>
        private readonly int MonsterCountPerWave = 8;
        private BattleSpeedDao battleSpeedDao;
        private BattleSpeed battleSpeed;

        public void Initialize()
        {
            actionProgresses = new List<MonsterActionProgress>();
            battleSpeedDao = new BattleSpeedDao();
            // Speed settings are read once here, so Initialize must run before any other method.
            battleSpeed = battleSpeedDao.Get();
        }

        public void Show()
        {
        }

        public List<BattleMonsterAction> Progress()
        {
            var monsterActionResultList = new List<BattleMonsterAction>();

            var existPlayerSkill = actionProgresses.Exists(p => p.actionObject.GetActionObjectType() == ActionObjectType.PlayerSkill);
            var existEnemyFirstAttackPriority = actionProgresses.Exists(p => p.actionObject.GetActionPriority() == ActionPriority.EnemyFirstAttack);
            var syncFirst = false;

            // Player skills get a separate pass unless an object with enemy first-attack priority
            // is present.
            if (existPlayerSkill && !existEnemyFirstAttackPriority)
            {
                var playerSkillActionProgresses = actionProgresses.Filter(p => p.actionObject.GetActionObjectType() == ActionObjectType.PlayerSkill);
                // Skill gauges advance only when none is already full, so a full skill acts before
                // the other gauges move.
                if (!playerSkillActionProgresses.Exists(p => p.IsOverGauge()))
                {
                    playerSkillActionProgresses.ForEach(p => p.Progress());
                }

                foreach (var progress in playerSkillActionProgresses)
                {
                    if (progress.IsOverGauge())
                    {
                        var actionResult = progress.DoAction();
                        if (actionResult != null) {
                            // A non-empty action whose client can act ends the loop and, through
                            // syncFirst, the whole call. Other results are kept, and the loop
                            // moves on.
                            if (actionResult.NonEmpty() && actionResult.Client.CanAction()) {
                                monsterActionResultList.Add (actionResult);
                                syncFirst = true;
                                break;
                            } else {
                                monsterActionResultList.Add (actionResult);
                            }
                        }
                    }
                }
            }

            if(monsterActionResultList.NonEmpty())
            {
                if (syncFirst)
                {
                    return monsterActionResultList;
                }
            }

            // Gauges advance only when nothing is full, so pending actions drain over successive
            // calls before time moves again. Acting follows the order from the latest sort.
            var isProcessed = actionProgresses.Exists(a => a.IsOverGauge());
            if (!isProcessed)
            {
                SortActionProgress();
                foreach (var progress in actionProgresses)
                {
                    progress.Progress();
                }
            }
            foreach (var progress in actionProgresses)
            {
                if (progress.IsOverGauge())
                {
                    var actionResult = progress.DoAction();

                    if (actionResult != null) {
                        // Same stop rule as the skill pass: at most one usable action per call,
                        // preceded by any unusable ones.
                        if (actionResult.NonEmpty() && actionResult.Client.CanAction()) {
                            monsterActionResultList.Add (actionResult);
                            break;
                        } else {
                            monsterActionResultList.Add (actionResult);
                        }
                    }
                }
            }

            return monsterActionResultList;
        }

        void SortActionProgress()
        {
            if (actionProgresses.Count > 0)
            {
                // Comparator result: a positive value puts a after b.
                actionProgresses.Sort((a, b) =>
                {
                    // Higher priority values sort first.
                    var actionPriorityDifference = (int)(b.actionObject.GetActionPriority()) - (int)(a.actionObject.GetActionPriority());
                    if (actionPriorityDifference == 0)
                    {
                        var speedDifference = 0;
                        if (b.actionObject.GetActionPriority() == ActionPriority.EnemyFirstAttack &&
                            a.actionObject.GetActionPriority() == ActionPriority.EnemyFirstAttack)
                        {
                            // Between two first-attack objects, the one with the smaller gauge
                            // sorts first, compared in truncated hundredths.
                            speedDifference = (int)(a.GetCurrentGaugeSpeed() * (float)100) - (int)(b.GetCurrentGaugeSpeed() * (float)100);
                        } else {
                            float aActionDuration = Mathf.Max(0, a.GetMaxSpeed() - a.GetCurrentGaugeSpeed() );
                            float bActionDuration = Mathf.Max(0, b.GetMaxSpeed() - b.GetCurrentGaugeSpeed() );
                            float aActionSpeed = Mathf.Max(a.actionObject.GetSpeed(), 1f);
                            float bActionSpeed = Mathf.Max(b.actionObject.GetSpeed(), 1f);

                            // Otherwise, objects sort by time to fill in milliseconds, shortest
                            // first. Gauge 40 of 100 at speed 20 gives 3000, and gauge 80 at speed
                            // 10 gives 2000, so the second goes first. Speed is floored at 1, and
                            // a full gauge counts as 0.
                            var aActionTime = Mathf.RoundToInt( (aActionDuration / aActionSpeed) * 1000 );
                            var bActionTime = Mathf.RoundToInt( (bActionDuration / bActionSpeed) * 1000 );
                            speedDifference = aActionTime - bActionTime;
                        }

                        if (speedDifference == 0)
                        {
                            // Remaining ties fall back to ascending Id.
                            return (int)(a.actionObject.Id() - b.actionObject.Id());
                        }
                        else
                        {
                            return speedDifference;
                        }
                    }
                    else
                    {
                        return actionPriorityDifference;
                    }
                });
            }
        }

        public void AddActionObjects<T>(List<T> actionObjects) where T : ActionObject
        {
            var current = 0;
            // Skips objects already tracked (compared by reference) and pairs each new one with
            // its position in the input.
            var sortedActionObjects = actionObjects
                .Filter(l => !actionProgresses.Exists(ap => (object)ap.actionObject == (object)l))
                .ZipWithIndex()
                .ToList();
            // Slower objects sort first; when speeds are equal, the later input position comes
            // first.
            sortedActionObjects.Sort((a,b) =>{
                var compared = a.Item1.GetSpeed();
                var secondCompared = b.Item1.GetSpeed();
                if(compared != secondCompared) {
                    return (int)(compared - secondCompared);
                }

                return (b.Item2) - (a.Item2);
            });
            // Positions 0, 1, 2 and so on follow the sorted order, so faster objects start further
            // along the gauge.
            sortedActionObjects.ForEach(e=>{
                var actionObject = e.Item1;
                this.AddActionObject(actionObject, current++);
            });
        }

        public void AddActionObject<T>(T actionObject) where T : ActionObject
        {
            this.AddActionObject<T>(actionObject, 0);
        }

        public void AddActionObject<T>(T actionObject, int index) where T : ActionObject
        {
            // A dead object removes its own entry through OnDiedActionObject.
            actionObject.AddOnDiedListener(OnDiedActionObject);
            var MaxSpeed = battleSpeed.activeSpeed;
            // Example: an activeSpeed of 800 gives steps of 100, so index 3 starts at 300. The
            // lower gauge bound is 0.
            var defaultCurrentGaugeSpeed = MaxSpeed / MonsterCountPerWave;
            var progress = new MonsterActionProgress(actionObject, (index * defaultCurrentGaugeSpeed), MaxSpeed, 0);
            actionProgresses.Add(progress);
        }

        public List<ActionObject> FindByActionObjectType(ActionObjectType objType)
        {
            return actionProgresses.Filter(l => l.actionObject.GetActionObjectType() == objType).Map(l => l.actionObject);
        }

        public List<MonsterActionProgress> FindProgressByActionObjectType(ActionObjectType objType)
        {
            return actionProgresses.Filter(l => l.actionObject.GetActionObjectType() == objType);
        }

        public void ResetWave()
        {
            // Only bound BattleMonsters survive a wave: their penalty and stop flag are cleared,
            // but their gauge is kept. Skills also lose their died listeners. All dropped entries
            // are reset to an empty gauge and have their penalty released.
            actionProgresses = actionProgresses.Filter(l =>
            {
                if (l.actionObject is BattleMonster && (l.actionObject as BattleMonster).IsBind())
                {
                    l.ResetForBind();
                    return true;
                }
                else if (l.actionObject is BattleSkill)
                {
                    var skill = l.actionObject as BattleSkill;
                    skill.ResetDiedListener();
                    l.Reset();
                    l.ReleasePenalty();
                    return false;
                }
                else
                {
                    l.Reset();
                    l.ReleasePenalty();
                    return false;
                }
            });
        }

        public void SetPenalty(ActionObject actionObject)
        {
            // Untracked objects are ignored; the duration comes from the shared BattleSpeed
            // settings.
            var progress = actionProgresses.Find(m => m.actionObject == actionObject);
            if (progress != null)
            {
                progress.SetPenalty(battleSpeed.penartyTime);
            }
        }

        private void OnDiedActionObject(ActionObject diedObject)
        {
            var progress = actionProgresses.Find(e => e.actionObject == diedObject);
            if (progress != null)
            {
                actionProgresses.Remove(progress);
            }
        }
    }
}
