/*
 * Runs a scripted first-cooking walkthrough on the kitchen screen. Initialize supplies the
 * services and data access objects, and SetKitchenSpaceController supplies the space controller.
 * IsTutorial then decides from saved state whether the walkthrough applies. StartTutorial chains
 * talk scenes, restricted taps on highlighted buttons and per-frame waits into one observable
 * sequence. Some waits depend on state set elsewhere, such as OnExpAnimationFinished or a popup
 * button found by tag. SetCookingRecipe, GetReceiveUserFood and GetReceivedUserKitchen read or
 * rewrite the saved kitchen's first space, and the last step marks the cooking sub-tutorial
 * finished.
 */
namespace Selririx.Moefan.Controllers.Tutorial.Kitchen {
	using UnityEngine;
	using UnityEngine.UI;
	using UniRx;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UniLinq;
	using Managers;
	using Services;
	using Data.Dao;
	using Models.Entities;
	using Utils;
	using Utils.Extensions;
	using Controllers.Kitchen;

	public class TutorialCookingController : TutorialSimpleController {
		
		#region members with Inspector
		/// <summary>
		/// Input blocker shown for the whole walkthrough and hidden again in FinishExplainTutorial.
		/// </summary>
		public GameObject blockGameObject;
		#endregion

		#region members
		private Action onFinishExplainTutorial;
		private bool isFinishExplainTutorial = false;
		private KitchenService kitchenService;
		private UserKitchenDao userKitchenDao;
		private SubTutorialStatusDao subTutorialStatusDao;
		private KitchenTopRecipesController kitchenTopRecipesController;
		private KitchenSpaceController kitchenSpaceController;

		private bool isInitialized = false;
		private bool isExplainTutorialStarted = false;

		/// <summary>
		/// Set only by OnExpAnimationFinished; WaitUntilTutorialReceive loops until it is true, so
		/// the sequence stalls at the receive step unless that callback is called.
		/// </summary>
		private bool expAnimationEnded = false;

		/// <summary>
		/// Assigned by WaitUntilTutorialRecipeCookingStartButtonAvailable, which runs just before
		/// the tap step that reads it.
		/// </summary>
		private Button popupWindowButton1Object;
		#endregion

		#region accessor
		public bool IsInitialized {
			get { return isInitialized; }
		}

		public bool IsExplainTutorialStarted {
			get { return isExplainTutorialStarted; }
		}
		#endregion

		
		public void Initialize(
			KitchenService kitchenService,
			UserKitchenDao userKitchenDao,
			SubTutorialStatusDao subTutorialStatusDao,
			KitchenTopRecipesController kitchenTopRecipesController) {
			
			// Repeat calls are ignored, so the dependencies from the first call stay in place.
			if (this.isInitialized) return;
			
			this.kitchenService = kitchenService;
			this.userKitchenDao = userKitchenDao;
			this.subTutorialStatusDao = subTutorialStatusDao;
			this.kitchenTopRecipesController = kitchenTopRecipesController;
			this.isInitialized = true;
			this.expAnimationEnded = false;
		}

		public void SetKitchenSpaceController(KitchenSpaceController kitchenSpaceController) {
			this.kitchenSpaceController = kitchenSpaceController;
			// IsTutorial reads kitchenSpaceController, so it must be assigned before this check.
			// During the tutorial the countdown is off, and ChangeCookingFinish forces the
			// finished state instead.
			if (IsTutorial()) {
				this.kitchenSpaceController.NeedRemainingTimeCountDown = false;
			}
		}

		public bool IsTutorial() {
			// Once the walkthrough has begun, this returns true whatever the saved state says.
			if (this.isExplainTutorialStarted) return true;
			
			var userKitchen = this.userKitchenDao.LoadOrException();
			var subTutorialStatus = this.subTutorialStatusDao.LoadOrNew();
			var kitchenStatus = this.kitchenSpaceController.GetStatus();
			// True only for an empty space when the player has neither finished this sub-tutorial
			// nor cooked before; any other space status gives false.
			if (kitchenStatus == KitchenSpaceController.KitchenSpaceStatus.Empty) {
				return !subTutorialStatus.finishedCooking && !userKitchen.alreadyCooked;
			}
			return false;
		}

		public void StartTutorial(Action onFinish = null) {
			this.onFinishExplainTutorial = onFinish;
			this.isFinishExplainTutorial = true;
			
			this.blockGameObject.SetActive(true);
			var prefix = "Cooking1";
			
			var startCookingButton = this.kitchenSpaceController.GetStartCookingButton();
			this.isExplainTutorialStarted = true;
			
			// Each SelectMany starts its step only after the previous one completes. The lambdas
			// delay button lookups until their step runs, since the recipe cell and popup button
			// are looked up or waited for later in the sequence.
			Observable.FromCoroutine(() => StartTalk (prefix + "/Explain1"))
				.SelectMany(() => StartLimitedTapLazily(
					() => startCookingButton.gameObject,
					() => startCookingButton,
					c => c.ShowArrowPosition = ArrowPosition.Top))
				.SelectMany(() => StartTalk(prefix+"/Explain2", storyFilter:(story) => {
					// Replaces the recipe-name placeholder in every command with the food name of
					// the tutorial recipe; if no food is found, the text is left unchanged.
					var userKitchen = this.userKitchenDao.LoadOrException();
					var cookingRecipeFood = kitchenService.GetCookingRecipeFood(userKitchen.tutorialCookingRecipeId);
					if (cookingRecipeFood.IsDefined()) {
						foreach (Story.Command command in story.scenario.commands) {
							command.value = command.value.Replace("$$recipeName$$", cookingRecipeFood.Get().name);
						}
					}
					return story;
				}))
				.SelectMany(() => WaitUntilTutorialRecipe1ButtonAvailable())
				.SelectMany(() => StartLimitedTapLazily(
					() => kitchenTopRecipesController.GetFirstRecipeCell().gameObject,
					() => kitchenTopRecipesController.GetFirstRecipeCell(),
					c => c.ShowArrowPosition = ArrowPosition.Bottom))

				.SelectMany(() => StartTalk(prefix+"/Explain3"))
				.SelectMany(() => WaitUntilTutorialRecipeCookingStartButtonAvailable())
				.SelectMany(() => StartLimitedTapLazily(
					() => popupWindowButton1Object.gameObject,
					() => popupWindowButton1Object,
					c => c.ShowArrowPosition = ArrowPosition.Top))
				.SelectMany(() => StartTalk(prefix+"/Explain4"))
				.SelectMany(() => ChangeCookingFinish())
				.SelectMany(() => StartLimitedTapLazily(
					() => kitchenSpaceController.GetRecieveButton().gameObject,
					() => kitchenSpaceController.GetRecieveButton(),
					c => c.ShowArrowPosition = ArrowPosition.Top))
				.SelectMany(() => WaitUntilTutorialReceive())
				.SelectMany(() => StartTalk(prefix+"/Explain5"))
				.SelectMany(() => FinishExplainTutorial())
				.Subscribe()
				.AddTo (this);
		}

		public void SetCookingRecipe(CookingRecipe cookingRecipe) {
			var userKitchen = this.userKitchenDao.LoadOrException();
			var space = userKitchen.spaces.FirstOption().GetOrException();
			space.cookingRecipeId = cookingRecipe.id;
			// For example, requireMinutes 5 gives 300 seconds, counted from the base time set to
			// now.
			space.cookingEndRemainingSeconds = cookingRecipe.requireMinutes * 60;
			space.SetBaseTime(DateTime.Now);
			// Rebuilds the space list, swapping in the edited first space where the ids match and
			// keeping the others.
			List<UserKitchenSpace> newSpaces = new List<UserKitchenSpace>();
			userKitchen.spaces.ForEach(delegate(UserKitchenSpace s) {
				if (s.id == space.id) {
					newSpaces.Add(space);
				} else {
					newSpaces.Add(s);
				}
			});
			userKitchen.spaces = newSpaces;
			this.userKitchenDao.Save(userKitchen);
		}

		public UserFood GetReceiveUserFood() {
			var userKitchen = this.userKitchenDao.LoadOrException();
			var space = userKitchen.spaces.FirstOption().GetOrException();
			var food = kitchenService.GetCookingRecipeFood(space.cookingRecipeId).GetOrException();
			// One unit of the food that the first space's recipe produces.
			var userFood = new UserFood(food.id, 1);
			return userFood;
		}

		/// <summary>
		/// Returns the kitchen as loaded and the new state, which gains the recipe's exp and has
		/// its first space cleared; only the new state is saved.
		/// </summary>
		public Tuple<UserKitchen,UserKitchen> GetReceivedUserKitchen(List<KitchenLevel> kitchenLevels) {
			var original = this.userKitchenDao.LoadOrException();
			var userKitchen = new UserKitchen();

			userKitchen.spaces = original.spaces;
			var space = userKitchen.spaces.FirstOption().GetOrException();
			var cookingRecipe = kitchenService.GetCookingRecipe(space.cookingRecipeId).GetOrException();

			userKitchen.exp = original.exp + cookingRecipe.exp;
			userKitchen.level = original.level;

			// Picks the highest-threshold level at or below the new exp. With thresholds 0, 100
			// and 250 and exp 120, the level at 100 is chosen.
			var level = kitchenLevels.Where(l => l.exp <= userKitchen.exp).OrderBy(l => l.exp).Last();
			if (level == null) {
				level = kitchenLevels.LastOption().GetOrException();
			}
			userKitchen.level = level.level;
			userKitchen.currentLevel = level;
			// List.Find gives null when no level has the next number.
			userKitchen.nextLevel = kitchenLevels.Find(l => l.level == level.level + 1);

			space.cookingRecipeId = 0;
			space.cookingEndRemainingSeconds = 0;
			List<UserKitchenSpace> newSpaces = new List<UserKitchenSpace>();
			userKitchen.spaces.ForEach(delegate(UserKitchenSpace s) {
				if (s.id == space.id) {
					newSpaces.Add(space);
				} else {
					newSpaces.Add(s);
				}
			});
			userKitchen.spaces = newSpaces;
			this.userKitchenDao.Save(userKitchen);
			return new Tuple<UserKitchen,UserKitchen>(original, userKitchen);
		}

		private IEnumerator ChangeCookingFinish() {
			// Plays the completion sound and forces the finished display, so the receive button
			// appears without waiting for the real timer.
			AudioManager.PlayForSE (SEKey.CookingCompleteFood);
			this.kitchenSpaceController.SetForceCookingFninshedMode ();
			yield return null;
		}

		private IEnumerator WaitUntilTutorialRecipe1ButtonAvailable() {
			// Polls once per frame until the recipe list has built its first cell.
			while (this.kitchenTopRecipesController.GetFirstRecipeCell() == null) {
				yield return new WaitForEndOfFrame();
			}
		}

		private IEnumerator WaitUntilTutorialRecipeCookingStartButtonAvailable() {
			while (true) {
				// Polls each frame for the object tagged PopupWindowButton1 and caches its Button
				// for the next tap step.
				var obj = GameObject.FindGameObjectWithTag("PopupWindowButton1");
				if (obj != null) {
					this.popupWindowButton1Object = obj.GetComponent<Button>();
					break;
				}
				yield return new WaitForEndOfFrame();
			}
		}

		

		private IEnumerator WaitUntilTutorialReceive() {
			while (this.expAnimationEnded == false) {
				yield return new WaitForEndOfFrame();
			}
		}

		public void OnExpAnimationFinished() {
			this.expAnimationEnded = true;
		}

		private IEnumerator FinishExplainTutorial() {
			// The caller's callback runs before the sub-tutorial status is saved and the blocker
			// is hidden.
			if (this.onFinishExplainTutorial != null) {
				this.onFinishExplainTutorial();
			}
			this.isFinishExplainTutorial = true;
			var subTutorialStatus = this.subTutorialStatusDao.LoadOrNew();
			subTutorialStatus.finishedCooking = true;
			this.subTutorialStatusDao.Save(subTutorialStatus);
			this.blockGameObject.SetActive(false);
			yield return null;
		}
	}
}
