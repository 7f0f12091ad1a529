/*
 * Orders album monsters by element sort number ascending, then by display order ascending, then by
 * monster id ascending.
 */
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using System;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class AlbumMonsterListElementSortController : MonsterListSortOptionController {

		public override Kind GetKind() {
			return MonsterListSortOptionController.Kind.Element; // 特例的
		}

		public override string GetName() {
			return "図鑑属性順";
		}

		public override void Sort(System.Collections.Generic.List<WrappedUserMonster> userMonsters) {
			userMonsters.Sort((a, b) => {
				// Example: element sort numbers 2 and 5 give -3, so a comes before b. Only a
				// difference of zero falls through to display order.
				int a1 = Elements.GetSortNum(a.UserMonster.monster.GetElement()) - Elements.GetSortNum(b.UserMonster.monster.GetElement());
				if (a1 == 0) {
					long order = a.UserMonster.monster.displayOrder - b.UserMonster.monster.displayOrder;
					if (order == 0) {
						long tr = a.UserMonster.monster.id - b.UserMonster.monster.id;
						return (int)tr;
					} else {
						return (int)order;
					}
				} else {
					return a1;
				}
			});
		}
	}
}
