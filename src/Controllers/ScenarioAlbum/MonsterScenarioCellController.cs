/*
 * A scenario cell: Initialize stores an id and title, Render shows the title, and OnClick raises
 * onClick with the id when a listener is attached.
 */
using Selririx.Framework;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.ScenarioAlbum
{
	public class MonsterScenarioCellController : SelririxMonoBehaviour
	{
		public Text titleText;

		public event Action<int> onClick;

		private int id;
		private string title;

        public void Initialize(int id, string title)
        {
            this.id = id;
            this.title = title;
        }

		public void Render()
		{
			this.titleText.text = title;
		}

		public void OnClick()
		{
			if (onClick != null) {
				onClick(id);
			}
		}
	}
}
