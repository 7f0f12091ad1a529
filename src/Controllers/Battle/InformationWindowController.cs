/*
 * Shows each text in turn for effectSecond seconds, then hides the label and shrinks the window
 * vertically over a quarter of that time before destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;


namespace Selririx.Moefan.Controllers.Battle
{
    public class InformationWindowController : SelririxMonoBehaviour
    {
        public Text informationMessage;


        public IEnumerator Show(List<string> texts, float effectSecond)
        {
            foreach (var t in texts)
            {
                informationMessage.text = t;
                yield return new WaitForSeconds(effectSecond);
            }
            informationMessage.enabled = false;
            // iTween invokes OnAfter by its name on completion, so renaming that method breaks the
            // destroy step. For example, effectSecond 2 gives a shrink of 0.5 seconds.
            iTween.ScaleTo(gameObject, iTween.Hash("oncomplete", "OnAfter", "y", 0, "time", effectSecond / 4));
        }

        private void OnAfter()
        {
            Destroy(gameObject);
        }
    }
}
