/*
 * Sorts monsters for the cure kind by passing a fixed chain of comparators to the base
 * SortByComparator. The chain starts with cure power, descending.
 */
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class MonsterListCurePowerSortController :
			MonsterListSortOptionController {

		// ソート時に比較基準に使われるComparatorリスト
		private List<MonsterListComparator> monsterListComparators;

		// --

		public override Kind GetKind() {
			return MonsterListSortOptionController.Kind.CurePower;
		}

		public override string GetName() {
			return "魔法";
		}

		/// <summary>
		/// Builds the chain once, and Sort relies on this having run. After cure power the chain
		/// goes: element ascending, rarity descending, display order and id ascending, level
		/// descending, and acquisition time ascending.
		/// </summary>
		public void Awake() {
			monsterListComparators = new List<MonsterListComparator> {
				new CurePowerPlusComparator(MonsterListComparator.Order.Desc),
				new ElementComparator(MonsterListComparator.Order.Asc),
				new RarityComparator(MonsterListComparator.Order.Desc),
				new MonsterDisplayOrderComparator(MonsterListComparator.Order.Asc),
				new MonsterIdComparator(MonsterListComparator.Order.Asc),
				new LevelComparator(MonsterListComparator.Order.Desc),
				new GotTimeComparator(MonsterListComparator.Order.Asc)
			};
		}

		public override void Sort(List<WrappedUserMonster> userMonsters) {
			SortByComparator(userMonsters, monsterListComparators);
		}
	}
}
