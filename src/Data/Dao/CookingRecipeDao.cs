/*
 * Finds cooking recipes by id, or lists the ones open at a given moment, optionally limited to an
 * exact kitchen level.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using JsonFx.Json;

namespace Selririx.Moefan.Data.Dao
{
	public class CookingRecipeDao : DaoListBase<CookingRecipe>
	{
		public CookingRecipeDao()
			: base("CookingRecipe.dat") { }
		
		public Option<CookingRecipe> FindById(long id)
		{
			return Find(uf => uf.id == id);
		}

		public List<CookingRecipe> SelectOpened(DateTime now)
		{
			// Open time is inclusive and close time exclusive: a recipe open from 10:00 to 12:00
			// is listed at 10:00 but not at 12:00.
			return SelectAll().Filter( c => c.OpenTime() <= now && c.CloseTime() > now );
		}

		public List<CookingRecipe> SelectOpenedByConditionKitchenLevelEquals(int level, DateTime now)
		{
			return SelectOpened(now).Filter(r => r.conditionKitchenLevel == level);
		}
	}
}
