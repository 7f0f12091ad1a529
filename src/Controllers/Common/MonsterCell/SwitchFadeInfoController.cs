// Rewritten from its callers: the shared part of the level and rarity overlays (visibility, switch-fade animation).
using System.Collections;
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    /// <summary>
    /// A cell overlay drawn by one Text. With the switch-fade animation running, the overlays that
    /// start shown and those that start hidden fade in and out in turns, so two overlays sharing a
    /// spot (level and rarity) take turns.
    /// </summary>
    public abstract class SwitchFadeInfoController : SelririxMonoBehaviour
    {
        public float switchFadeIntervalSeconds = 2f;

        private Coroutine switchFade;

        protected abstract Text Target { get; }

        protected abstract bool ShownFirst { get; }

        public bool Visibility
        {
            get
            {
                return Target.enabled;
            }
            set
            {
                Target.enabled = value;
            }
        }

        /// <summary>
        /// Restarts from the first phase, so overlays started in the same frame stay in step.
        /// </summary>
        public void StartSwitchFadeAnimation()
        {
            StopSwitchFadeAnimation();
            Target.CrossFadeAlpha(ShownFirst ? 1f : 0f, 0f, true);
            switchFade = StartCoroutine(SwitchFade());
        }

        public void StopSwitchFadeAnimation()
        {
            if (switchFade != null)
            {
                StopCoroutine(switchFade);
                switchFade = null;
            }
            Target.CrossFadeAlpha(1f, 0f, true);
        }

        private IEnumerator SwitchFade()
        {
            float alpha = ShownFirst ? 1f : 0f;
            while (true)
            {
                yield return new WaitForSeconds(switchFadeIntervalSeconds);
                alpha = 1f - alpha;
                Target.CrossFadeAlpha(alpha, 1f, true);
            }
        }
    }
}
