/*
 * Wraps a UI button for an album cell, mirroring its interactable flag and passing clicks to a
 * settable callback that receives this cell.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.ScenarioAlbum
{
    public class MonsterAlbumCellController : SelririxMonoBehaviour
    {
        public Button button;

        /// <summary>
        /// Getter is private, so outside code can assign the callback but not read or invoke it.
        /// </summary>
        public System.Action<MonsterAlbumCellController> OnClick { private get; set; }

        public bool Interactable
        {
            get { return button.interactable; }
            set { button.interactable = value; }
        }
        
        public void HandleOnClick()
        {
            // With no callback assigned, a click is ignored.
            if (OnClick != null)
                OnClick(this);
        }
    }
}
