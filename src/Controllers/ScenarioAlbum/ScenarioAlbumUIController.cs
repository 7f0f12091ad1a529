/*
 * Drives the scenario album screen. Initialize creates one album service, shares it with the
 * advertisement story player, and must run before Render, which otherwise does nothing. Render
 * binds the back key to the Home scene and loads the albums. It builds one tab per album plus a
 * monster tab, then selects a starting tab. An album tab fills valuesContainer with a chapter
 * list, and the monster tab replaces it with a monster list whose taps open a detail overlay.
 * Tapping an episode plays it according to its kind. Scenes left for a story save the album id and
 * scroll position in MemoryStorageManager, and the next Render reads them back to reopen the same
 * tab and offset.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Controllers.Album;


namespace Selririx.Moefan.Controllers.ScenarioAlbum
{
	using ScenarioAlbum = Selririx.Moefan.Models.Entities.ScenarioAlbum;
	public class ScenarioAlbumUIController : Selririx.Framework.SelririxMonoBehaviour
	{
		public UnityEngine.GameObject tabsContainer;
		public UnityEngine.GameObject valuesContainer;
		public UnityEngine.GameObject scenarioAlbumCellPrefab;
		public UnityEngine.GameObject monsterScenarioAlbumCellPrefab;
		public UnityEngine.GameObject scenarioAlbumContainerPrefab;
		public UnityEngine.GameObject monsterScenarioAlbumContainerPrefab;
		public UnityEngine.GameObject monsterScenarioAlbumDetailWindowPrefab;
		public UnityEngine.UI.Text albumLabelText;
		public Common.AdvertisementStoryPlayerController advertisementStoryPlayerController;
		
		/// <summary>
		/// Created once in Initialize; the same instance is passed to the advertisement player and
		/// to every scenario container this class creates.
		/// </summary>
		ScenarioAlbumService scenarioAlbumService;
		/// <summary>
		/// Rebuilt from scratch by each AnSyncRenderAlbumButtons call, in the order the service
		/// returned the albums; it stays empty if that load fails.
		/// </summary>
		List<ScenarioAlbumCellController> albumCells;
		MonsterScenarioAlbumCellController monsterScenarioAlbumCellController;
		ScenarioAlbumContainerController scenarioAlbumContainerController;
		AlbumMonsterListController monsterScenarioAlbumContainerController;
		/// <summary>
		/// Scroll rect of whichever container now fills valuesContainer. It is null after
		/// ClearValuesContainer until a tab is opened, and SaveAlbumIdToReturn and
		/// OnClickAlbumMonster read it.
		/// </summary>
		UnityEngine.UI.ScrollRect containerScrollRect;
		bool initialized = false;

		public void Initialize()
		{
			// A second call returns here, so the service is not replaced and the advertisement
			// player is not initialized again.
			if (initialized) {
				return;
			}

			scenarioAlbumService = new ScenarioAlbumService (new ScenarioAlbumDao (), new ScenarioAlbumChapterDao ());
			albumLabelText.text = string.Empty;
			initialized = true;
			
			advertisementStoryPlayerController.Initialize (scenarioAlbumService);
		}
		
		public void Render ()
		{
			if (!initialized) {
				return;
			}

			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction (delegate {
				ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Home);
			});

			// The starting tab is chosen only after the albums have loaded; if the load fails, the
			// error path just hides the indicator and no tab is selected.
			AnSyncRenderAlbumButtons (delegate {
				AnSyncRenderInitialAlbumChapterButtons();
			});
		}
		
		void AnSyncRenderInitialAlbumChapterButtons ()
		{
			// With no albums nothing is selected, even though the monster tab was still added.
			if (albumCells.Count == 0) {
				return;
			}

			// The saved id is taken out here, so it applies to one Render only. Without a saved id
			// the first album tab opens. An id of -1 opens the monster tab. Any other id opens the
			// album whose id matches, and if none matches no tab opens. For example, a saved id of
			// 3 opens the album with id 3.
			var albumId = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<long> (MemoryStorageManager.StorageKey.ScenarioAlbumInitialAlbumId);
			if (albumId.IsDefined ()) {
				var id = albumId.Get ();
				if (id == -1) {
					monsterScenarioAlbumCellController.HandleOnClick ();
				} else {
					foreach (var cell in albumCells) {
						if (cell.Album.id == id) {
							cell.HandleOnClick ();
							break;
						}
					}
				}
			} else {
				albumCells [0].HandleOnClick ();
			}
		}
		
		void OnClickEpisode (ScenarioAlbumChapterCellController chapterCell, ScenarioAlbumEpisodeCellController episodeCell)
		{
			var chapter = chapterCell.Chapter;
			var episode = episodeCell.Episode;
			// Quest and tutorial episodes leave this scene, while an advertisement episode plays
			// in place; any other kind throws.
			var kind = episode.GetKind ();
			switch (kind) {
			case ScenarioAlbumEpisode.Kind.Quest:
				PlayQuestStory (chapter, episode);
				break;
			case ScenarioAlbumEpisode.Kind.Tutorial:
				PlayTutorial (chapter, episode);
				break;
			case ScenarioAlbumEpisode.Kind.Advertisement:
				PlayAdvertisementStory (chapter, episode);
				break;
			default:
				throw new System.InvalidOperationException ();
			}
		}
		
		void PlayAdvertisementStory (ScenarioAlbumChapter chapter, ScenarioAlbumEpisode episode)
		{
			// Fetches the advertisement by the episode's resourceId. On success the global menu is
			// hidden around playback and set back to the ScenarioAlbum layout after it. When
			// playback ends, the home BGM starts only if it is not already playing. The error
			// callback shows a dialog and loads the Title scene. No album id is saved here,
			// because this scene is not left.
			var req = new AdvertisementScenarioApiRequest(episode.resourceId);
			req.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<Advertisement>>(delegate(ApiRequest<ApiDataSimple<Advertisement>> res) {
				var apiResponse = res.GetApiResponse();
				var data = apiResponse.Data;
				var advertisement = data.entry;
				advertisementStoryPlayerController.OnFadeOutBeforePlay = delegate {
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.None);
				};
				advertisementStoryPlayerController.OnFadeOutAfterPlay = delegate {
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.ScenarioAlbum);
				};
				advertisementStoryPlayerController.Play (advertisement, delegate {
					if (!AudioManager.IsPlaying (BGMKey.Home)) {
						AudioManager.PlayForBGMByBGMKey (BGMKey.Home);
					}
				}, false);
			}, delegate {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow ("エラー", "シナリオデータが見つかりませんでした。", delegate {
					ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
				});
				return true;
			}, null);
			req.Send();
		}

		void PlayQuestStory (ScenarioAlbumChapter chapter, ScenarioAlbumEpisode episode)
		{
			// Begin maps to a QuestBegin plan and End to a QuestEnd plan; any other play position
			// throws from the mapping method.
			var storyPlanType = ResourcePlayPosition2StoryPlanType (episode.GetResourcePlayPosition ());
			var storyPlan = new QuestResourceManager.StoryPlan (episode.resourceId, storyPlanType);

			// A scenario that is not found shows the error dialog and goes to the Title scene
			// without saving anything.
			if (!ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.IsScenarioExist(storyPlan)) {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow ("エラー", "シナリオデータが見つかりませんでした。", delegate {
					ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
				});
				return;
			}
			// Everything the story scene and the return trip need is saved before the fade starts,
			// and the scene loads only once the fade finishes.
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<QuestResourceManager.StoryPlan> (MemoryStorageManager.StorageKey.StoryPlan, storyPlan);
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<long> (MemoryStorageManager.StorageKey.StoryPlanBackgroundId, episode.backgroundImageId);
			SaveAlbumIdToReturn (chapter);
			SaveStoryPlayerSettings ();
			// A 0.5 second fade to black, after which BattleStory is loaded.
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut (0.5f, UnityEngine.Color.black, delegate {
				ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.BattleStory);
			});
		}

		void PlayTutorial (ScenarioAlbumChapter chapter, ScenarioAlbumEpisode episode)
		{
			// Only resource ids 1 and 2 are handled, and each leads to its own tutorial scene; any
			// other id throws.
			switch (episode.resourceId) {
			case 1:
				SaveAlbumIdToReturn (chapter);
				SaveStoryPlayerSettings ();
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut (0.5f, UnityEngine.Color.black, delegate {
					ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.TutorialStory1);
				});
				break;
			case 2:
				SaveAlbumIdToReturn (chapter);
				SaveStoryPlayerSettings ();
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut (0.5f, UnityEngine.Color.black, delegate {
					ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.TutorialDate1);
				});
				break;
			default:
				throw new System.InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Stores what AnSyncRenderInitialAlbumChapterButtons and the tab handlers read back on
		/// return: the chapter's album id and the current scroll offset. containerScrollRect must
		/// be set, which is the case once a tab has been opened.
		/// </summary>
		void SaveAlbumIdToReturn (ScenarioAlbumChapter chapter)
		{
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<long> (MemoryStorageManager.StorageKey.ScenarioAlbumInitialAlbumId,
			                                                  chapter.scenarioAlbumId);
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<float> (MemoryStorageManager.StorageKey.ScenarioAlbumInitialVerticalNormalizedPosition,
			                                                  containerScrollRect.verticalNormalizedPosition);
		}

		/// <summary>
		/// Tells the story player to come back to the ScenarioAlbum scene and to enable skipping.
		/// </summary>
		void SaveStoryPlayerSettings ()
		{
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<SceneNames>(MemoryStorageManager.StorageKey.StoryPlanNextScene,
			                                                 SceneNames.ScenarioAlbum);
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<bool>(MemoryStorageManager.StorageKey.StoryPlanSkipActive,
			                                                 true);
		}
		
		QuestResourceManager.StoryPlan.Type ResourcePlayPosition2StoryPlanType (ScenarioAlbumEpisode.ResourcePlayPosition position)
		{
			switch (position) {
			case ScenarioAlbumEpisode.ResourcePlayPosition.Begin:
				return QuestResourceManager.StoryPlan.Type.QuestBegin;
			case ScenarioAlbumEpisode.ResourcePlayPosition.End:
				return QuestResourceManager.StoryPlan.Type.QuestEnd;
			default:
				throw new System.ComponentModel.InvalidEnumArgumentException();
			}
		}
		
		void RenderAlbumLabel (ScenarioAlbum album)
		{
			RenderAlbumLabel (album.title);
		}
		
		void RenderAlbumLabel (string title)
		{
			albumLabelText.text = title;
		}
		
		void AnSyncRenderAlbumButtons (System.Action onSuccess)
		{
			// The old tabs are destroyed and albumCells is reset before the load starts, so a
			// repeated Render does not duplicate tabs. The loading indicator is hidden on both the
			// success and the failure path.
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator ();
			albumCells = new List<ScenarioAlbumCellController>();
			foreach (Transform child in tabsContainer.transform) {
				Destroy (child.gameObject);
			}
			scenarioAlbumService.LoadAlbums (delegate (List<ScenarioAlbum> albums) {
				foreach (var album in albums) {
					var tabInstance = Instantiate (scenarioAlbumCellPrefab);
					tabsContainer.AppendChild (tabInstance, false);
					var cellController = tabInstance.GetComponent<ScenarioAlbumCellController> ();
					cellController.Initialize (album);
					cellController.OnClick = OnClickAlbum;
					cellController.Render ();
					albumCells.Add (cellController);
				}
				// The monster tab is always appended last. Only its OnClick is set, with no
				// Initialize or Render call on it.
				var tabInstanceOfMonster = Instantiate (monsterScenarioAlbumCellPrefab);
				tabsContainer.AppendChild (tabInstanceOfMonster, false);
				monsterScenarioAlbumCellController = tabInstanceOfMonster.GetComponent<MonsterScenarioAlbumCellController> ();
				monsterScenarioAlbumCellController.OnClick = OnClickMonsterAlbum;
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator ();
				onSuccess ();
			}, delegate {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator ();
			});
		}
		
		/// <summary>
		/// The monster list is never reused: each click destroys the current container and builds a
		/// new list at the top, since a normalized position of 1 is the top of a ScrollRect. After
		/// the list renders, a saved scroll offset is restored and a saved monster's detail window
		/// is reopened; both values are taken out of storage.
		/// </summary>
		void OnClickMonsterAlbum (MonsterScenarioAlbumCellController clickedCell)
		{
			foreach (var cell in albumCells) {
				cell.Interactable = true;
			}
			clickedCell.Interactable = false;
			RenderAlbumLabel ("デート＆初ゲット");
			ClearValuesContainer ();
			var instance = GameObject.Instantiate (monsterScenarioAlbumContainerPrefab);
			valuesContainer.AppendChild (instance, false);
			containerScrollRect = instance.GetComponent<ScrollRect> ();
			containerScrollRect.verticalNormalizedPosition = 1;
			monsterScenarioAlbumContainerController = instance.GetComponent<AlbumMonsterListController> ();
			// The handlers are attached to the freshly instantiated list, so each list gets
			// exactly one subscription.
			monsterScenarioAlbumContainerController.OnCellTap += OnClickAlbumMonster;
			monsterScenarioAlbumContainerController.OnFinishRender += () => {
				var verticalNormalizedPosition = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<float> (
					MemoryStorageManager.StorageKey.ScenarioAlbumInitialVerticalNormalizedPosition);
				if (verticalNormalizedPosition.IsDefined()) {
					containerScrollRect.verticalNormalizedPosition = verticalNormalizedPosition.GetOrException (null);
				}
				var initialMonster = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<WrappedUserMonster> (
					MemoryStorageManager.StorageKey.ScenarioAlbumInitialMonster);
				if (initialMonster.IsDefined ()) {
					OnClickAlbumMonster(initialMonster.Get ());
				}
			};
			monsterScenarioAlbumContainerController.Load ();
		}
		
		void OnClickAlbumMonster (AlbumMonsterCellController cellController)
		{
			OnClickAlbumMonster (cellController.WrappedUserMonster);
		}

		void OnClickAlbumMonster (WrappedUserMonster wrappedUserMonster)
		{
			// The window receives the list's current scroll offset together with the monster.
			var windowController = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<MonsterScenarioAlbumDetailWindowController> (monsterScenarioAlbumDetailWindowPrefab);
			windowController.Initialize (wrappedUserMonster, containerScrollRect.verticalNormalizedPosition);
			windowController.Render ();
		}

		/// <summary>
		/// Moving between album tabs reuses one scenario container. It is created again only when
		/// none exists, either on the first album click or after the monster tab cleared it. Each
		/// click scrolls to the top, and after the album renders a saved offset, if present,
		/// replaces it.
		/// </summary>
		void OnClickAlbum (ScenarioAlbumCellController clickedCell)
		{
			foreach (var cell in albumCells) {
				cell.Interactable = true;
			}
			clickedCell.Interactable = false;
			// The monster tab is enabled again, because the monster handler disables it when it is
			// chosen.
			monsterScenarioAlbumCellController.Interactable = true;
			RenderAlbumLabel (clickedCell.Album);
			if (scenarioAlbumContainerController == null) {
				ClearValuesContainer ();
				var instance = GameObject.Instantiate (scenarioAlbumContainerPrefab);
				valuesContainer.AppendChild (instance, false);
				containerScrollRect = instance.GetComponent<ScrollRect> ();
				scenarioAlbumContainerController = instance.GetComponent<ScenarioAlbumContainerController> ();
				scenarioAlbumContainerController.Initialize (scenarioAlbumService);
				scenarioAlbumContainerController.OnClickEpisode = OnClickEpisode;
			}
			containerScrollRect.verticalNormalizedPosition = 1;
			
			scenarioAlbumContainerController.AnSyncRender (clickedCell.Album, delegate {
				var verticalNormalizedPosition = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<float> (
					MemoryStorageManager.StorageKey.ScenarioAlbumInitialVerticalNormalizedPosition);
				if (verticalNormalizedPosition.IsDefined()) {
					containerScrollRect.verticalNormalizedPosition = verticalNormalizedPosition.GetOrException (null);
				}
			});
		}

		/// <summary>
		/// The controller references are cleared together with the destroyed children, so
		/// OnClickAlbum sees null and builds a new container.
		/// </summary>
		void ClearValuesContainer ()
		{
			containerScrollRect = null;
			foreach (Transform child in valuesContainer.transform) {
				Destroy (child.gameObject);
			}
			scenarioAlbumContainerController = null;
			monsterScenarioAlbumContainerController = null;
		}
	}
}
