/*
 * Sort option for HP: highest LifePoint first, then the element, rarity, display order and monster
 * id chain used by the level option, then highest level and earliest got time.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class MonsterListLifePointSortController : MonsterListSortOptionController
	{
		private List<MonsterListComparator> monsterListComparators;

		public override Kind GetKind()
		{
			return Kind.LifePoint;
		}

		public override string GetName()
		{
			return "HP";
		}

		public void Awake()
		{
			// The list order is the priority. A later comparator is consulted only when all
			// earlier ones return 0: two monsters with equal HP and element are split by rarity.
			monsterListComparators = new List<MonsterListComparator>()
			{
				new LifePointPlusComparator(MonsterListComparator.Order.Desc),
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
