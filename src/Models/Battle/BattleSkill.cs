/*
 * Wraps a monster's user skill as a battle action object that counts recast turns and executions,
 * and runs the skill attack through its owning BattleMonster. Recast starts at 0, so a new skill
 * can be used at once; ResetRecast sets it to the skill's full recast and ProgressRecast or
 * RecoverRecast count it back down, notifying onChangeRecast subscribers. Action passes whatever
 * target and chain were last set through SetTarget and SetChain. Died listeners are invoked on
 * removal and then cleared.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Selririx.Moefan.Models.Entities;
using UnityEngine;

namespace Selririx.Moefan.Models.Battle
{
    public class BattleSkill : ActionObject
    {
        private BattleMonster target;
        private ChainSkill chain;

        public BattleSkill(BattleMonster battleMonster, UserSkill skill) : this(battleMonster, skill, 0)
        {
        }

        /// <summary>
        /// Starts as a no-op delegate so it can be invoked without a null check.
        /// </summary>
        private Action<ActionObject> onDiedListener = (_) =>
        {
        };

        /// <summary>
        /// Also a no-op by default, so every notifying method can invoke it directly.
        /// </summary>
        private Action<UserSkill, int> onChangeRecastListener = (b, recast) =>
        {
        };

        public BattleSkill(BattleMonster battleMonster, UserSkill skill, int skillIndex)
        {
            BattleMonster = battleMonster;
            Skill = skill;
            Recast = 0;
            ExecutedCount = 0;
            SkillIndex = skillIndex;
        }

        public BattleMonster BattleMonster { get; private set; }

        public event Action<UserSkill, int> onChangeRecast
        {
            // Synchronized accessors lock on this instance while adding or removing a subscriber.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onChangeRecastListener += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onChangeRecastListener -= value;
            }
        }

        public UserSkill Skill { get; private set; }

        public int Recast { get; private set; }

        public int ExecutedCount { get; private set; }

        public long SkillIndex { get; private set; }

        public void SetTarget(BattleMonster target)
        {
            this.target = target;
        }

        public bool CanUse()
        {
            // Usable only when the skill is unlocked and the countdown has fully reached zero.
            return this.Skill.IsUnlocked() && this.Recast == 0;
        }

        public long Id()
        {
            return this.Skill.id;
        }

        public float GetSpeed()
        {
            // Returns the skill's full recast length, not the current countdown.
            return this.Skill.recast;
        }

        public void ProgressRecast()
        {
            this.RecoverRecast(1, true);
        }

        public void ResetRecast()
        {
            Recast = Skill.recast;
            onChangeRecastListener(Skill, Recast);
        }

        public void ResetExecutedCount()
        {
            ExecutedCount = 0;
        }

        public void RecoverRecast(int recast, bool sendOnChangeRecast = true)
        {
            // A zero amount skips the subtraction but still notifies if requested.
            if (recast != 0)
            {
                // Clamped at zero: Recast 2 recovered by 5 gives 0.
                Recast = Mathf.Max(Recast - recast, 0);
            }
            if (sendOnChangeRecast)
            {
                onChangeRecastListener(Skill, Recast);
            }
        }

        public void SetRecastZero()
        {
            Recast = 0;
            onChangeRecastListener(Skill, Recast);
        }

        public void SetRecast(int recast)
        {
            // Unlike ResetRecast and SetRecastZero, this setter does not notify subscribers.
            Recast = recast;
        }

        public void SetExecutedCount(int executedCount)
        {
            ExecutedCount = executedCount;
        }

        public void SetChain(ChainSkill chain)
        {
            this.chain = chain;
        }

        public float GetRecastRate()
        {
            // Fraction of the recast already elapsed: with a skill recast of 4 and Recast 1, this
            // gives 1 - 0.25 = 0.75.
            return 1f - (float) Recast / this.Skill.recast;
        }

        public BattleMonsterAction Action()
        {
            // If the monster cannot use this skill or cannot act, the object is removed and an
            // empty action is returned.
            if (!BattleMonster.CanSkillAttack(this) || !BattleMonster.CanAction())
            {
                ActionRemove();
                return BattleMonsterAction.Create();
            }
            BattleMonsterAction battleMonsterAction = BattleMonster.SkillAttack(this, target, chain, false);
            // A non-empty action counts as an execution, and removal waits until after the action
            // runs; an empty one is removed immediately.
            if (battleMonsterAction.NonEmpty())
            {
                ExecutedCount++;
                battleMonsterAction.AddOnActionAfterForAction(result =>
                {
                    ActionRemove();
                });
            }
            else
            {
                ActionRemove();
            }

            return battleMonsterAction;
        }

        public void AddOnDiedListener(Action<ActionObject> diedListener)
        {
            onDiedListener += diedListener;
        }

        public void ActionRemove()
        {
            // Listeners are invoked and then cleared, so each registration fires at most once.
            onDiedListener(this);
            ResetDiedListener();
        }

        public void ResetDiedListener()
        {
            onDiedListener = (_) =>
            {
            };
        }

        public ActionObjectType GetActionObjectType()
        {
            return ActionObjectType.PlayerSkill;
        }

        public long GetActiveGaugeImageId()
        {
            // iconPattern must hold a number, or long.Parse throws.
            return long.Parse(Skill.iconPattern);
        }

        public bool IsQuick()
        {
            // Always quick with normal priority; the progress hooks below do nothing.
            return true;
        }

        public ActionPriority GetActionPriority()
        {
            return ActionPriority.Normal;
        }

        public void OnRestart(ActionProgressObject obj)
        {
        }

        public void OnProgress(ActionProgressObject obj, float progressRate)
        {
        }

        public void OnPenaltyChanged(bool penalized)
        {
        }
    }
}
