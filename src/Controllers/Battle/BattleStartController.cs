/*
 * Plays the battle start effect: creates the prefab, waits showAnimationSecond (5 seconds by
 * default) and destroys it.
 */
using System.Collections;
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Battle
{
    public class BattleStartController : SelririxMonoBehaviour
    {
        public GameObject battleStartFxPrefab;
        public float showAnimationSecond = 5.0f;

        public IEnumerator Show()
        {
            var fxPrefab = GameObject.Instantiate(this.battleStartFxPrefab) as GameObject;
            yield return new WaitForSeconds(this.showAnimationSecond);
            Destroy(fxPrefab);
        }
    }
}
