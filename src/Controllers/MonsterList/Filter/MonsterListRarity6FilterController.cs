/*
 * Rarity option that passes a user monster only when its monster's rarity is exactly 6, and
 * reports Kind.Rarity6.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public class MonsterListRarity6FilterController : MonsterListRarityFilterController {

        public override MonsterListFilterOptionController.Kind GetKind () {
            return MonsterListFilterOptionController.Kind.Rarity6;
        }

        public override bool IsPassed (WrappedUserMonster userMonster) {
            // A rarity above 6 would pass none of the six rarity options.
            return userMonster.Monster.rarity == 6;
        }

    }
}
