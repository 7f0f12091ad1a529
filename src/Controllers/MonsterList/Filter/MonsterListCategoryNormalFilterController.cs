/*
 * Category option that passes a user monster only when its monster's category is Normal, and
 * reports Kind.CategoryNormal.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public class MonsterListCategoryNormalFilterController : MonsterListCategoryFilterController {

        public override MonsterListFilterOptionController.Kind GetKind () {
            return Kind.CategoryNormal;
        }

        public override bool IsPassed (WrappedUserMonster userMonster) {
            // Only an exact Normal category match passes.
            return userMonster.Monster.GetCategory () == Monster.Category.Normal;
        }

    }
}
