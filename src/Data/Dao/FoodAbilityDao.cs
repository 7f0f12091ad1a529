/*
 * Looks up a food ability by id in FoodAbility.dat through the application-cached list base,
 * returning an Option.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using JsonFx.Json;

namespace Selririx.Moefan.Data.Dao
{
	public class FoodAbilityDao : ApplicationCachedDaoListBase<FoodAbility>
	{
		public FoodAbilityDao()
			: base("FoodAbility.dat") { }
		
		public Option<FoodAbility> FindById(long id)
		{
			return Find(fa => fa.id == id);
		}
	}
}
