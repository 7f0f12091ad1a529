/*
 * Runs the boss-encounter effect as a coroutine. The background alpha fades from 0 to 0.5, the
 * warning object shows, and then the alpha fades back to 0. With the defaults this takes 1 + 3 + 1
 * = 5 seconds. The warning object stays active at the end.
 */
namespace Selririx.Moefan.Controllers.Battle
{
    using Selririx.Framework;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class BossBattleController : SelririxMonoBehaviour
    {
        public Image backgroundObject;
        public GameObject warningGameObject;
        public float bossEncountFadeInSecond = 1f;
        public float bossEncountEffectSecond = 3f;
        public float bossEncountFadeOutSecond = 1f;

        public IEnumerator DoEncountEffect()
        {
            this.warningGameObject.SetActive(false);
            // A zero-time tween snaps the alpha to 0, so the fade-in always starts from
            // transparent.
            iTween.ColorTo(this.backgroundObject.gameObject, iTween.Hash(new object[] { "a", 0, "time", 0 }));
            iTween.ColorTo(this.backgroundObject.gameObject, iTween.Hash(new object[] { "a", 0.5f, "time", this.bossEncountFadeInSecond }));
            // Waits out the fade-in so the warning appears only once the background has reached
            // 0.5 alpha.
            yield return new WaitForSeconds(this.bossEncountFadeInSecond);
            this.warningGameObject.SetActive(true);
            yield return new WaitForSeconds(this.bossEncountEffectSecond);
            iTween.ColorTo(this.backgroundObject.gameObject, iTween.Hash(new object[] { "a", 0, "time", this.bossEncountFadeOutSecond }));
            yield return new WaitForSeconds(this.bossEncountFadeOutSecond);
        }
    }
}
