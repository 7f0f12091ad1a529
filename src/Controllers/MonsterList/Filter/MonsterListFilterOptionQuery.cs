/*
 * Holds selected filter options keyed by Group. AddFilter appends to a group's list and creates
 * that list on first use. GetFilters returns an empty Option for a group with no filters, and
 * GetFiltersCount turns that case into 0. GetGroups returns a copy of the keys, so callers can
 * sort it without touching the dictionary.
 */
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList.Filter {
    public class MonsterListFilterOptionQuery {
        private Dictionary<MonsterListFilterOptionController.Group, List<MonsterListFilterOptionController>> dic;

        public MonsterListFilterOptionQuery () {
            dic = new Dictionary<Controllers.MonsterList.Filter.MonsterListFilterOptionController.Group, List<MonsterListFilterOptionController>> ();
        }

        public List<MonsterListFilterOptionController.Group> GetGroups () {
            // Returns a new list, so sorting it leaves the dictionary keys unchanged.
            return new List<MonsterListFilterOptionController.Group> (dic.Keys);
        }

        public Option<List<MonsterListFilterOptionController>> GetFilters (MonsterListFilterOptionController.Group group) {
            return dic.GetValueOption (group);
        }

        public void AddFilter (MonsterListFilterOptionController.Group group, MonsterListFilterOptionController filter) {
            // A fresh list is built as the fallback on every call, but it is kept only when the
            // group has no list yet; otherwise the existing list is appended to.
            var list = GetFilters (group).GetOrElse (new List<MonsterListFilterOptionController> ());
            list.Add (filter);
            dic [group] = list;
        }

        public int GetFiltersCount (MonsterListFilterOptionController.Group group) {
            var option = GetFilters (group);

            // A group that was never added counts as 0 rather than failing.
            return option.IsDefined () ? option.Get ().Count : 0;
        }
    }
}
