/*
 * Tracks one action object's gauge, which has MinSpeed as its floor and fires the object's action
 * once it reaches MaxSpeed. Each Progress call either counts down an active penalty or fills the
 * gauge by the object's speed times the frame delta, then reports the fill fraction back to the
 * object. DoAction triggers the action, carries any overflow into the next cycle and notifies
 * listeners. isStop stays set until the returned action reports that it has finished.
 */
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using UnityEngine;

namespace Selririx.Moefan.Managers.Battle
{
    public class MonsterActionProgress : ActionProgressObject
    {
        public ActionObject actionObject;
        private float currentGaugeSpeed;
        public bool isStop;

        /// <summary>
        /// Handlers start as no-op delegates, so they can be invoked without a null check.
        /// </summary>
        private System.Action<MonsterActionProgress> onActionBeforeHandler = (MonsterActionProgress _) => { };
        public event System.Action<MonsterActionProgress> onActionBefore {
            add{ onActionBeforeHandler += value; }
            remove { onActionBeforeHandler -= value; }
        }

        private System.Action<MonsterActionProgress> onActionAfterHandler = (MonsterActionProgress _) => { };
        public event System.Action<MonsterActionProgress> onActionAfter {
            add{ onActionAfterHandler += value; }
            remove { onActionAfterHandler -= value; }
        }
        private float MaxSpeed;
        private float MinSpeed;
        private BattleSpeedDao battleSpeedDao;
        private BattleSpeed battleSpeed;
        /// <summary>
        /// Remaining penalty seconds, or None when no penalty is active.
        /// </summary>
        private Option<float> penaltyTime;

        public MonsterActionProgress(ActionObject actionObject, float initSpeed, float maxSpeed, float minSpeed)
        {
            MaxSpeed = maxSpeed;
            MinSpeed = minSpeed;
            this.actionObject = actionObject;
            penaltyTime = new None<float>();
            Reset(initSpeed);

            battleSpeedDao = new BattleSpeedDao();
            battleSpeed = battleSpeedDao.Get();
        }

        public float GetMinSpeed()
        {
            return MinSpeed;
        }

        public float GetMaxSpeed()
        {
            return MaxSpeed;
        }

        public float GetCurrentGaugeSpeed()
        {
            return currentGaugeSpeed;
        }

        public float GetPenartyTime()
        {
            if (penaltyTime.IsDefined())
            {
                return penaltyTime.Get();
            }
            return 0;
        }

        public void Progress()
        {
            if (penaltyTime.IsDefined())
            {
                // While a penalty is active the gauge does not move; the remaining time drops by
                // the frame delta, and the penalty is released once it reaches zero or below.
                var time = penaltyTime.GetOrElse(0);
                time -= TimeManager.Instance.DeltaTime;
                if (time <= 0)
                {
                    ReleasePenalty();
                }
                else
                {
                    SetPenalty(time);
                }
            }
            else {
                // Quick objects jump straight to a full gauge before the normal increment, so they
                // end above MaxSpeed.
                if (actionObject.IsQuick())
                {
                    currentGaugeSpeed = MaxSpeed;
                }

                currentGaugeSpeed += actionObject.GetSpeed() * TimeManager.Instance.DeltaTime;
                // Clamped from below only; the gauge may pass MaxSpeed, and DoAction carries the
                // overflow.
                currentGaugeSpeed = Mathf.Max(MinSpeed, currentGaugeSpeed);
                actionObject.OnProgress(this, currentGaugeSpeed / MaxSpeed);
            }
        }

        public bool IsOverGauge()
        {
            return currentGaugeSpeed >= MaxSpeed;
        }

        public BattleMonsterAction DoAction()
        {
            if (IsOverGauge())
            {
                isStop = true;
                var monsterActionResult = actionObject.Action();
                // Runs after Action, so listeners see the object after it has acted. A null result
                // leaves the gauge full and isStop set.
                onActionBeforeHandler(this);

                if (monsterActionResult == null)
                {
                    return null;
                }

                monsterActionResult.AddOnActionAfterForAction((ActionResult v) => {
                    isStop = false;
                });

                // Overflow carries over: with MaxSpeed 100 and a gauge of 107, the next cycle
                // starts at 7, never below MinSpeed.
                var newActionSpeed = Mathf.Max(MinSpeed, currentGaugeSpeed - MaxSpeed);
                Reset(newActionSpeed);
                if (onActionAfterHandler != null) {
                    onActionAfterHandler (this);
                }
                actionObject.OnRestart(this);

                return monsterActionResult;
            }
            return null;
        }


        public void SetPenalty(float penaltyTime)
        {
            // A zero duration leaves any existing penalty untouched.
            if (penaltyTime == 0)
            {
                return;
            }
            this.penaltyTime = new Some<float>(penaltyTime);
            actionObject.OnPenaltyChanged(true);
        }

        public void SetCurrentSpeed(float position)
        {
            currentGaugeSpeed = position;
        }

        public void ReleasePenalty()
        {
            penaltyTime = new None<float>();
            actionObject.OnPenaltyChanged(false);
        }

        /// <summary>
        /// Empties the gauge; any penalty remains.
        /// </summary>
        public void Reset()
        {
            Reset(0);
        }

        /// <summary>
        /// Keeps the gauge where it is and only clears the penalty and the stop flag.
        /// </summary>
        public void ResetForBind()
        {
            ReleasePenalty();
            isStop = false;
        }

        public void Reset(float initSpeed)
        {
            currentGaugeSpeed = initSpeed;
        }
    }
}
