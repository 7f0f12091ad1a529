/*
 * Serves the dining screen by wrapping food data access and the eat API call. User foods, master
 * foods and food abilities are read through DAOs, and the selected rarity tab is kept in a
 * per-user dining config. EatFood sends a request and, on success, writes the returned monster and
 * food state back into the local DAOs before calling the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Services
{
	public class DiningService
	{
		private UserFoodDao userFoodDao;
		private FoodDao foodDao;
		private FoodAbilityDao foodAbilityDao;
		private UserDiningConfigDao userDiningConfigDao;
		private UserMonsterDao userMonsterDao;
		
		public DiningService (
			UserFoodDao userFoodDao, 
			FoodDao foodDao, 
			FoodAbilityDao foodAbilityDao,
			UserDiningConfigDao userDiningConfigDao,
			UserMonsterDao userMonsterDao)
		{
			this.userFoodDao = userFoodDao;
			this.foodDao = foodDao;
			this.foodAbilityDao = foodAbilityDao;
			this.userDiningConfigDao = userDiningConfigDao;
			this.userMonsterDao = userMonsterDao;
		}
		
		public List<UserFood> LoadUserFoods ()
		{
			return userFoodDao.LoadOrException ();
		}
		
		/// <summary>
		/// FindFood runs once per user food, and an entry is kept only when its Food reports
		/// IsEatable.
		/// </summary>
		public List<UserFood> LoadEatableUserFoods ()
		{
			return LoadUserFoods ().Filter (userFood => {
				var food = FindFood (userFood.foodId);
				
				return food.IsEatable ();
			});
		}
		
		public Food FindFood (long foodId)
		{
			return foodDao.Find (f => f.id == foodId).GetOrException ();
		}
		
		/// <summary>
		/// The id itself encodes its kind. Both Locked and Empty give None, so a caller can't tell
		/// them apart from this result. Only a Normal id reaches the DAO. Any other kind throws
		/// InvalidEnumArgumentException.
		/// </summary>
		public Option<FoodAbility> FindFoodAbility (long foodAbilityIdOrEmptyOrLocked)
		{
			var foodAblityIdKind = FoodAbility.GetFoodAbilityIdKind (foodAbilityIdOrEmptyOrLocked);
			
			switch (foodAblityIdKind) {
			case FoodAbility.FoodAbilityIdKind.Locked:
				return new None<FoodAbility> ();
			case FoodAbility.FoodAbilityIdKind.Empty:
				return new None<FoodAbility> ();
			case FoodAbility.FoodAbilityIdKind.Normal:
				var foodAbility = foodAbilityDao.Find (f => f.id == foodAbilityIdOrEmptyOrLocked).GetOrException ();
				return new Some<FoodAbility> (foodAbility);
			}
			
			throw new InvalidEnumArgumentException ();
		}
		
		/// <summary>
		/// LoadOrNew means that reading before any save returns a fresh config's tabRarity.
		/// </summary>
		public int LoadTabRarity ()
		{
			var userDiningConfig = userDiningConfigDao.LoadOrNew ();
			
			return userDiningConfig.tabRarity;
		}
		
		/// <summary>
		/// Loads, changes one field and saves the whole config, so the config's other fields are
		/// written back as loaded.
		/// </summary>
		public void SaveTabRarity (int tabRarity)
		{
			var userDiningConfig = userDiningConfigDao.LoadOrNew ();
			
			userDiningConfig.tabRarity = tabRarity;
			
			userDiningConfigDao.Save (userDiningConfig);
		}
		
		/// <summary>
		/// The user food's full itemCount and the monster's current foodAbilityIds are sent with
		/// the request. The load indicator stays up until the finally handler runs.
		/// </summary>
		public void EatFood(UserMonster userMonster, int foodAbilitySlotIdx, UserFood userFood, System.Action<DiningEat> onSuccess , Func<string, bool> onFailure = null)
		{
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator ();
			
			// APIの仕様でスロット番号は1から始まることに注意。
			var slotIdx = foodAbilitySlotIdx + 1;
			
			var request = new DiningEatApiRequest (userMonster.id, userFood.foodId, userFood.itemCount, slotIdx, userMonster.foodAbilityIds);
			
			// Updates the monster and food DAOs before onSuccess, so the callback already sees the
			// post-eat local data.
			request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<DiningEat>> (res => {//onSuccess
				var diningEat = res.GetApiResponse ().Data.entry;
				userMonsterDao.Update (diningEat.afterUserMonster);
				userFoodDao.Update (diningEat.afterUserFood);
				
				onSuccess (diningEat);
			}, res => {//onFailure
				var errorCode = res.GetApiResponse().Error;
				
				// With no onFailure supplied this returns true; otherwise it returns whatever
				// onFailure returns for the error code.
				return onFailure == null || onFailure(errorCode);
			}, null, () => {//onFinallly
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
			});
			
			request.Send ();
		}
	}
}
