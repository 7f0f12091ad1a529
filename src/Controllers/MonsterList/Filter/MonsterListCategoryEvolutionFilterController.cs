/*
 * Category option that passes a user monster only when its monster's category is Evolution, and
 * reports Kind.CategoryEvolution.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public class MonsterListCategoryEvolutionFilterController : MonsterListCategoryFilterController {

        public override MonsterListFilterOptionController.Kind GetKind () {
            return Kind.CategoryEvolution;
        }

        public override bool IsPassed (WrappedUserMonster userMonster) {
            // An exact category match.
            return userMonster.Monster.GetCategory () == Monster.Category.Evolution;
        }

    }
}
