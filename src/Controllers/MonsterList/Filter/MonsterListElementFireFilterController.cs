/*
 * Element option that passes a user monster only when its wrapped element is Fire, and reports
 * Kind.ElementFire.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public class MonsterListElementFireFilterController : MonsterListElementFilterController {

        public override Kind GetKind () {
            return Kind.ElementFire;
        }

        public override bool IsPassed (WrappedUserMonster userMonster) {
            // Only an exact Fire element match passes.
            return userMonster.Element == Element.Fire;
        }

    }
}
