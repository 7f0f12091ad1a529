/*
 * Fills one cell of a cooking-recipe list. It writes the dish name and description, and it picks
 * which of the enable, disable, need-rank and need-gold areas to show: in tutorial mode it skips
 * any status lookup, and otherwise it asks KitchenService for the recipe's status and treats
 * creative and normal lists differently. It then creates the dish icon and up to four material
 * icons, each colored by whether the current user owns enough of that material. Initialize must
 * run before OnTap, because OnTap hands the stored recipe to onTapListener.
 */
using UnityEngine;
using Selririx.Framework;
using UnityEngine.UI;
using System;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Kitchen
{
	public class KitchenCookingRecipeCellController : SelririxMonoBehaviour
	{
		public GameObject iconImageAreaGameObject;

		public Text recipeNameText;

		public Text recipeDescriptionText;

		public GameObject recipeMaterial1IconAreaObject;
		public GameObject recipeMaterial2IconAreaObject;
		public GameObject recipeMaterial3IconAreaObject;
		public GameObject recipeMaterial4IconAreaObject;

		public GameObject enableAreaGameObject;

		public GameObject disableAreaGameObject;

		public GameObject needRankAreaGameObject;

		public GameObject needGoldAreaGameObject;

		public Text needRankText;

		public Image needGoldIconImage;

		public Text needGoldText;

		public Text requiredTimeText;

		public GameObject requiredTimeObject;

		public GameObject foodCellPrefab;

		public GameObject foodWithCountCellPrefab;

		public Action<CookingRecipe> onTapListener;

		/// <summary>
		/// Each channel is 168/255, about 0.66. It dims the name and description of level-locked
		/// recipes, and in creative mode the gold icon and text when materials are short.
		/// </summary>
		private readonly Color grayColor = new Color(168f / 255f, 168f / 255f, 168f / 255f);

		private KitchenService kitchenService;

		private CookingRecipe cookingRecipe;

		private Food food;

		private bool isTutorial;

		/// <summary>
		/// The creative flag only matters outside the tutorial, where it chooses
		/// SetStatusForCreative over SetStatusForRecipes.
		/// </summary>
		public void Initialize(
			KitchenService kitchenService,
			UserKitchen userKitchen,
			CookingRecipe cookingRecipe,
			Food food,
			bool creative,
			bool isTutorial = false)
		{
			this.kitchenService = kitchenService;
			this.cookingRecipe = cookingRecipe;
			this.food = food;
			this.isTutorial = isTutorial;

			recipeNameText.text = "{0}".Formats(food.name);
			recipeDescriptionText.text = "{0}".Formats(food.description);
			// The texts are reset to white before the status setters run, because those setters
			// may switch them to gray. Running these lines afterwards would undo the gray.
			recipeNameText.color = Color.white;
			recipeDescriptionText.color = Color.white;

			// This starts as Enable so that the tutorial path, which never asks the service, still
			// passes Enable to SetIconImage and gets an enabled icon.
			var cookingRecipeStatus = KitchenService.CookingRecipeStatus.Enable;

			if (isTutorial)
			{
				SetStatusForTutorial();
			}
			else
			{
				cookingRecipeStatus = kitchenService.GetCookingRecipeStatus(
					UserDataManager.Instance.CurrentUser,
					this.cookingRecipe);

				if (creative)
				{
					SetStatusForCreative(cookingRecipeStatus);
				}
				else
				{
					SetStatusForRecipes(cookingRecipeStatus);
				}
			}

			// The gold amount is written on every path, even when a status setter has hidden the
			// need-gold area.
			needGoldText.text = "{0}".Formats(this.cookingRecipe.gold);

			SetIconImage(cookingRecipeStatus);

			// Every material is passed in, but SetMaterialIcon only places indexes 0 to 3, so any
			// fifth or later material gets no icon.
			for (var i = 0; i < this.cookingRecipe.materialFoods.Count; i++)
			{
				var materialFood = this.cookingRecipe.materialFoods[i];
				SetMaterialIcon(i, materialFood);
			}
		}

		/// <summary>
		/// In the tutorial the cell always shows the enabled area with its gold cost and hides the
		/// cooking time, whatever the user's real rank or materials.
		/// </summary>
		private void SetStatusForTutorial()
		{
			enableAreaGameObject.SetActive(true);
			disableAreaGameObject.SetActive(false);
			needRankAreaGameObject.SetActive(false);
			needGoldAreaGameObject.SetActive(true);

			requiredTimeObject.SetActive(false);
		}

		/// <summary>レシピ一覧用</summary>
		private void SetStatusForRecipes(KitchenService.CookingRecipeStatus cookingRecipeStatus)
		{
			// The recipe list only tells DisableByLevel apart. Every other status, including
			// Enable and DisableByMaterial, hides both the enable and disable areas and shows the
			// gold cost and cooking time.
			if (cookingRecipeStatus == KitchenService.CookingRecipeStatus.DisableByLevel)
			{
				enableAreaGameObject.SetActive(false);
				disableAreaGameObject.SetActive(false);
				needRankAreaGameObject.SetActive(true);
				needGoldAreaGameObject.SetActive(false);

				needRankText.text = "{0}".Formats(cookingRecipe.conditionKitchenLevel);
				recipeNameText.color = grayColor;
				recipeDescriptionText.color = grayColor;

				requiredTimeObject.SetActive(false);
			}
			else
			{
				enableAreaGameObject.SetActive(false);
				disableAreaGameObject.SetActive(false);
				needRankAreaGameObject.SetActive(false);
				needGoldAreaGameObject.SetActive(true);

				requiredTimeObject.SetActive(true);
				requiredTimeText.text = "{0}".Formats(cookingRecipe.RequireTimeString());
			}
		}

		/// <summary>
		/// In creative mode the cooking time is hidden for every status.
		/// </summary>
		private void SetStatusForCreative(KitchenService.CookingRecipeStatus cookingRecipeStatus)
		{
			requiredTimeObject.SetActive(false);

			switch (cookingRecipeStatus)
			{
				case KitchenService.CookingRecipeStatus.Enable:
					enableAreaGameObject.SetActive(true);
					disableAreaGameObject.SetActive(false);
					needRankAreaGameObject.SetActive(false);
					needGoldAreaGameObject.SetActive(true);

					break;

				case KitchenService.CookingRecipeStatus.DisableByLevel:
					enableAreaGameObject.SetActive(false);
					disableAreaGameObject.SetActive(false);
					needRankAreaGameObject.SetActive(true);
					needGoldAreaGameObject.SetActive(false);

					needRankText.text = "{0}".Formats(cookingRecipe.conditionKitchenLevel);

					recipeNameText.color = grayColor;
					recipeDescriptionText.color = grayColor;

					break;

				default:
					enableAreaGameObject.SetActive(false);
					disableAreaGameObject.SetActive(true);
					needRankAreaGameObject.SetActive(false);
					needGoldAreaGameObject.SetActive(true);

					// Apart from Enable and DisableByLevel, only DisableByMaterial dims the gold.
					// Any other status sets the gold icon and text back to white explicitly, since
					// Initialize never resets their colors.
					if (cookingRecipeStatus == KitchenService.CookingRecipeStatus.DisableByMaterial)
					{
						needGoldIconImage.color = grayColor;
						needGoldText.color = grayColor;
					}
					else
					{
						needGoldIconImage.color = Color.white;
						needGoldText.color = Color.white;
					}

					break;
			}
		}

		public void OnTap()
		{
			// With no listener attached, a tap does nothing.
			if (onTapListener != null) onTapListener(cookingRecipe);
		}

		private void SetIconImage(KitchenService.CookingRecipeStatus cookingRecipeStatus)
		{
			var cell = Instantiate(foodCellPrefab);
			// Passing false keeps the prefab's local position and scale under the new parent, so
			// the icon fits its slot instead of keeping its world placement.
			cell.transform.SetParent(iconImageAreaGameObject.transform, false);

			var controller = cell.GetComponent<FoodCellController>();

			controller.Initialize(food);

			// Only an exact Enable status gets the enabled color. Every disabled status, and the
			// tutorial's default Enable status aside, is drawn in the disabled color.
			if (cookingRecipeStatus == KitchenService.CookingRecipeStatus.Enable)
			{
				controller.SetEnableColor();
			}
			else
			{
				controller.SetDisableColor();
			}
		}

		private void SetMaterialIcon(int index, MaterialFood food)
		{
			GameObject parentObject = null;

			// Index 0 maps to slot 1 and so on up to index 3. Any other index leaves parentObject
			// null, and the material is skipped.
			if (index == 0) parentObject = recipeMaterial1IconAreaObject;
			else if (index == 1) parentObject = recipeMaterial2IconAreaObject;
			else if (index == 2) parentObject = recipeMaterial3IconAreaObject;
			else if (index == 3) parentObject = recipeMaterial4IconAreaObject;

			if (parentObject != null)
			{
				var cell = Instantiate(foodWithCountCellPrefab);
				cell.transform.SetParent(parentObject.transform, false);
				var controller = cell.GetComponent<FoodWithCountCellController>();

				// In this method, food is the MaterialFood parameter, which hides the field of the
				// same name.
				controller.Initialize(food.id);
				controller.SetCount(food.count, true);

				if (isTutorial)
				{
					controller.SetEnableColor();
					controller.SetEnableTextColor();
				}
				else
				{
					var ownedCount = kitchenService.GetOwnedCountByFoodId(food.id);

					// The icon is enabled only if the user owns at least the required count. For
					// example, if the recipe needs 3 and the user owns 2, the icon and count are
					// disabled; owning 3 or more enables them.
					if (ownedCount >= food.count)
					{
						controller.SetEnableColor();
						controller.SetEnableTextColor();
					}
					else
					{
						controller.SetDisableColor();
						controller.SetDisableTextColor();
					}
				}
			}
		}
	}
}
