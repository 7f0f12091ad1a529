/*
 * Base class for rarity filter options: each subclass reports Group.Rarity, the group with the
 * lowest sort weight (100).
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public abstract class MonsterListRarityFilterController : MonsterListFilterOptionController {

        protected MonsterListRarityFilterController () {
        }

        public override Group GetGroup () {
            return Group.Rarity;
        }

    }
}
