/*
 * Opens an information window with a list of texts for a set time. A null or empty list shows
 * nothing. Otherwise the window prefab is created through InstantiateAsChild, and this coroutine
 * waits until the window's Show sequence ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Battle
{
    public class BattleInformationController : SelririxMonoBehaviour
    {
        public GameObject informationWindowPrefab;

        void Start()
        {
        }

        public IEnumerator Show(List<String> texts, float showSecond)
        {
            if (texts == null || texts.Count == 0)
            {
                yield break;
            }

            var informationController =
                InstantiateAsChild(this.informationWindowPrefab).GetComponent<InformationWindowController>();

            var i = informationController.Show(texts, showSecond);
            while (i.MoveNext())
            {
                yield return i.Current;
            }
        }
    }
}
