/*
 * Finds the kitchen level entry in KitchenLevel.dat whose level number equals the given one,
 * returning an Option.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using JsonFx.Json;

namespace Selririx.Moefan.Data.Dao
{
	public class KitchenLevelDao : DaoListBase<KitchenLevel>
	{
		public KitchenLevelDao()
			: base("KitchenLevel.dat") { }
		
		public Option<KitchenLevel> FindByLevel(int level)
		{
			return Find(l => l.level == level);
		}
	}
}
