/*
 * Category option for monsters that are used to enhance others, reported as
 * Kind.CategoryToBeEnhanced.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public class MonsterListCategoryToBeEnhancedFilterController : MonsterListCategoryFilterController {

        public override MonsterListFilterOptionController.Kind GetKind () {
            return Kind.CategoryToBeEnhanced;
        }

        public override bool IsPassed (WrappedUserMonster userMonster) {
            // Enhancement and AbilitySlotFairy pass at once. Any other category passes only when
            // the monster is a plus category or is a skill heart or all-skill heart.
            switch (userMonster.Monster.GetCategory ()) {
            case Monster.Category.Enhancement:
            case Monster.Category.AbilitySlotFairy:
                return true;
            default:
                return userMonster.Monster.IsCategoryPlus ()
                || userMonster.Monster.IsCategorySkillHeartOrAllSkillHeart ();
            }
        }
    }
}
