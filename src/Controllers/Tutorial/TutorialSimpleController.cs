/*
 * Base for tutorial controllers: it supplies coroutine steps that play a tutorial story, show
 * overlays that limit taps to one target or frame a rectangle, and finish the tutorial by updating
 * the user's stage and loading a scene. Subclasses chain these steps. StartTalk and
 * StartLimitedTap wait until the player or overlay signals completion. The frame and overlay steps
 * return after one frame and leave their created objects in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Selririx.Moefan.Controllers.Tutorial;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Models.Entities;
using System;
using Selririx.Moefan.Controllers.Common.GlobalMenu;

namespace Selririx.Moefan.Controllers.Tutorial {
	public class TutorialSimpleController : SelririxMonoBehaviour
	{
		public GameObject storyPlayerPrefab;
		public GameObject limitedTapOverlayPrefab;
		public GameObject emphaticFrameOverlayPrefab;

		/// <summary>
		/// Camera depths order the tutorial layers, since a higher depth renders on top: global
		/// menu 99, story player 100, limited-tap overlay 101, emphatic frame 102.
		/// </summary>
		protected readonly int globalMenuCameraDepth = 99;
		protected readonly int storyPlayerCameraDepth = 100;
		protected readonly int limitedTapCameraDepth = 101;
		protected readonly int emphaticCameraDepth = 102;

		GlobalMenuTutorialContainer _container;
		/// <summary>
		/// Fetched from the GlobalMenuManager on first access and cached; because of ??, a null
		/// result is fetched again on the next access.
		/// </summary>
		protected GlobalMenuTutorialContainer container {
			get {
				return _container ?? (_container = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.GetGlobalMenuTutorialContainer());
			}
		}
		bool storyPlayerSkipButtonActive;
		protected bool StoryPlayerSkipButtonActive {
			get {
				return storyPlayerSkipButtonActive;
			}
			set {
				storyPlayerSkipButtonActive = value;
			}
		}

		protected IEnumerator Init() { yield return null; }

		/// <summary>
		/// Loads the story, optionally transforms it with storyFilter, and plays it in a new child
		/// story player, yielding each frame until the finish callback fires. Teardown happens only
		/// when willBeDestroyed is true. Then destroy true removes the player object, and false
		/// hides it and fades out its UI, deactivating the UI once the fade ends.
		/// </summary>
		protected IEnumerator StartTalk(string storyPath, bool willBeDestroyed = true, Action<Story.Command> nextCommandAction = null, Func<Story, Story> storyFilter = null, bool destroy = true) {
			var isFinished = false;
			var story = ApplicationSelririxMonoBehaviour<TutorialResourceManager>.Instance.LoadStory(storyPath);

			if (storyFilter != null) {
				story = storyFilter(story);
			}

			var storyPlayerController = InstantiateAsChild(storyPlayerPrefab).GetComponent<StoryPlayerController>();
			storyPlayerController.Initialize(story, new Vector3(-2000f, 0f, 0f), (float)storyPlayerCameraDepth);
			// Skip-button visibility is read from StoryPlayerSkipButtonActive here, so subclasses
			// must set that property before calling StartTalk.
			storyPlayerController.TurnSkipButton(StoryPlayerSkipButtonActive);
			storyPlayerController.Play(() => {
				isFinished = true;
			}, nextCommandAction);
			while (!isFinished) {
				yield return new WaitForEndOfFrame();
			}

			if (willBeDestroyed) {
				if (destroy) {
					GameObject.Destroy(storyPlayerController.gameObject);	
				} else {
					storyPlayerController.SetDisplay(false, false);
					storyPlayerController.FadeOutUI(() => {
						storyPlayerController.SetUIActive(false);
					});
				}
			}
		}

		/// <summary>
		/// Shows a limited-tap overlay on the target and waits until its onClose event fires.
		/// Without onInitialize, the defaults are a black board, a bottom arrow and passing the
		/// click through to the original button. With it, the callback alone configures these
		/// settings.
		/// </summary>
		protected IEnumerator StartLimitedTap(GameObject gameObject, Button button, Action<LimitedTapOverlayController> onInitialize = null) {
			var isFinished = false;
			var controller = GameObject.Instantiate(limitedTapOverlayPrefab).GetComponent<LimitedTapOverlayController>();

			if (onInitialize != null) {
				onInitialize(controller);
			} else {
				controller.ShowBlackBoard                = true;
				controller.ShowArrowPosition             = ArrowPosition.Bottom;
				controller.CanInvokeOriginalButtonClick  = true;
			}

			// The handler is attached before Show, so a close raised during Show still ends the
			// wait.
			controller.onClose += ()=> isFinished = true;
			controller.SetCameraDepth(limitedTapCameraDepth);
			controller.Show(gameObject.gameObject, button);
			while (!isFinished) {
				yield return new WaitForEndOfFrame();
			}		
		}

		/// <summary>
		/// The target and button are resolved only when the coroutine first advances, so objects
		/// created by earlier chained steps can be found; every value of StartLimitedTap is then
		/// forwarded.
		/// </summary>
		protected IEnumerator StartLimitedTapLazily(Func<GameObject> gameObject, Func<Button> button, Action<LimitedTapOverlayController> onInitialize = null) {
			var e = StartLimitedTap(gameObject(), button(), onInitialize);
			while (e.MoveNext()) {
				yield return e.Current;
			}
		}

		/// <summary>
		/// Shows a highlight frame around rect at the emphatic depth, runs onShowAfter, and
		/// finishes after one frame. This method keeps no reference that would close the frame
		/// later.
		/// </summary>
		protected IEnumerator StartEmphaticFrame(RectTransform rect, Action<EmphaticFrameController> onShowAfter = null) {
			var controller = GameObject.Instantiate(emphaticFrameOverlayPrefab).GetComponent<EmphaticFrameController>();
			controller.SetCameraDepth(emphaticCameraDepth);
			controller.Show(rect, false);

			if (onShowAfter != null) {
				onShowAfter(controller);
			}

			yield return null;
		}

		/// <summary>
		/// Uses the same deferred lookup as StartLimitedTapLazily, applied to the highlighted
		/// rectangle.
		/// </summary>
		protected IEnumerator StartEmphaticFrameLazily(Func<RectTransform> rect, Action<EmphaticFrameController> onShowAfter = null) {
			var e = StartEmphaticFrame(rect(), onShowAfter);
			while (e.MoveNext()) {
				yield return e.Current;
			}
		}

		/// <summary>
		/// Shows a black overlay with no arrow that does not pass clicks to the original button, at
		/// camera depth 0. It returns after one frame without waiting for a close.
		/// </summary>
		protected IEnumerator StartOverlay(Func<GameObject> gameObject, Action<LimitedTapOverlayController> onShowAfter = null) {
			var controller = GameObject.Instantiate(limitedTapOverlayPrefab).GetComponent<LimitedTapOverlayController>();
			controller.ShowBlackBoard                = true;
			controller.ShowArrowPosition             = ArrowPosition.None;
			controller.CanInvokeOriginalButtonClick  = false;
			controller.SetCameraDepth(0);
			controller.Show(gameObject());

			if (onShowAfter != null) {
				onShowAfter(controller);
			}

			yield return null;
		}

		/// <summary>
		/// Matches the other overload, but it takes the target and button directly and also
		/// disables the overlay's close button.
		/// </summary>
		protected IEnumerator StartOverlay(GameObject gameObject, Button button, Action<LimitedTapOverlayController> onShowAfter = null) {
			var controller = GameObject.Instantiate(limitedTapOverlayPrefab).GetComponent<LimitedTapOverlayController>();
			controller.ShowBlackBoard                = true;
			controller.ShowArrowPosition             = ArrowPosition.None;
			controller.CanInvokeOriginalButtonClick  = false;
			controller.SetCameraDepth(0);
			controller.Show(gameObject, button);
			controller.SetCloseButtonDisable();

			if (onShowAfter != null) {
				onShowAfter(controller);
			}

			yield return null;
		}

		/// <summary>
		/// Coroutine wrapper so GoEnd can be chained; the scene load is requested before the single
		/// yield.
		/// </summary>
		protected IEnumerator StartEnd(User.TutorialStatus newStage, SceneNames nextScene) {
			GoEnd(newStage, nextScene);
			yield return null;
		}

		protected void GoEnd(User.TutorialStatus newStage, SceneNames nextScene) {
			// A user whose status is already Clear keeps it, so replaying a tutorial cannot move
			// the stage back; the next scene loads in either case.
			if (ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.tutorialStatus != User.TutorialStatus.Clear) {
				ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.UpdateTutorialStatus(newStage);
			}
			ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.SceneManager>.Instance.Load(nextScene);
		}
	}
}
