/*
 * Builds one chapter row. Initialize stores the chapter and blanks the label. Render writes the
 * title, then creates one episode cell under episodesContainer for each episode, in the order
 * SortedEpisodes returns. Each episode click is passed upward as a pair: this chapter cell and the
 * clicked episode cell, so a listener learns both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.ScenarioAlbum
{
	public class ScenarioAlbumChapterCellController : SelririxMonoBehaviour
	{
		public Text labelText;
		public GameObject episodesContainer;
		public GameObject episodeCellPrefab;
		public ScenarioAlbumChapter Chapter { get; private set; }
		public Action<ScenarioAlbumChapterCellController, ScenarioAlbumEpisodeCellController> OnClickEpisode { private get; set; }

		bool initialized = false;

		public void Initialize(ScenarioAlbumChapter chapter)
		{
			Chapter = chapter;
			labelText.text = string.Empty;
			initialized = true;
		}

		public void Render()
		{
			if (initialized == false) { return; }

			labelText.text = Chapter.title;

			List<ScenarioAlbumEpisode> episodes = Chapter.SortedEpisodes();
			foreach (ScenarioAlbumEpisode episode in episodes) {
				GameObject episodeCell = GameObject.Instantiate(episodeCellPrefab);
				episodesContainer.AppendChild(episodeCell, false);
				ScenarioAlbumEpisodeCellController episodeCellController = episodeCell.GetComponent<ScenarioAlbumEpisodeCellController>();
				episodeCellController.Initialize(episode);
				// The lambda reads OnClickEpisode when the click happens, not now, so a handler
				// assigned after Render still receives clicks.
				episodeCellController.OnClick = (ScenarioAlbumEpisodeCellController cell) =>
				{
					if (OnClickEpisode != null) { OnClickEpisode(this, cell); }
				};
				episodeCellController.Render();
			}
		}
	}
}
