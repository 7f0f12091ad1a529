/*
 * Applies the selected filter options to a monster list. SetCurrent stores the selection. Filter
 * sorts the options by Group into a query and orders the groups by weight times option count,
 * ascending. It then builds a predicate in which a monster must pass at least one option in every
 * group: OR inside a group, AND across groups. Groups with a low product are checked first and can
 * reject a monster early. With no options selected, Filter returns the input list unchanged.
 */
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UniLinq;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public class MonsterListFilterOptionGroupController : SelririxMonoBehaviour {
        public bool IsFilterActive {
            get {
                // True whenever at least one option has been set through SetCurrent.
                return filterOptionControllers.NonEmpty ();
            }
        }

        /// <summary> 現在のオプション </summary>
        private List<MonsterListFilterOptionController> filterOptionControllers = new List<MonsterListFilterOptionController> ();

        public void SetCurrent (List<MonsterListFilterOptionController> filterOptionControllers) {
            // Keeps the given list itself, so later changes the caller makes to that list affect
            // IsFilterActive and Filter.
            this.filterOptionControllers = filterOptionControllers;
        }

        private System.Predicate<WrappedUserMonster> CreateQueryMatcher (MonsterListFilterOptionQuery query) {
            var groups = GetGroupsSortedByStrictness (query);

            var filtersAtGroups = groups
                .Map (group => query.GetFilters (group).Get ());

            // Returns false at the first group where no option passes, so later groups are not
            // tested.
            return (WrappedUserMonster userMonster) => {
                foreach (var filtersAtGroup in filtersAtGroups) {
                    // グループ内はいずれかに合致すればピックアップする
                    var isPickUp = false;
                    foreach (var filter in filtersAtGroup) {
                        if (filter.IsPassed (userMonster)) {
                            isPickUp = true;
                            break;
                        }
                    }

                    if (!isPickUp) {
                        return false;
                    }
                }

                return true;
            };
        }

        /// <summary>
        /// 絞り込みを行います
        /// </summary>
        public List<WrappedUserMonster> Filter (List<WrappedUserMonster> userMonsters) {
            if (!IsFilterActive) {
                // With no active filter, the same list instance is returned, not a copy.
                return userMonsters;
            }

            var query = new MonsterListFilterOptionQuery ();
            // Each option is placed under the group it reports.
            filterOptionControllers.ForEach (c => query.AddFilter (c.GetGroup (), c));

            // 最も絞り込み率の高い属性から検査していく.
            var pickUpMatcher = CreateQueryMatcher (query);
            return userMonsters.Filter (pickUpMatcher);
        }

        private List<MonsterListFilterOptionController.Group> GetGroupsSortedByStrictness (MonsterListFilterOptionQuery query) {
            // グループの厳密性で降順ソートをかける
            // 厳密性は、属性での絞り込み率 x 条件付与した属性の条件数
            // 論理的に考えるのならば「属性での絞り込み率」のほうが「条件付与した属性の条件数」よりも優先度が高い
            // しかし、今回の絞り込みは少ない条件で分割したほうが効率がいい点がメリットであることから
            // 総合的に優先度を調整して、項目の優先度が逆転することもあるようにしています
            return query.GetGroups ()
                .OrderBy (group => GetFilterWeightAtGroup (group) * query.GetFiltersCount (group))
                .ThenBy (group => query.GetFiltersCount (group))
                .ToList ();
        }

        private int GetFilterWeightAtGroup (MonsterListFilterOptionController.Group group) {
            switch (group) {
            case MonsterListFilterOptionController.Group.Rarity:
                // レアリティのソートウエイトを甘めに設定
                return 100;
            case MonsterListFilterOptionController.Group.LoveLevel:
                return 120;
            case MonsterListFilterOptionController.Group.Element:
                return 150;
            case MonsterListFilterOptionController.Group.Category:
                return 151;
            default:
                // Fallback for any group not listed above.
                return 600;
            }
        }

    }
}
