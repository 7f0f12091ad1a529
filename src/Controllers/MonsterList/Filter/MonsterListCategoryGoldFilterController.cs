/*
 * Category option that passes a user monster only when its monster's category is Gold, and reports
 * Kind.CategoryGold.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public class MonsterListCategoryGoldFilterController : MonsterListCategoryFilterController {

        public override MonsterListFilterOptionController.Kind GetKind () {
            return Kind.CategoryGold;
        }

        public override bool IsPassed (WrappedUserMonster userMonster) {
            // An exact match, so no other category passes here.
            return userMonster.Monster.GetCategory () == Monster.Category.Gold;
        }

    }
}
