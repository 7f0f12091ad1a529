/*
 * Sort option for rarity: highest rarity first, then element, display order, monster id, highest
 * level and earliest got time.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class MonsterListRaritySortController : MonsterListSortOptionController
	{
		private List<MonsterListComparator> monsterListComparators;

		public override Kind GetKind()
		{
			return Kind.Rarity;
		}

		public override string GetName()
		{
			return "レアリティ";
		}

		public void Awake()
		{
			// Rarity leads the chain here, so unlike the other options it does not follow element
			// as a tie-breaker.
			monsterListComparators = new List<MonsterListComparator>()
			{
				new RarityComparator(MonsterListComparator.Order.Desc),
				new ElementComparator(MonsterListComparator.Order.Asc),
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
