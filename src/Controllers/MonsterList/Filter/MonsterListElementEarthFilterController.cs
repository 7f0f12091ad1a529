/*
 * Element option that passes a user monster only when its wrapped element is Earth, and reports
 * Kind.ElementEarth.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public class MonsterListElementEarthFilterController : MonsterListElementFilterController {

        public override Kind GetKind () {
            return Kind.ElementEarth;
        }

        public override bool IsPassed (WrappedUserMonster userMonster) {
            // An exact element match on the wrapped user monster.
            return userMonster.Element == Element.Earth;
        }

    }
}
