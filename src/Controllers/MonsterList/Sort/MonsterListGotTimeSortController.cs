/*
 * Sorts monsters by acquisition time descending through the base SortByComparator, with monster id
 * ascending as the only other criterion.
 */
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class MonsterListGotTimeSortController :
			MonsterListSortOptionController {

		// ソート時に比較基準に使われるComparatorリスト
		private List<MonsterListComparator> monsterListComparators;

		// --

		public override Kind GetKind() {
			return MonsterListSortOptionController.Kind.GotTime;
		}

		public override string GetName() {
			return "入手した日";
		}
		
		/// <summary>
		/// The chain is built here, so Awake must run before Sort is called.
		/// </summary>
		public void Awake() {
			monsterListComparators = new List<MonsterListComparator> {
				new GotTimeComparator(MonsterListComparator.Order.Desc),
				new MonsterIdComparator(MonsterListComparator.Order.Asc)
			};
		}

		public override void Sort(List<WrappedUserMonster> userMonsters) {
			SortByComparator(userMonsters, monsterListComparators);
		}
	}
}
