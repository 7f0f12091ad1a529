/*
 * Sort option for level: highest level first, then ascending element sort number, highest rarity,
 * ascending display order, ascending monster id and earliest got time. Each comparator only breaks
 * ties left by the ones before it.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class MonsterListLevelSortController : MonsterListSortOptionController
	{
		private List<MonsterListComparator> monsterListComparators;

		public override Kind GetKind()
		{
			return Kind.Level;
		}

		public override string GetName()
		{
			return "レベル";
		}

		public void Awake()
		{
			// Built once in Awake and reused by every Sort, so Sort depends on Awake having run
			// first.
			monsterListComparators = new List<MonsterListComparator>()
			{
				new LevelComparator(MonsterListComparator.Order.Desc),
				new ElementComparator(MonsterListComparator.Order.Asc),
				new RarityComparator(MonsterListComparator.Order.Desc),
				new MonsterDisplayOrderComparator(MonsterListComparator.Order.Asc),
				new MonsterIdComparator(MonsterListComparator.Order.Asc),
				new GotTimeComparator(MonsterListComparator.Order.Asc)
			};
		}

		public override void Sort(List<WrappedUserMonster> userMonsters)
		{
			SortByComparator(userMonsters, monsterListComparators);
		}
	}
}
