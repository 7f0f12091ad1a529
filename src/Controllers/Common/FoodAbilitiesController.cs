/*
 * Shows a monster's food-ability slots and decides what a tap on each one does. SetFoodAbilities
 * acts only on Normal-category monsters outside album mode that carry a foodAbilityIds list. It
 * pairs each cell with the id at the same index: -1 marks a locked slot, 0 an empty one, and any
 * other value is looked up as an ability. Locked and empty slots get tap handlers only when the
 * current user owns the monster, while filled slots always open a detail panel. Each handler
 * lights the tapped cell's selectedObject and turns it off again in the popup's close callback.
 */
using System.Collections.Generic;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Common
{
    public class FoodAbilitiesController : SelririxMonoBehaviour
    {
        public List<FoodAbilityCellController> foodAbilityCells;
        public GameObject abilityControllerPrefab;
        public GameObject abilityControllerContainer;

        /// <summary>
        /// Kept so that the dining confirmation can later save this monster's id.
        /// </summary>
        private UserMonster userMonster;
        private int slotIndex;
        private ConfigurationDao configurationDao;

        private void Awake()
        {
            // Created here because TransitionDiningConfirm reads the configuration through it when
            // a slot is tapped.
            configurationDao = new ConfigurationDao();
        }

        public void SetFoodAbilities(WrappedUserMonster wrappedUserMonster, bool isAlbumMode)
        {
            // If any of these conditions fails, the object's active state is left as it was.
            if (wrappedUserMonster.Monster.GetCategory() == Monster.Category.Normal && !isAlbumMode && wrappedUserMonster.UserMonster.foodAbilityIds != null)
            {
                gameObject.SetActive(true);
                var foodAbilityDao = new FoodAbilityDao();

                this.userMonster = wrappedUserMonster.UserMonster;
                List<long> foodAbilityIds = userMonster.foodAbilityIds;

                // 自身がオーナーならば自身のモンスタータップ時にアビリティスロットをタップしたときもアビリティを表示できるようにする
                var isOwnedUserMonster = this.isOwnedUserMonster(userMonster);
                // The loop runs once per cell, so foodAbilityIds needs at least as many entries as
                // there are cells.
                for (int i = 0; i < foodAbilityCells.Count; i++)
                {
                    var foodAbilityId = foodAbilityIds[i];
                    var foodAbilityCell = foodAbilityCells[i];
                    // TransitionDiningConfirm reads this index back and saves it as the slot to
                    // fill at dining.
                    foodAbilityCell.SlotIndex = i;

                    FoodAbility foodAbility;

                    switch (foodAbilityId)
                    {
                        case -1L:
                            //解放するには強化出来る
                            foodAbilityCell.Locked = true;
                            foodAbilityCell.button.interactable = true;

                            // No handler is attached for other users' monsters, so the slot stays
                            // interactable but does nothing of its own when tapped.
                            if (isOwnedUserMonster)
                            {
                                foodAbilityCell.onTap += ShowEnhancementInfo;
                            }

                            break;
                        case 0L:
                            //アビリティセットが行える状態
                            foodAbilityCell.button.interactable = true;

                            if (isOwnedUserMonster)
                            {
                                foodAbilityCell.onTap += TransitionDiningConfirm;
                            }

                            break;
                        default:
                            foodAbilityCell.button.interactable = true;
                            foodAbility = foodAbilityDao.FindById(foodAbilityId).GetOrException(null);
                            // The ability is stored on the cell so that ShowFoodAbilityDetail can
                            // read it back through GetFoodAbility.
                            foodAbilityCell.SetFoodAbility(foodAbility);
                            foodAbilityCell.ShowLevelText = true;
                            foodAbilityCell.onTap += ShowFoodAbilityDetail;
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Ownership means the signed-in user's id equals the monster's userId.
        /// </summary>
        bool isOwnedUserMonster(UserMonster userMonster)
        {
            var main = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
            return main.id == userMonster.userId;
        }

        private void TransitionDiningConfirm(FoodAbilityCellController foodAbilityCellController)
        {
            Configuration configuration = configurationDao.LoadOrException(null);
            // Until the stored configuration says the kitchen is open, a tap does nothing, not
            // even the highlight.
            if (!configuration.openedKitchen)
            {
                return;
            }

            foodAbilityCellController.selectedObject.SetActive(true);

            // On confirm, the monster id and the slot index are saved to memory storage under the
            // dining keys, and then the Dining scene is loaded. On cancel, only the highlight is
            // cleared.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenConfirmPopupWindow(
                "確認",
                "スロット１つにつき、アビリティを１つセットできます。\n料理を食べに魔界食堂へ向かいますか？",
                () =>
                {
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<long>(MemoryStorageManager.StorageKey.UserMonsterIdForDining, userMonster.id);
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<int>(MemoryStorageManager.StorageKey.UserMonsterSlotIdxForDining, foodAbilityCellController.SlotIndex);
                    ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Dining);
                },
                () =>
                {
                    foodAbilityCellController.selectedObject.SetActive(false);
                },
                true
            );
        }

        private void ShowFoodAbilityDetail(FoodAbilityCellController foodAbilityCellController)
        {
            if (foodAbilityCellController != null)
            {
                foodAbilityCellController.selectedObject.SetActive(true);
                var foodAbility = foodAbilityCellController.GetFoodAbility();

                // Each tap creates a new detail panel under the container. The panel destroys
                // itself in OnClose, which also runs the callback that clears this cell's
                // highlight.
                var abilityControllerObj = Instantiate(abilityControllerPrefab);
                abilityControllerContainer.AppendChild(abilityControllerObj, false);
                FoodAbilityDetailController foodAbilityDetailController = abilityControllerObj.GetComponent<FoodAbilityDetailController>();
                foodAbilityDetailController.Initialize(foodAbility,
                    () =>
                    {
                        foodAbilityCellController.selectedObject.SetActive(false);
                    });
                foodAbilityDetailController.Show();
            }
        }

        private void ShowEnhancementInfo(FoodAbilityCellController foodAbilityCellController)
        {
            foodAbilityCellController.selectedObject.SetActive(true);
            // The dialog explains how locked slots are opened, and its close callback removes the
            // highlight.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                "アビリティスロット",
                "アビリティスロットがロックされています。\n\n<color=#ff0000ff>※スロットを解放させるには\n「強化」で同じ名前のモン娘を合成するか、\n属性に合った「覚醒の妖精」を合成することで\n最大３つまでスロットを解放出来ます。</color>",
                () =>
                {
                    foodAbilityCellController.selectedObject.SetActive(false);
                }
            );
        }
    }
}
