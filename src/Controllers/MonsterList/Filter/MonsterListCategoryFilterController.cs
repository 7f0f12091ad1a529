/*
 * Base class for category filter options: each subclass reports Group.Category, so the group
 * controller ORs them together and ANDs the result with the other groups.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public abstract class MonsterListCategoryFilterController : MonsterListFilterOptionController {

        protected MonsterListCategoryFilterController () {
        }

        public override Group GetGroup () {
            return Group.Category;
        }

    }
}
