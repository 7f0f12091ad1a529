/*
 * Element option that passes a user monster only when its wrapped element is Water, and reports
 * Kind.ElementWater.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public class MonsterListElementWaterFilterController : MonsterListElementFilterController {

        public override Kind GetKind () {
            return Kind.ElementWater;
        }

        public override bool IsPassed (WrappedUserMonster userMonster) {
            // Only an exact Water element match passes.
            return userMonster.Element == Element.Water;
        }
    }
}
