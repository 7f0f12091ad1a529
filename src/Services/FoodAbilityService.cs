/*
 * Turns food-ability master data into ability collections for battle use. For each ability id the
 * monster reports as available, the matching master record is copied into a UserMonsterFoodAbility
 * tagged with the monster's id. Collections for several monsters can then be merged into one.
 * Every collection is built with the injected lottery service.
 */
using System.Collections.Generic;
using UnityEngine;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Services
{
	public class FoodAbilityService
	{
		private FoodAbilityDao foodAbilityDao;
		private LotteryService lotteryService;
		
		public FoodAbilityService (FoodAbilityDao foodAbilityDao, LotteryService lotteryService)
		{
            this.foodAbilityDao = foodAbilityDao;
            this.lotteryService = lotteryService;
		}
		
		public UserMonsterFoodAbilities GetUserMonsterFoodAbilitiesByUserMonster (UserMonster userMonster)
		{
			// Loads the master list once so that each per-id lookup below searches this in-memory
			// list.
			var foodAbilities = foodAbilityDao.LoadOrException (); 
			var userMonsterFoodAbilities = new UserMonsterFoodAbilities(lotteryService);
			
			userMonster.AvailableFoodAbilityIds ().ForEach (foodAbilityId => {
				
				Debug.Log("Create 1 userMonsterFoodAbility "+ foodAbilityId);
				
				// An id with no master record is skipped silently, so the result can hold fewer
				// entries than the available ids.
				var foodAbilityOption = foodAbilities.FindOption (fa => fa.id == foodAbilityId);
				
				if (foodAbilityOption.IsDefined ()) {
					var foodAbility = foodAbilityOption.Get ();
					
					var userMonsterFoodAbility = new UserMonsterFoodAbility();
                	userMonsterFoodAbility.owendUserMonsterId = userMonster.id;
                	// The kind, condition type and condition value come from the ability's group,
                	// while the power and rates come from the ability itself.
                	userMonsterFoodAbility.abilityGroup = foodAbility.foodAbilityGroup.GetKind();
                	userMonsterFoodAbility.conditionType = foodAbility.foodAbilityGroup.GetConditionType();
                	userMonsterFoodAbility.conditionValue = foodAbility.foodAbilityGroup.conditionValue;
                	userMonsterFoodAbility.power = foodAbility.power;
                	userMonsterFoodAbility.possibilityRate = foodAbility.possibilityRate;
                	userMonsterFoodAbility.additionalPower = foodAbility.additionalPower;
					
					Debug.Log("Create 2 userMonsterFoodAbility "+userMonsterFoodAbility.abilityGroup+" - "+userMonsterFoodAbility.owendUserMonsterId +" - "+foodAbility.foodAbilityGroup.conditionValue);
					
                	userMonsterFoodAbilities.Add (userMonsterFoodAbility);
				}
			});
			
			return userMonsterFoodAbilities;
		}
		
		/// <summary>
		/// Starts from an empty collection and merges each input in list order. An empty list
		/// yields an empty collection.
		/// </summary>
		public UserMonsterFoodAbilities MergeUserMonsterFoodAbilities (List<UserMonsterFoodAbilities> userMonsterFoodAbilitiesList)
		{
			var userMonsterFoodAbilities = new UserMonsterFoodAbilities(lotteryService);
			
			userMonsterFoodAbilitiesList.ForEach (l => {
				userMonsterFoodAbilities.Merge (l);
			});
			
			return userMonsterFoodAbilities;
		}
	}
}
