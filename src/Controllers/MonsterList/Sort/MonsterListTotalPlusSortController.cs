/*
 * Sort option for the summed plus values from GetTotalPointPlus, largest first, with element,
 * rarity, display order, monster id, level and got time breaking ties.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class MonsterListTotalPlusSortController : MonsterListSortOptionController
	{
		private List<MonsterListComparator> monsterListComparators;

		public override Kind GetKind()
		{
			return Kind.TotalPlus;
		}

		public override string GetName()
		{
			return "合計プラス値";
		}

		public void Awake()
		{
			// Only the first comparator differs from the HP, speed and love level options; the
			// tie-breakers after it are the same and come in the same order.
			monsterListComparators = new List<MonsterListComparator>()
			{
				new TotalPlusComparator(MonsterListComparator.Order.Desc),
				new ElementComparator(MonsterListComparator.Order.Asc),
				new RarityComparator(MonsterListComparator.Order.Desc),
				new MonsterDisplayOrderComparator(MonsterListComparator.Order.Asc),
				new MonsterIdComparator(MonsterListComparator.Order.Asc),
				new LevelComparator(MonsterListComparator.Order.Desc),
				new GotTimeComparator(MonsterListComparator.Order.Asc)
			};
		}

		public override void Sort(List<WrappedUserMonster> userMonsters)
		{
			SortByComparator(userMonsters, monsterListComparators);
		}
	}
}
