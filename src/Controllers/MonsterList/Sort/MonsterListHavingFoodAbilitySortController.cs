/*
 * Sorts monsters by how many food abilities each one has armed, in descending order. It then
 * applies the same element, rarity, display order, id, level and time criteria as the attack and
 * cure sorts.
 */
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class MonsterListHavingFoodAbilitySortController :
			MonsterListSortOptionController {

		public override Kind GetKind() {
			return MonsterListSortOptionController.Kind.HavingFoodAbility;
		}

		public override string GetName() {
			return "アビリティ";
		}
		
		/// <summary>
		/// The counts are computed once per monster into a dictionary keyed by UserMonster.id, and
		/// the dictionary is handed to the comparator. This way a count is not recomputed on each
		/// comparison, and it reflects the monsters as they are at this call.
		/// </summary>
		public override void Sort(List<WrappedUserMonster> userMonsters) {
			// キャッシュの作成
			var resultCache = new Dictionary<long, int>();
			// Dictionary.Add throws on a repeated key, so two entries with the same UserMonster.id
			// make this sort fail before any ordering happens.
			userMonsters.ForEach(um =>
				resultCache.Add(
					um.UserMonster.id,
					HavingFoodAbilityComparator.CountFoodAbilityArmed(
							um.UserMonster)));

			// ソート時に比較基準に使われるComparatorリスト
			var comparators = new List<MonsterListComparator> {
				new HavingFoodAbilityComparator(
					MonsterListComparator.Order.Desc, resultCache),

				new ElementComparator(MonsterListComparator.Order.Asc),
				new RarityComparator(MonsterListComparator.Order.Desc),

				new MonsterDisplayOrderComparator(MonsterListComparator.Order.Asc),
				new MonsterIdComparator(MonsterListComparator.Order.Asc),
				new LevelComparator(MonsterListComparator.Order.Desc),
				new GotTimeComparator(MonsterListComparator.Order.Asc)
			};
			SortByComparator(userMonsters, comparators);
		}
	}
}
