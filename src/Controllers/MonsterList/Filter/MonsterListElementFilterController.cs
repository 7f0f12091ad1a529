/*
 * Base class for element filter options: each subclass reports Group.Element, so the selected
 * elements are ORed and then ANDed with the other groups.
 */
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public abstract class MonsterListElementFilterController : MonsterListFilterOptionController {

        protected MonsterListElementFilterController () {
        }

        public override Group GetGroup () {
            return Group.Element;
        }
    }
}
