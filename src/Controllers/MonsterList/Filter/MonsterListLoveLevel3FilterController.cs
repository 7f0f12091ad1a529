/*
 * Love level option that passes a user monster only when its current love level is exactly 3, and
 * reports Kind.LoveLevel3.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public class MonsterListLoveLevel3FilterController : MonsterListLoveLevelFilterController {

        public override MonsterListFilterOptionController.Kind GetKind () {
            return MonsterListFilterOptionController.Kind.LoveLevel3;
        }

        public override bool IsPassed (WrappedUserMonster userMonster) {
            // Only a current love level of exactly 3 passes.
            return userMonster.UserMonster.currentLoveLevel.level == 3;
        }

    }
}
