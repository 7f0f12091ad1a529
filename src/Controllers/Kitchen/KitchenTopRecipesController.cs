/*
 * Drives the kitchen recipe list, where recipes are grouped into up to three rarity tabs for
 * rarity 1–2, rarity 3 and rarity 4. Each public initializer stores the services and the kitchen,
 * works out the highest tab the player may open and the tab to select, then draws the tabs and the
 * recipe cells. A tab tap changes the selection, saves it in MemoryStorageManager and redraws.
 * Tapping a cell opens a confirm overlay whose exec listener leads to OnCreateCookingRecipe.
 * During the tutorial only the tutorial recipe is listed, and confirming hands it to the tutorial
 * controller instead of asking KitchenService to cook.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Tutorial.Kitchen;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Kitchen
{
    public class KitchenTopRecipesController : SelririxMonoBehaviour
    {
		public GameObject recipeContentsGameObject;
		public GameObject recipeContentPrefab;
        public GameObject cookingStartConfirmWindowPrefab;
        public GameObject cookingRecipeConfirmWindowPrefab;

		public List<SelectTabController> rankTabGameObjects;

		// 料理開始後に呼ばれるコールバック
		public Action onCookingStartListener;

		private UserKitchen userKitchen;
		private KitchenService kitchenService;
		private UserKitchenSpace selectedUserKitchenSpace;
		private bool creative;
		private int selectedFoodRankMaxTabIndex;
		private int selectedFoodRankTabIndex;

		/// <summary>
		/// Holds the cells currently shown; ResetList destroys them all and rebuilds the list, and
		/// GetFirstRecipeCell reads its first entry.
		/// </summary>
		private List<KitchenCookingRecipeCellController> kitchenCookingRecipeCellControllerList;

		private KitchenCookingStartConfirmWindowController kitchenCookingStartConfirmWindowController;
        private KitchenCookingRecipeConfirmWindowController kitchenCookingRecipeConfirmWindowController;
		private TutorialCookingController tutorialCookingController;

		public void Awake()
		{
			// Created here so that ResetList's destroy loop has a list to walk, even on the first
			// draw.
			kitchenCookingRecipeCellControllerList = new List<KitchenCookingRecipeCellController>();
		}

		public void Start()
		{
			selectedFoodRankTabIndex = 0;

			kitchenCookingStartConfirmWindowController = null;
		}

		public void Move(bool isIn)
		{
			var tweenPlayer = GetComponent<BasicTweenPlayer>();
			// Any running tween is stopped before the next one plays, so "In" and "RightOut" never
			// run at the same time.
			if (isIn)
			{
				tweenPlayer.StopCurrent();
				tweenPlayer.Play("In", null);
			}
			else
			{
				tweenPlayer.StopCurrent();
				tweenPlayer.Play("RightOut", null);
			}
		}

		public void InitializeForRecipes(KitchenService kitchenService, UserKitchen userKitchen, TutorialCookingController tutorialCookingController)
		{
			Initialize(kitchenService, userKitchen, tutorialCookingController, null, false);
		}

		public void InitializeForCreative(KitchenService kitchenService, UserKitchen userKitchen, TutorialCookingController tutorialCookingController, UserKitchenSpace selectedUserKitchenSpace)
		{
			Initialize(kitchenService, userKitchen, tutorialCookingController, selectedUserKitchenSpace, true);
		}

		/// <summary>
		/// Shared by both initializers. creative decides which confirm window OnTapRecipe opens,
		/// and selectedUserKitchenSpace is the space passed to MakeRecipe. Every field must be set
		/// before ResetTabs and ResetList run at the end, since both read them.
		/// </summary>
		private void Initialize(KitchenService kitchenService, UserKitchen userKitchen, TutorialCookingController tutorialCookingController, UserKitchenSpace selectedUserKitchenSpace, bool creative)
		{
			this.kitchenService = kitchenService;
			this.userKitchen = userKitchen;
			this.selectedUserKitchenSpace = selectedUserKitchenSpace;
			this.tutorialCookingController = tutorialCookingController;
			this.creative = creative;
			
			var allCookingRecipeList = kitchenService.FindAllCookingRecipe();
			// ※ 取得できるレシピのみで判断（実際にはマスタ（CookingRecipe）ではこの段階では料理は取得できるか判断できない）
			if (tutorialCookingController.IsTutorial())
			{
				// チュートリアルで取得できるレシピは OPEN ランク

				// 現在の MAX ランクは料理から判断
				var selectedFood = kitchenService.GetCookingRecipeFood(userKitchen.tutorialCookingRecipeId).GetOrException(null);
				// In the tutorial the selected tab is the tab of the tutorial recipe's food, and
				// the maximum equals it, so exactly one tab is shown; this index is not saved to
				// memory storage.
				selectedFoodRankTabIndex = GetIndexByRarity(selectedFood.rarity);

				// タブ表示のレアリティ（index）
				selectedFoodRankMaxTabIndex = selectedFoodRankTabIndex;
			}
			else
			{
				// 通常レシピ取得 ( UNLOCK = 「？」表示までの解放 )
				var visibleConditionKitchenLevel = GetVisibleConditionKitchenLevel();

                // Collects the distinct rarities of recipes whose unlock level is within the
                // visible level. Recipes beyond that level count as rarity 1, which maps to tab 0,
                // so they never raise the maximum. Example: visible rarities 2 and 3 plus one
                // hidden recipe give {2, 3, 1}; the max is 3, which is tab index 1.
                var rarityList =
                    allCookingRecipeList.Map(r =>
                    {
                        if (r.conditionKitchenLevel <= visibleConditionKitchenLevel)
                        {
                            var food = kitchenService.GetCookingRecipeFood(r.id).GetOrException(null);
                            return food.rarity;
                        }

                        // 表示対象外は R1 として扱う
                        return 1;
                    }).Distinct().ToList();
                // Empty only when there are no recipes at all.
                if (rarityList.IsEmpty())
                {
                    // R1-2 のみ
                    selectedFoodRankMaxTabIndex = 0;
                }
                else
                {
                    // 現在の MAX ランクを料理から判断
                    var max = rarityList.Max();
                    selectedFoodRankMaxTabIndex = GetIndexByRarity(max);
                }

				// タブ選択
				var selectedTabRank = MemoryStorageManager.Instance.Load<int>(MemoryStorageManager.StorageKey.KitchenRecipeSelectedTabRank);
				// A tab saved on an earlier visit is reused; otherwise tab 0 is chosen and saved.
				if (selectedTabRank.IsDefined())
				{
					// 保存タブ
					selectedFoodRankTabIndex = selectedTabRank.Get();
				}
				else
				{
					// デフォルトタブ（R1-2）
					selectedFoodRankTabIndex = 0;
					SaveSelectedFoodRankTabIndex();
				}
			}

			// 解放ランクより上位タブが選択されている
			if (selectedFoodRankTabIndex > selectedFoodRankMaxTabIndex)
			{
				// Clamps a saved or tutorial index that exceeds the unlocked maximum; for example,
				// saved 2 with maximum 1 gives 1. The clamped value is not written back to
				// storage.
				selectedFoodRankTabIndex = selectedFoodRankMaxTabIndex;
			}

			ResetTabs();

			ResetList();
        }

        private void SaveSelectedFoodRankTabIndex()
        {
            // ランクタブ選択状態をメモリに保存
            MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.KitchenRecipeSelectedTabRank, selectedFoodRankTabIndex);
        }

		/// <summary>
		/// メニュータブ区分更新
		/// </summary>
		private void ResetTabs()
		{
			// 解放ランクより上位のタブを非表示
			for (var i = rankTabGameObjects.Count - 1; i > selectedFoodRankMaxTabIndex; i--)
			{
				// Hides the tabs above the maximum, walking down from the last one;
				// rankTabGameObjects must hold at least maximum + 1 entries.
				var tab = rankTabGameObjects[i];
				tab.gameObject.SetActive(false);
			}

			// 解放済みタブを表示
			for (var i = selectedFoodRankMaxTabIndex; i >= 0; i--)
			{
				var tab = rankTabGameObjects[i];
				tab.gameObject.SetActive(true);
				if (selectedFoodRankTabIndex == i)
				{
					// 選択状態
					tab.SetEnableImage();
					// Moving the selected tab to last sibling draws it after, and therefore above,
					// its sibling tabs.
					tab.transform.SetAsLastSibling();
				}
				else
				{
					// 非選択
					tab.SetDisableImage();
				}
			}
		}

		#region tap event

		/// <summary>
		/// A tap on the tab that is already selected does nothing. Otherwise the new choice is
		/// saved before the redraw, so the next initialization restores it. The Rank3 and Rank4
		/// handlers do the same for indexes 1 and 2.
		/// </summary>
		public void OnTapRank12Tab()
		{
			if (selectedFoodRankTabIndex == 0)
			{
				return;
			}

			selectedFoodRankTabIndex = 0;
            SaveSelectedFoodRankTabIndex();
			ResetTabs();

			ResetList();
		}

		public void OnTapRank3Tab()
		{
			if (selectedFoodRankTabIndex == 1)
			{
				return;
			}

			selectedFoodRankTabIndex = 1;
            SaveSelectedFoodRankTabIndex();
			ResetTabs();

			ResetList();
		}

		public void OnTapRank4Tab()
		{
			if (selectedFoodRankTabIndex == 2)
			{
				return;
			}

			selectedFoodRankTabIndex = 2;
            SaveSelectedFoodRankTabIndex();
			ResetTabs();

			ResetList();
		}

        public void OnTapRecipe(CookingRecipe recipe)
        {
            // Creative mode opens the start confirmation, passing the tutorial flag; otherwise it
            // opens the recipe confirmation. Both windows call OnCreateCookingRecipe on exec, and
            // only the start window is kept in the field that OnCreateCookingRecipe closes.
            if (creative)
            {
                var food = kitchenService.GetCookingRecipeFood(recipe.id).GetOrException(null);
                kitchenCookingStartConfirmWindowController = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<KitchenCookingStartConfirmWindowController>(cookingStartConfirmWindowPrefab);
                kitchenCookingStartConfirmWindowController.Initialize(kitchenService, userKitchen, recipe, food, tutorialCookingController.IsTutorial());
                kitchenCookingStartConfirmWindowController.onExecListener = OnCreateCookingRecipe;
            }
            else
            {
                var food = kitchenService.GetCookingRecipeFood(recipe.id).GetOrException(null);
                kitchenCookingRecipeConfirmWindowController = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<KitchenCookingRecipeConfirmWindowController>(cookingRecipeConfirmWindowPrefab);
                kitchenCookingRecipeConfirmWindowController.Initialize(kitchenService, userKitchen, recipe, food);
                kitchenCookingRecipeConfirmWindowController.onExecListener = OnCreateCookingRecipe;
            }
        }

        /// <summary>
        /// In the tutorial the recipe is handed to the tutorial controller and completion is
        /// signalled at once. Otherwise MakeRecipe is asked to cook in selectedUserKitchenSpace,
        /// and the start window is closed and onCookingStartListener called only from the callback
        /// passed to MakeRecipe.
        /// </summary>
        private void OnCreateCookingRecipe(CookingRecipe recipe)
		{
			if (tutorialCookingController.IsTutorial())
			{
				tutorialCookingController.SetCookingRecipe(recipe);

				if (kitchenCookingStartConfirmWindowController != null)
				{
					kitchenCookingStartConfirmWindowController.OnCloseButton();
				}

				if (onCookingStartListener != null)
				{
					onCookingStartListener();
				}
			}
			else
			{
				kitchenService.MakeRecipe(
					selectedUserKitchenSpace,
					recipe,
					() =>
						{
							// 開始したので閉じる
							if (kitchenCookingStartConfirmWindowController != null)
							{
								kitchenCookingStartConfirmWindowController.OnCloseButton();
							}
							
							if (onCookingStartListener != null)
							{
								onCookingStartListener();
							}
						},
					null
				);
			}
		}

		#endregion

		/// <summary>
		/// レシピ一覧再描画
		/// </summary>
		private void ResetList()
		{
			// 条件変更可能性あるので毎回読み直し
			var allCookingRecipe = kitchenService.FindAllCookingRecipe();
			// ※ 取得できるレシピのみで判断（マスタ（CookingRecipe）ではこの段階では料理は取得できるか判断できない）
			var cookingRecipeList = new List<CookingRecipe>();
			// The tutorial list holds just the tutorial recipe and skips both filtering and
			// sorting.
			if (tutorialCookingController.IsTutorial())
			{
				var cookingRecipe = kitchenService.GetCookingRecipe(userKitchen.tutorialCookingRecipeId).GetOrException(null);
				cookingRecipeList.Add(cookingRecipe);
			}
			else
			{
				var visibleConditionKitchenLevel = GetVisibleConditionKitchenLevel();
                var user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
				// Keeps the recipes within the visible unlock level whose food rarity belongs to
				// the selected tab; for example, tab 1 keeps only rarity 3.
				cookingRecipeList = allCookingRecipe.Filter(r =>
						{
							if (r.conditionKitchenLevel > visibleConditionKitchenLevel)
							{
								return false;
							}
							var food = kitchenService.GetCookingRecipeFood(r.id).GetOrException(null);
							return GetRarityByIndex(selectedFoodRankTabIndex).Contains(food.rarity);
						}
					).ToList();

                // Sorts by status enum value ascending, then by food displayOrder descending.
                // Example: with equal status, a at 10 and b at 20 give 20 - 10 = 10 > 0, so the
                // recipe at 20 comes first.
                cookingRecipeList.Sort((a, b) =>
                                {
                                    var aStatus = kitchenService.GetCookingRecipeStatus(user, a);
                                    var bStatus = kitchenService.GetCookingRecipeStatus(user, b);
                                    // statusを優先
                                    if (aStatus != bStatus)
                                    {
                                        return (int) aStatus - (int) bStatus;
                                    }
                                    var aFood = kitchenService.GetCookingRecipeFood(a.id).GetOrException(null);
                                    var bFood = kitchenService.GetCookingRecipeFood(b.id).GetOrException(null);
                                    return (int) bFood.displayOrder - (int) aFood.displayOrder;
                                }
                        );
			}

			// Old cells are destroyed before new ones are built, so no row from the previous tab
			// remains.
			foreach (var controller in kitchenCookingRecipeCellControllerList)
			{
				Destroy(controller.gameObject);
			}
			kitchenCookingRecipeCellControllerList = new List<KitchenCookingRecipeCellController>();

			cookingRecipeList.ForEach(r =>
			{
				var go = Instantiate(recipeContentPrefab);
                // Passing false for worldPositionStays keeps the prefab's local layout under the
                // content object.
                go.transform.SetParent(recipeContentsGameObject.transform, false);
				var controller = go.GetComponent<KitchenCookingRecipeCellController>();
				var food = kitchenService.GetCookingRecipeFood(r.id).GetOrException(null);
				controller.Initialize(kitchenService, userKitchen, r, food, creative, tutorialCookingController.IsTutorial());
				controller.onTapListener = OnTapRecipe;
				kitchenCookingRecipeCellControllerList.Add(controller);
			});
		}

		/// <summary>
		/// Maps a tab index to the rarities it lists: 0 gives 1 and 2, 1 gives 3, and 2 gives 4.
		/// Any other index gives an empty list, which matches no recipe.
		/// </summary>
		private List<int> GetRarityByIndex(int index)
		{
			var rarityList = new List<int>();
			if (index == 0)
			{
				rarityList.Add(1);
				rarityList.Add(2);
			}
			else if (index == 1)
			{
				rarityList.Add(3);
			}
			else if (index == 2)
			{
				rarityList.Add(4);
			}

			return rarityList;
		}

		/// <summary>
		/// Inverse of GetRarityByIndex; a rarity that no tab lists, such as 5, falls back to tab 0.
		/// </summary>
		private int GetIndexByRarity(int rarity)
		{
			if (GetRarityByIndex(0).Contains(rarity))
			{
				return 0;
			}

			if (GetRarityByIndex(1).Contains(rarity))
			{
				return 1;
			}

			if (GetRarityByIndex(2).Contains(rarity))
			{
				return 2;
			}

			return 0;
		}

		/// <summary>
		/// 表示可能なレシピの解放キッチンレベル
		/// </summary>
		private long GetVisibleConditionKitchenLevel()
		{
			// Returns the lowest unlock level above the kitchen's level, so recipes of the next
			// unlock step are already visible. Example: level 3 with recipe levels 1, 3, 5 and 7
			// gives 5; with nothing above 3 it returns 3.
			var allCookingRecipe = kitchenService.FindAllCookingRecipe();
			var currentLevel = userKitchen.level;

			return
				allCookingRecipe.Filter(r => r.conditionKitchenLevel > currentLevel)
					.Map(r => r.conditionKitchenLevel)
					.OrderBy(r => r)
					.ToList()
					.FirstOption()
					.GetOrElse((long) currentLevel);
		}

		/// <summary>
		/// 先頭のレシピセルを取得
		/// </summary>
		/// <returns>先頭のレシピセル</returns>
		public Button GetFirstRecipeCell()
		{
			// Returns null when no cells are drawn.
			var cellController = kitchenCookingRecipeCellControllerList.FirstOption();
			
			if (cellController.IsDefined()) {
			    return cellController.Get().GetComponent<Button>();
			}

			return null;
		}
	}
}
