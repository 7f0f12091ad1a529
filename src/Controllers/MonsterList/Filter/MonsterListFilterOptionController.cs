/*
 * Base class for every list filter option. Each option gives its Kind, its Group and a per-monster
 * test. Filter applies that single test alone, while the group controller combines several options
 * by their Group.
 */
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public abstract class MonsterListFilterOptionController : SelririxMonoBehaviour {

        /// <summary> 絞り込み条件属性 </summary>
        public enum Group {
            Element,
            Rarity,
            Category,
            LoveLevel
        }

        /// <summary> 絞り込み条件 種別 </summary>
        public enum Kind {
            ElementFire,
            ElementWater,
            ElementAir,
            ElementEarth,
            Rarity1,
            Rarity2,
            Rarity3,
            Rarity4,
            Rarity5,
            Rarity6,
            CategoryNormal,
            CategoryToBeEnhanced,
            CategoryEvolution,
            CategoryGold,
            LoveLevel1,
            LoveLevel2,
            LoveLevel3,
            LoveLevel4,
            LoveLevel5
        }

        public abstract Kind GetKind ();

        public abstract Group GetGroup ();

        public abstract bool IsPassed (WrappedUserMonster userMonster);

        /// <summary>
        /// Returns the monsters for which this option's IsPassed is true.
        /// </summary>
        public List<WrappedUserMonster> Filter (List<WrappedUserMonster> userMonsters) {
            return userMonsters.Filter (userMonster => IsPassed (userMonster));
        }

    }
}
