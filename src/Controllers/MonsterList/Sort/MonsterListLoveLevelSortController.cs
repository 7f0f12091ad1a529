/*
 * Sort option for love level: highest currentLoveLevel.level first, with element, rarity, display
 * order, monster id, level and got time as tie-breakers.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class MonsterListLoveLevelSortController : MonsterListSortOptionController
	{
		private List<MonsterListComparator> monsterListComparators;

		public override Kind GetKind()
		{
			return Kind.LoveLevel;
		}

		public override string GetName()
		{
			return "親愛度";
		}

		public void Awake()
		{
			// Filled in Awake; Sort uses the list as it is, so the comparator chain stays fixed
			// for the object's lifetime.
			monsterListComparators = new List<MonsterListComparator>()
			{
				new LoveLevelComparator(MonsterListComparator.Order.Desc),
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
