/*
 * Orders album monsters by rarity descending, then by display order descending, then by monster id
 * ascending.
 */
using Selririx.Moefan.Models.Entities;
using System;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class AlbumMonsterListRaritySortController : MonsterListSortOptionController {
	
		public override Kind GetKind() {
			return MonsterListSortOptionController.Kind.Rarity;	// 特例的
		}

		public override string GetName() {
			return "図鑑レアリティ順";
		}

		public override void Sort(System.Collections.Generic.List<WrappedUserMonster> userMonsters) {
			userMonsters.Sort((a, b) => {
				// Subtracting a from b reverses the order: rarities 5 and 3 give 3 - 5 = -2, so
				// the rarity-5 monster comes first. Display order is reversed in the same way, but
				// id is not.
				int r = (b.UserMonster.monster.rarity - a.UserMonster.monster.rarity);
				if (r == 0) {
					long order = (b.UserMonster.monster.displayOrder - a.UserMonster.monster.displayOrder);
					if (order == 0) {
						long tr = a.UserMonster.monster.id - b.UserMonster.monster.id;
						return (int)tr;
					} else {
						return (int)order;
					}
				} else {
					return r;
				}
			});
		}
	}
}
