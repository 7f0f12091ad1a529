/*
 * Wraps a Button as an album cell: Interactable reads and writes the button's interactable flag,
 * and HandleOnClick passes this cell to OnClick when a handler is set.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.Device;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.ScenarioAlbum
{
	public class MonsterScenarioAlbumCellController : SelririxMonoBehaviour
	{
		public Button button;

		public Action<MonsterScenarioAlbumCellController> OnClick { private get; set; }

		public bool Interactable
		{
			set { this.button.interactable = value; }
			get { return this.button.interactable; }
		}

		public void HandleOnClick()
		{
			if (OnClick != null) {
				OnClick (this);
			}
		}
	}
}
