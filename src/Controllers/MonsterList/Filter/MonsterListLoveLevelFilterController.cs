/*
 * Base class for love level filter options: each subclass reports Group.LoveLevel, so the selected
 * levels are ORed within that group.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public abstract class MonsterListLoveLevelFilterController : MonsterListFilterOptionController {

        protected MonsterListLoveLevelFilterController () {
        }

        public override Group GetGroup () {
            return Group.LoveLevel;
        }

    }
}
