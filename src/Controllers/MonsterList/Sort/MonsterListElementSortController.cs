/*
 * Sorts monsters by element through the base SortByComparator. The chain starts with element,
 * ascending.
 */
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class MonsterListElementSortController : MonsterListSortOptionController {

		// ソート時に比較基準に使われるComparatorリスト
		private List<MonsterListComparator> monsterListComparators;

		// --

		public override Kind GetKind() {
			return MonsterListSortOptionController.Kind.Element;
		}

		public override string GetName() {
			return "属性";
		}
		
		/// <summary>
		/// Builds the chain once, and Sort relies on this having run. After element the chain goes:
		/// rarity descending, display order and id ascending, level descending, and acquisition
		/// time ascending.
		/// </summary>
		public void Awake() {
			monsterListComparators = new List<MonsterListComparator> {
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
