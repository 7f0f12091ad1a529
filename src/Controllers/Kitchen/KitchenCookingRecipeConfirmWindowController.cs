/*
 * Shows a read-only confirmation window for one recipe: the dish icon, name, description, gold
 * cost, the user's current gold, the experience gained and the cooking time. It adds one material
 * cell per required material, each showing the needed and owned counts. Opening the window
 * registers a back-key close action, and OnOkButton closes the window and removes that action.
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
	public class KitchenCookingRecipeConfirmWindowController : OverlayWindowContentController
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
		public GameObject foodCellPrefab;

		public Action<CookingRecipe> onExecListener = null;

		private CookingRecipe cookingRecipe;

		public void Initialize(KitchenService kitchenService, UserKitchen userKitchen, CookingRecipe cookingRecipe, Food food)
		{
			this.cookingRecipe = cookingRecipe;
			var user = UserDataManager.Instance.CurrentUser;
			// The Android back key closes this window while it is open. The matching removal
			// happens in OnOkButton.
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
			// Owned gold comes from the current user in UserDataManager, not from the userKitchen
			// argument.
			ownedGoldText.text = "{0}".Formats(user.gold);
			getExpText.text = "{0}".Formats(cookingRecipe.exp);
			needTimeText.text = "{0}".Formats(cookingRecipe.RequireTimeString());

			// This creates one cell for every material in list order. Unlike the list cell, there
			// is no four-slot limit, and the owned count is queried fresh for each material.
			cookingRecipe.materialFoods.ForEach(m =>
			{
				var ownedCount = kitchenService.GetOwnedCountByFoodId(m.id);

				var cell = Instantiate(recipeMaterialCellPrefab);
				cell.gameObject.transform.SetParent(recipeMaterialCellAreaGameObject.transform, false);

				var controller = cell.GetComponent<CookingRecipeMaterialCellController>();
				controller.Initalize(m.id, m.count, ownedCount);
			});
		}

		public void OnOkButton()
		{
			// The window is closed first, and then the back-key action registered in Initialize is
			// removed.
			Close();
			AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
		}
	}
}
