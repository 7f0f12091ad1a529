/*
 * Lists a castle's treasures in an overlay. Initialize adds one detail cell under the cell area
 * for each entry in castleTreasures and keeps the close callback. OnClose runs that callback
 * before closing. The top screen uses it to unlock swiping and remove its back-key action.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.UI.PopupWindow;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.CastleQuest
{
    public class CastleQuestTreasureDetailWindowController : OverlayWindowContentController
    {
        public GameObject castleQuestTreasureDetailCellPrefab;
        public GameObject castleQuestTreasureDetailCellAreaObject;

        private CastleQuestInfo castleQuestInfo;
        private Action onCloseListener;

        public void Initialize(CastleQuestInfo castleQuestInfo, Action onClose)
        {
            this.onCloseListener = onClose;
            castleQuestInfo.castleTreasures.ForEach(l =>
            {
                var obj = GameObject.Instantiate(castleQuestTreasureDetailCellPrefab);
                // Passing false keeps the cell's local layout relative to the area instead of its
                // world position.
                obj.transform.SetParent(castleQuestTreasureDetailCellAreaObject.transform, false);
                var script = obj.GetComponent<CastleQuestTreasureDetailCellController>();
                script.Initialize(l);
            });
        }

        public void OnClose()
        {
            // Initialize must have run first, because this invokes the stored callback directly,
            // and it runs before the overlay closes.
            this.onCloseListener();
            Close();
        }
    }
}
