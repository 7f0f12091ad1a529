/*
 * Plays queued battle effects one at a time on this component's coroutines. Execute starts the
 * chain at index 0. DoExecute starts an effect, polls at each end of frame until it reports
 * finished, then moves on to the next index. When the index passes the end, the list is cleared
 * and the executing flag drops, so effects added mid-run still play in the same chain.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Views.Battle;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Selririx.Moefan.Managers
{
    public class BattleEffectManager : SingletonSelririxMonoBehaviour<BattleEffectManager>
    {
        private bool isExecuting = false;
        private List<Effect> effects = new List<Effect>();

        public void CreateEffect(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
            AddEffect(new BattleEffectCreator().Create(becc, actionResult));
        }

        public bool IsExecuting()
        {
            return isExecuting;
        }

        public bool HasEffect()
        {
            return effects.Count > 0;
        }

        public void AddEffects(List<Effect> effects)
        {
            this.effects.AddRange(effects);
        }

        public void AddEffect(Effect effect)
        {
            effects.Add(effect);
        }

        void ClearEffect()
        {
            effects = new List<Effect>();
        }

        public void DestoryEffect()
        {
            // Stops the running effect and its wait loop together, so the chain does not continue.
            StopAllCoroutines();
            isExecuting = false;
            ClearEffect();
        }

        public void Execute()
        {
            // A second call while running is ignored; newly added effects join the current run.
            if (isExecuting)
            {
                return;
            }
            isExecuting = true;
            DoExecute(0);
        }

        private void DoExecute(int index)
        {
            // With an empty list, this finishes at once on the first call.
            if (index >= effects.Count)
            {
                ClearEffect();
                isExecuting = false;
                return;
            }

            var effect = effects[index];
            StartCoroutine(effect.Execute());
            Wait(() => !effect.IsFinished(), () => DoExecute(index + 1));
        }

        private void Wait(Func<bool> waitingCondition, Action waitEndedAction)
        {
            StartCoroutine(WaitLoop(waitingCondition, waitEndedAction));
        }

        private IEnumerator WaitLoop(Func<bool> waitingCondition, Action waitEndedAction)
        {
            while (waitingCondition())
            {
                yield return new WaitForEndOfFrame();
            }
            waitEndedAction();
        }
    }
}
