// Kitchen scene root, missing from the first commit: joins the pots, the recipe list, the level gauge and the cooking
// tutorial with KitchenService, as those parts and the service expect of their caller.
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Controllers.Tutorial.Kitchen;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Kitchen
{
	/// <summary>
	/// 厨房画面のステージコントローラ
	/// </summary>
	public class KitchenStageController : SelririxMonoBehaviour
	{
		public GameObject kitchenSpacePrefab;
		public GameObject kitchenSpacesContainer;
		public GameObject kitchenTopRecipesPrefab;
		public GameObject kitchenTopRecipesContainer;
		public KitchenLevelController kitchenLevelController;
		public TutorialCookingController tutorialCookingController;
		public GameObject cookingSkipConfirmWindowPrefab;
		public GameObject kitchenSpaceExtendConfirmWindowPrefab;
		public GameObject gotFoodsOverlayWindowPrefab;

		private KitchenService kitchenService;
		/// <summary>
		/// These DAOs are shared with the service and the tutorial, so every part reads the same
		/// kitchen data.
		/// </summary>
		private UserKitchenDao userKitchenDao = new UserKitchenDao();
		private KitchenLevelDao kitchenLevelDao = new KitchenLevelDao();
		private Configuration configuration;
		private KitchenTopRecipesController kitchenTopRecipesController;
		/// <summary>
		/// One controller per space, built on the first Render and reused afterwards; index i holds
		/// space number i + 1.
		/// </summary>
		private List<KitchenSpaceController> kitchenSpaceControllers = new List<KitchenSpaceController>();

		void Start()
		{
			GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.Restaurant);
			AndroidBackKeyManager.Instance.PushBackKeyAction(OnTapReturnButton);
			// The configuration must be loaded before any Render, because RenderSpaces loops up to
			// maxKitchenSpaceNumber.
			configuration = new ConfigurationDao().LoadOrException();
			kitchenService = new KitchenService(new CookingRecipeDao(), new FoodDao(), userKitchenDao, new UserFoodDao(),
				new MissionReadService(new UserMissionConfigService(new UserMissionConfigDao()), new MissionService(new MissionSetLoopDao())));
			kitchenLevelController.Initialize(kitchenLevelDao);
			var recipes = Instantiate(kitchenTopRecipesPrefab);
			recipes.transform.SetParent(kitchenTopRecipesContainer.transform, false);
			kitchenTopRecipesController = recipes.GetComponent<KitchenTopRecipesController>();
			// After cooking starts, the recipe list slides away and the pots are redrawn.
			kitchenTopRecipesController.onCookingStartListener = () =>
			{
				kitchenTopRecipesController.Move(false);
				Render();
			};
			kitchenService.UpdateData(() =>
			{
				// Render runs first so that kitchenSpaceControllers[0] exists before the tutorial
				// is bound to it.
				Render();
				// 調理チュートリアルは最初の鍋で行う
				tutorialCookingController.Initialize(kitchenService, userKitchenDao, new SubTutorialStatusDao(), kitchenTopRecipesController);
				tutorialCookingController.SetKitchenSpaceController(kitchenSpaceControllers[0]);
				if (tutorialCookingController.IsTutorial())
				{
					// 説明の終わりで厨房をサーバーから読み直して開き直す（チュートリアルの料理は端末内のみ）
					tutorialCookingController.StartTutorial(() =>
					{
						// The update is reserved before the scene reloads.
						KitchenService.ReserveUpdate();
						SceneManager.Instance.Load(SceneNames.Kitchen);
					});
				}
			});
		}

		/// <summary>
		/// 厨房レベルと鍋を描画する
		/// </summary>
		void Render()
		{
			// The kitchen is reloaded from the DAO on every render, so the latest saved state is
			// shown.
			var userKitchen = userKitchenDao.LoadOrException();
			kitchenLevelController.Render(userKitchen);
			RenderSpaces(userKitchen);
		}

		void RenderSpaces(UserKitchen userKitchen)
		{
			for (var i = 0; i < configuration.maxKitchenSpaceNumber; i++)
			{
				// Controllers are only created when missing. For example, with a maximum of 3, the
				// first render creates three and later renders reuse them.
				if (kitchenSpaceControllers.Count <= i)
				{
					var go = Instantiate(kitchenSpacePrefab);
					go.transform.SetParent(kitchenSpacesContainer.transform, false);
					var controller = go.GetComponent<KitchenSpaceController>();
					controller.onTapButton = OnTapSpace;
					kitchenSpaceControllers.Add(controller);
				}
				var spaceNumber = i + 1;
				// The option is None when userKitchen has no space with that number, and it is
				// passed on as is.
				kitchenSpaceControllers[i].Initilaize(configuration, kitchenService, userKitchen.spaces.FindOption(s => s.spaceNumber == spaceNumber),
					() => AudioManager.PlayForSE(SEKey.CookingCompleteFood));
			}
		}

		/// <summary>
		/// 鍋の状態に応じた処理
		/// </summary>
		void OnTapSpace(KitchenSpaceController.KitchenSpaceStatus status, Option<UserKitchenSpace> maybeSpace)
		{
			// Only Locked leaves maybeSpace unread; the other three cases call Get on it. Statuses
			// not listed do nothing.
			switch (status)
			{
				case KitchenSpaceController.KitchenSpaceStatus.Locked:
					ExtendSpace();
					break;
				case KitchenSpaceController.KitchenSpaceStatus.Empty:
					kitchenTopRecipesController.InitializeForCreative(kitchenService, userKitchenDao.LoadOrException(), tutorialCookingController, maybeSpace.Get());
					kitchenTopRecipesController.Move(true);
					break;
				case KitchenSpaceController.KitchenSpaceStatus.CookingStarted:
					// The remaining time is fetched before the skip window opens, so the shown
					// price comes from the server reply.
					kitchenService.GetCookingRemainingTime(maybeSpace.Get().id, remaining => SkipCooking(maybeSpace.Get().id, remaining));
					break;
				case KitchenSpaceController.KitchenSpaceStatus.CookingFinished:
					Receive(maybeSpace.Get());
					break;
			}
		}

		void ExtendSpace()
		{
			var openedCount = kitchenService.GetOpenedSpaceCount();
			// With exactly one space opened, spaceReleaseOneNeedStone is charged; any other count
			// charges spaceReleaseTwoNeedStone.
			var needCount = openedCount == 1 ? configuration.spaceReleaseOneNeedStone : configuration.spaceReleaseTwoNeedStone;
			var window = GlobalMenuManager.Instance.OpenOverlay<KitchenSpaceExtendConfirmWindowController>(kitchenSpaceExtendConfirmWindowPrefab);
			// The extension runs only when the window confirms; on success the window closes and
			// the kitchen redraws.
			window.Initialize(needCount, openedCount, () => kitchenService.ExtendKitchenSpace(needCount, configuration.maxKitchenSpaceNumber, () =>
			{
				window.OnCloseButton();
				Render();
			}));
		}

		void SkipCooking(long userKitchenSpaceId, CookingRemainingTime remaining)
		{
			// 残り時間の取得で調理が終わっていれば完成表示にする
			var space = userKitchenDao.LoadOrException().spaces.Find(s => s.id == userKitchenSpaceId);
			// Zero or negative seconds means cooking has already finished, so the pot is redrawn
			// instead of offering a skip.
			if (remaining.cookingEndRemainingSeconds <= 0)
			{
				Render();
				return;
			}
			// Both lookups throw when the recipe or its food is missing.
			var recipe = kitchenService.GetCookingRecipe(space.cookingRecipeId).GetOrException();
			var food = kitchenService.GetCookingRecipeFood(space.cookingRecipeId).GetOrException();
			var window = GlobalMenuManager.Instance.OpenOverlay<CookingSkipConfirmWindowController>(cookingSkipConfirmWindowPrefab);
			window.Initialize(space, recipe, food, remaining.needStone, () => kitchenService.SkipCooking(userKitchenSpaceId, () =>
			{
				// After a successful skip the window closes before the redraw.
				window.OnCloseButton();
				Render();
			}));
		}

		void Receive(UserKitchenSpace space)
		{
			// チュートリアル中の料理はサーバーに無いので端末内で受け取る
			if (tutorialCookingController.IsExplainTutorialStarted)
			{
				var food = tutorialCookingController.GetReceiveUserFood();
				var kitchens = tutorialCookingController.GetReceivedUserKitchen(kitchenLevelDao.SelectAll());
				// Item1 is the kitchen before and Item2 the kitchen after, and the tutorial is
				// told when the experience animation ends.
				ShowReceived(kitchens.Item1, kitchens.Item2, food, tutorialCookingController.OnExpAnimationFinished);
				return;
			}
			// The server path passes no onFinish.
			kitchenService.Receive(space.id, (before, after, food) => ShowReceived(before, after, food, null));
		}

		void ShowReceived(UserKitchen before, UserKitchen after, UserFood receivedFood, Action onFinish)
		{
			// The pots show the after state at once, while the level gauge animates from before to
			// after.
			RenderSpaces(after);
			kitchenLevelController.RenderAnimation(before, after, level =>
			{
				// Each level-up pauses the animation, and closing the dialog resumes it.
				kitchenLevelController.PauseAnimation();
				GlobalMenuManager.Instance.OpenDialogPopupWindow("厨房レベルアップ", "厨房レベルが{0}になりました。".Formats(level.level), kitchenLevelController.ResumeAnimation);
			}, () =>
			{
				if (onFinish != null)
				{
					// onFinish runs before the food window opens.
					onFinish();
				}
				var window = GlobalMenuManager.Instance.OpenOverlay<GotFoodsOverlayWindowController>(gotFoodsOverlayWindowPrefab);
				var food = new FoodDao().FindById(receivedFood.foodId).GetOrException();
				// The window always lists exactly one unit of the received food, whatever count
				// receivedFood holds.
				window.Initialize("{0}が完成しました。".Formats(food.name), new List<UserFood> { new UserFood(receivedFood.foodId, 1) }, () => window.Close());
				window.Open();
			});
		}

		/// <summary>
		/// レシピ一覧を開く
		/// </summary>
		public void OnTapRecipesButton()
		{
			// Opens the same panel in recipe-list mode, without a target space, unlike the Empty
			// case of OnTapSpace.
			kitchenTopRecipesController.InitializeForRecipes(kitchenService, userKitchenDao.LoadOrException(), tutorialCookingController);
			kitchenTopRecipesController.Move(true);
		}

		/// <summary>
		/// レシピ一覧を閉じる
		/// </summary>
		public void OnTapRecipesCloseButton()
		{
			kitchenTopRecipesController.Move(false);
		}

		/// <summary>
		/// ホームへ戻る
		/// </summary>
		public void OnTapReturnButton()
		{
			// Also used as the back key action registered in Start.
			SceneManager.Instance.Load(SceneNames.Home);
		}
	}
}
