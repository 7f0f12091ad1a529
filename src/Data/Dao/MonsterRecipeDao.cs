/*
 * Looks up evolution recipes in MonsterRecipe.dat and walks them in both directions to collect
 * every monster id on one evolution line. Each step takes the first recipe Find returns, so on a
 * branching line only one branch is followed.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using JsonFx.Json;
using UnityEngine;

namespace Selririx.Moefan.Data.Dao
{
	public class MonsterRecipeDao : ApplicationCachedDaoListBase<MonsterRecipe>
	{
		public MonsterRecipeDao()
			: base("MonsterRecipe.dat") { }

		public Option<MonsterRecipe> FindByFromMonsterId(long fromMonsterId)
		{
			return Find(mr => mr.fromMonsterId == fromMonsterId);
		}

		public Option<MonsterRecipe> FindByToMonsterId(long toMonsterId)
		{
			return Find(mr => mr.toMonster.id == toMonsterId);
		}

		//進化ルートを辿ったモンスターID全てをListにして返す
		public List<long> GetEvolutionMonsterList(long findMonsterId)
		{
			var list = new List<long>();
			// The list is filled in place; the return values of the Scan methods are not used
			// here.
			ScanFromMonsters (list, findMonsterId);
			// With recipes 1→2 and 2→3, asking for 2 collects 1, then 2, then 3, and the sort
			// returns them in ascending order as [1, 2, 3].
			list.Add (findMonsterId);
			ScanToMonsters (list, findMonsterId);
			list.Sort ();

			return list;
		}

		//指定したタクティクスIDがTo先になっているかを再帰的に探し、見つかったmonsterIdをリストに入れて返す
		private List<long> ScanFromMonsters(List<long> monsterIdList, long findMonsterId)
		{
			var recipeOption = FindByToMonsterId (findMonsterId);
			// Recursion stops only when no recipe has this id as its target.
			if (recipeOption.IsDefined ()) {
				var fromId = recipeOption.Get ().fromMonsterId;
				Debug.Log ("FromMonsterId:" + fromId);
				monsterIdList.Add (fromId);
				return ScanFromMonsters (monsterIdList, fromId);
			} else {
				return monsterIdList;
			}
		}

		//指定したタクティクスIDがFrom先になっているかを再帰的に探し、見つかったタクティクスをリストに入れて返す
		private List<long> ScanToMonsters(List<long> monsterIdList, long findMonsterId)
		{
			var recipeOption = FindByFromMonsterId (findMonsterId);
			// Recursion stops only when no recipe starts from this id.
			if (recipeOption.IsDefined ()) {
				var fromId = recipeOption.Get ().toMonster.id;
				Debug.Log ("ToMonsterId:" + fromId);
				monsterIdList.Add (fromId);
				return ScanToMonsters (monsterIdList, fromId);
			} else {
				return monsterIdList;
			}
		}
	}
}
