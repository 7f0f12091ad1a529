/*
 * Loads an album's chapters through ScenarioAlbumService and rebuilds the chapter list from them.
 * AnSyncRender starts a coroutine that waits until the service reports success or failure. It then
 * removes the existing chapter cells, creates and renders one cell per chapter, and finally
 * invokes the callback. Episode clicks from any chapter cell are passed on through OnClickEpisode.
 * Initialize must supply the service first; until then AnSyncRender returns without starting
 * anything or calling callback.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.ScenarioAlbum
{
	public class ScenarioAlbumContainerController : SelririxMonoBehaviour
	{
		public GameObject chapterCellPrefab;
		public GameObject chaptersContainer;
		public Action<ScenarioAlbumChapterCellController, ScenarioAlbumEpisodeCellController> OnClickEpisode { get; set; }

		bool initialized = false;
		ScenarioAlbumService scenarioAlbumService;

		public void Initialize(ScenarioAlbumService scenarioAlbumService)
		{
			this.scenarioAlbumService = scenarioAlbumService;
			initialized = true;
		}

		public void AnSyncRender(Selririx.Moefan.Models.Entities.ScenarioAlbum album, Action callback)
		{
			if (initialized == false) { return; }
			StartCoroutine(AnSyncRenderCoroutine(album, callback));
		}

		private IEnumerator AnSyncRenderCoroutine(Selririx.Moefan.Models.Entities.ScenarioAlbum album, Action callback)
		{
			List<ScenarioAlbumChapter> chapters = null;
			// Either service callback clears this. The loop below yields one frame at a time until
			// that happens; if the service answers synchronously, no frame is waited.
			bool isRunning = true;
			scenarioAlbumService.LoadChapters(album, (List<ScenarioAlbumChapter> _chapters) =>
			{
				chapters = _chapters;
				isRunning = false;
			}, () => {
				isRunning = false;
			});

            while (isRunning == true)
            {
                yield return null;
            }

			foreach (Transform child in chaptersContainer.transform) { Destroy(child.gameObject); }
			// On the failure path chapters is still null here, so no cells are built and callback
			// is still reached.
			foreach (ScenarioAlbumChapter chapter in chapters ?? new List<ScenarioAlbumChapter>()) {
				GameObject chapterCell = GameObject.Instantiate(chapterCellPrefab);
				chaptersContainer.AppendChild(chapterCell, false);
				ScenarioAlbumChapterCellController chapterCellController = chapterCell.GetComponent<ScenarioAlbumChapterCellController>();
				chapterCellController.Initialize(chapter);
				// Read when the click happens, so OnClickEpisode may be set or replaced after the
				// cells exist.
				chapterCellController.OnClickEpisode = (ScenarioAlbumChapterCellController cell, ScenarioAlbumEpisodeCellController episodeCell) =>
				{ 
					if (OnClickEpisode != null) { OnClickEpisode(cell, episodeCell); }
				};
				chapterCellController.Render();
			}
            if (callback != null) { callback(); }
        }
	}
}
