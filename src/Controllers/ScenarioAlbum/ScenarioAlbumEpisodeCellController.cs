/*
 * Holds one episode label. Initialize stores the episode and blanks the label, Render writes its
 * title, and HandleOnClick passes this cell to OnClick, which the owning chapter cell sets. Render
 * and HandleOnClick do nothing before Initialize.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.ScenarioAlbum
{
	public class ScenarioAlbumEpisodeCellController : SelririxMonoBehaviour
	{
		public Text labelText;
		public ScenarioAlbumEpisode Episode { get; private set; }
		public Action<ScenarioAlbumEpisodeCellController> OnClick { private get; set; }

		bool initialized = false;

		public void Initialize(ScenarioAlbumEpisode episode)
		{
			Episode = episode;
			labelText.text = string.Empty;
			initialized = true;
		}

		public void Render()
		{
			if (initialized == false) { return; }
			labelText.text = Episode.title;
		}

		public void HandleOnClick()
		{
			if (initialized == false) { return; }
			if (OnClick != null) { OnClick(this); }
		}
	}
}
