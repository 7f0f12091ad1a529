/*
 * Shows the monster's three food ability slots before and after enhancement and animates the slots
 * that were unlocked. Initialize stores both snapshots and draws the before state, FadeIn plays
 * the panel's "In" tween, and Render flashes each newly unlocked slot in turn and redraws it from
 * the after state before calling onFinish. Initialize must run first, because it fetches the tween
 * player and creates the DAO used by the other methods.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Selririx;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList.Enhancement
{
    public class MonsterAddAbilitySlotDirectionController : SelririxMonoBehaviour
    {
        /// <summary>
        /// The cells and descriptions are indexed 0 to 2 in step with the slot id lists, so each
        /// list needs at least three entries.
        /// </summary>
        public List<FoodAbilityCellController> foodAbilityCellControllers;
        public List<Text> foodAbilityDescriptions;
        public Material iconMaterial;
        public GameObject flashPrefab;
        public Material foodAbilityDescriptionMaterial;
        public Material foodAbilityDescriptionAddedMaterial;

        private FoodAbilityDao foodAbilityDao;
        private BasicTweenPlayer tweenPlayer;

        private WrappedUserMonster beforeUserMonster;
        private WrappedUserMonster afterUserMonster;
        /// <summary>
        /// This is the before monster's id list, which GetAddedAbilityStockIndexies compares with
        /// the after list.
        /// </summary>
        private List<long> beforeFoodAbilityIds;

        public void Initialize(
            WrappedUserMonster beforeUserMonster,
            WrappedUserMonster afterUserMonster)
        {
            this.foodAbilityDao = new FoodAbilityDao();
            this.tweenPlayer = GetComponent<BasicTweenPlayer>();

            this.beforeUserMonster = beforeUserMonster;
            this.afterUserMonster = afterUserMonster;
            this.beforeFoodAbilityIds = beforeUserMonster.UserMonster.foodAbilityIds;

            InitializeBeforeAbilityIcons();
        }

        /// <summary>
        /// Draws each of the three slots from its before id. An id of -1 locks the cell and shows a
        /// fixed two-line text, 0 leaves the cell and its text as they are, and any other id is
        /// looked up and shown with its name and description.
        /// </summary>
        private void InitializeBeforeAbilityIcons()
        {
            for (int i = 0; i < 3; i++)
            {
                FoodAbilityCellController abilityController = this.foodAbilityCellControllers[i];
                long beforeFoodAbilityId = this.beforeFoodAbilityIds[i];
                Text abilityDescription = this.foodAbilityDescriptions[i];

                switch (beforeFoodAbilityId)
                {
                    case -1:
                        {
                            // ロックスロット
                            abilityController.Locked = true;
                            abilityDescription.text = "{0}\n{1}".Formats("スロット未解放", "（覚醒で解放できます）");
                            abilityDescription.material = foodAbilityDescriptionMaterial;
                            break;
                        }
                    case 0:
                        // 空スロット
                        break;
                    default:
                        {
                            // 装備スロット
                            FoodAbility beforeFoodAbility = foodAbilityDao.FindById(beforeFoodAbilityId).GetOrException();
                            abilityController.SetFoodAbility(beforeFoodAbility);
                            abilityController.ShowLevelText = true;
                            abilityDescription.text = "{0}\n{1}".Formats(beforeFoodAbility.name, beforeFoodAbility.description);
                            abilityDescription.material = foodAbilityDescriptionMaterial;
                            break;
                        }
                }

            }
        }

        public void Render(Action onFinish)
        {
            StartCoroutine(RenderCoroutine(onFinish));
        }

        /// <summary>
        /// Plays one opening sound, then handles slots 0 to 2 in order. Each added slot gets its
        /// own sound, flash tween and spawned flash, holds for 0.2s, and is then redrawn with its
        /// text switched to the added material before the flash is destroyed. Slots that were not
        /// added keep what Initialize drew. After a final 0.3s onFinish is called; with slots 0 and
        /// 2 added, the run takes about 0.2 + 0.2 + 0.3 = 0.7s.
        /// </summary>
        private IEnumerator RenderCoroutine(Action onFinish)
        {
            AudioManager.PlayForSE(SEKey.Moefanpoint);

            List<int> addedAbilityStockIndexies = GetAddedAbilityStockIndexies();

            for (int i = 0; i < 3; i++)
            {
                FoodAbilityCellController abilityController = this.foodAbilityCellControllers[i];
                Text abilityDescription = this.foodAbilityDescriptions[i];

                if (addedAbilityStockIndexies.Contains(i))
                {
                    AudioManager.PlayForSE(SEKey.EnhancementStatuseplus);
                    // The tween name is built from the slot index, for example
                    // "FoodAbility_1_FlashAdd", so the tween player needs one such entry for each
                    // slot.
                    tweenPlayer.Play("FoodAbility_" + i + "_FlashAdd");

                    GameObject effect = Instantiate(flashPrefab, abilityController.transform.position, abilityController.transform.rotation) as GameObject;
                    yield return new WaitForSeconds(0.2f);

                    // Looked up by id only when the slot is filled; an unlocked but still empty
                    // slot (id 0) is just shown as unlocked.
                    long afterFoodAbilityId = this.afterUserMonster.UserMonster.foodAbilityIds[i];
                    if (afterFoodAbilityId == 0)
                    {
                        abilityController.Locked = false;
                        abilityDescription.text = string.Empty;
                    }
                    else
                    {
                        FoodAbility afterFoodAbility = foodAbilityDao.FindById(afterFoodAbilityId).GetOrException();
                        abilityController.SetFoodAbility(afterFoodAbility);
                        abilityController.ShowLevelText = true;
                        abilityDescription.text = "{0}\n{1}".Formats(afterFoodAbility.name, afterFoodAbility.description);
                    }
                    abilityDescription.material = foodAbilityDescriptionAddedMaterial;

                    Destroy(effect);
                }
            }

            yield return new WaitForSeconds(0.3f);

            onFinish();
        }

        /// <summary>
        /// Returns the indices whose before id was -1 and whose after id is anything other than -1,
        /// so slots unlocked as empty (0) and slots unlocked already filled both count. Example:
        /// before [-1, -1, 3] and after [0, -1, 3] give [0].
        /// </summary>
        private List<int> GetAddedAbilityStockIndexies()
        {
            var result = new List<int>();

            List<long> afterFoodAbilityIds = this.afterUserMonster.UserMonster.foodAbilityIds;

            for (int i = 0; i < 3; i++)
            {
                long beforeFoodAbilityId = this.beforeFoodAbilityIds[i];
                long afterFoodAbilityId = afterFoodAbilityIds[i];
                if (beforeFoodAbilityId == -1 && afterFoodAbilityId != -1)
                {
                    result.Add(i);
                }
            }

            return result;
        }

        /// <summary>
        /// The callback is handed to the "In" tween, and EnhancementDirectionController starts
        /// Render from it.
        /// </summary>
        public void FadeIn(Action callback)
        {
            tweenPlayer.Play("In", callback);
        }
    }
}
