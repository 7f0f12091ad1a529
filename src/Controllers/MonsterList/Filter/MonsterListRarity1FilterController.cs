/*
 * Rarity option that passes a user monster only when its monster's rarity is exactly 1, and
 * reports Kind.Rarity1.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public class MonsterListRarity1FilterController : MonsterListRarityFilterController {

        public override MonsterListFilterOptionController.Kind GetKind () {
            return MonsterListFilterOptionController.Kind.Rarity1;
        }

        public override bool IsPassed (WrappedUserMonster userMonster) {
            // Rarity is read from the monster definition through Monster.
            return userMonster.Monster.rarity == 1;
        }

    }
}
