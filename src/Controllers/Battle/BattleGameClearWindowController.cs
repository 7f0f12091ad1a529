/*
 * Plays the stage-clear effect: AppearLogo creates the prefab, waits fxSecond and destroys it,
 * while DisappearLogo only waits for the end of the frame.
 */
using System.Collections;
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Battle
{
    public class BattleGameClearWindowController : SelririxMonoBehaviour
    {
        public GameObject stageClearFxPrefab;
        public float fxSecond = 0f;

        void Start()
        {
        }

        public IEnumerator AppearLogo()
        {
            var fx = GameObject.Instantiate(this.stageClearFxPrefab) as GameObject;
            yield return new WaitForSeconds(this.fxSecond);
            Destroy(fx);
        }

        public IEnumerator DisappearLogo()
        {
            yield return new WaitForEndOfFrame();
        }
    }
}
