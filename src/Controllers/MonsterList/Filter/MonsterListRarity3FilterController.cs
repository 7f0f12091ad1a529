/*
 * Rarity option that passes a user monster only when its monster's rarity is exactly 3, and
 * reports Kind.Rarity3.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
	public class MonsterListRarity3FilterController : MonsterListRarityFilterController {

		public override MonsterListFilterOptionController.Kind GetKind () {
			return MonsterListFilterOptionController.Kind.Rarity3;
		}

		public override bool IsPassed (WrappedUserMonster userMonster) {
			return userMonster.Monster.rarity == 3;
		}

	}
}
