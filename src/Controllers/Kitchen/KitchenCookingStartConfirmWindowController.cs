/*
 * Builds the window that confirms starting a cooking job. It shows the same dish details and
 * material cells as the recipe confirm window, and it also enables the exec button only in the
 * tutorial or when KitchenService says the current user can cook the recipe. Pressing exec passes
 * the recipe to onExecListener without closing the window. Close and cancel both close the window
 * and remove the back-key action pushed in Initialize.
 */
using UnityEngine;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine.UI;
using Selririx.Moefan.Data.Dao;
using Selririx.Framework;
using System;

namespace Selririx.Moefan.Controllers.Kitchen
{
	public class KitchenCookingStartConfirmWindowController : OverlayWindowContentController
	{
		public GameObject iconAreaGameObject;
		public GameObject recipeMaterialCellAreaGameObject;
		public GameObject recipeMaterialCellPrefab;
		public Text recipeNameText;
		public Text recipeDescriptionText;
		public Text needGoldText;
		public Text ownedGoldText;
		public Text getExpText;
		public Text needTimeText;
		public GameObject execButton;
		public GameObject cancelButton;
		public GameObject foodCellPrefab;

		public Action<CookingRecipe> onExecListener = null;

		private CookingRecipe cookingRecipe;

		private bool isTutorial;

		public void Initialize(
			KitchenService kitchenService,
			UserKitchen userKitchen,
			CookingRecipe cookingRecipe,
			Food food,
			bool isTutorial = false)
		{
			this.cookingRecipe = cookingRecipe;
			this.isTutorial = isTutorial;
			var user = UserDataManager.Instance.CurrentUser;
			// The back key closes the window. OnCloseButton removes this registration again.
			AndroidBackKeyManager.Instance.PushBackKeyAction(() => Close());

			{
				var cell = Instantiate(foodCellPrefab);
				cell.transform.SetParent(iconAreaGameObject.transform, false);

				var controller = cell.GetComponent<FoodCellController>();
				controller.Initialize(food);
			}

			recipeNameText.text = "{0}".Formats(food.name);
			recipeDescriptionText.text = "{0}".Formats(food.description);
			needGoldText.text = "{0}".Formats(cookingRecipe.gold);
			ownedGoldText.text = "{0}".Formats(user.gold);
			getExpText.text = "{0}".Formats(cookingRecipe.exp);
			needTimeText.text = "{0}".Formats(cookingRecipe.RequireTimeString());

			cookingRecipe.materialFoods.ForEach(m =>
			{
				var ownedCount = kitchenService.GetOwnedCountByFoodId(m.id);

				var cell = Instantiate(recipeMaterialCellPrefab);
				cell.gameObject.transform.SetParent(recipeMaterialCellAreaGameObject.transform, false);

				var controller = cell.GetComponent<CookingRecipeMaterialCellController>();
				if (this.isTutorial)
				{
					// In the tutorial, the required count is passed as the owned count too, so
					// each material cell reports owning exactly what is needed whatever the real
					// inventory.
					controller.Initalize(m.id, m.count, m.count);
				}
				else
				{
					controller.Initalize(m.id, m.count, ownedCount);
				}
			});

			// The tutorial always enables the exec button. Outside it, CanCooking decides, checked
			// against the same current user whose gold is shown above.
			if (this.isTutorial)
			{
				var button = execButton.GetComponent<Button>();
				button.interactable = true;
			}
			else if (kitchenService.CanCooking(user, cookingRecipe))
			{
				var button = execButton.GetComponent<Button>();
				button.interactable = true;
			}
			else
			{
				var button = execButton.GetComponent<Button>();
				button.interactable = false;
			}
		}

		public void OnCloseButton()
		{
			Close();
			AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
		}

		public void OnExecButton()
		{
			// Only the listener is called here, and the window stays open. If no listener is set,
			// pressing exec does nothing.
			if (onExecListener != null) onExecListener(cookingRecipe);
		}

		public void OnCancelButton()
		{
			// Cancel runs the same path as close, so it also removes the back-key action.
			OnCloseButton();
		}
	}
}
