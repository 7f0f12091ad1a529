/*
 * Looks up a food by id in the Food.dat list, returning an Option.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using JsonFx.Json;

namespace Selririx.Moefan.Data.Dao
{
	public class FoodDao : DaoListBase<Food>
	{
		public FoodDao()
			: base("Food.dat") { }
		
		public Option<Food> FindById(long id)
		{
			return Find(fa => fa.id == id);
		}
	}
}
