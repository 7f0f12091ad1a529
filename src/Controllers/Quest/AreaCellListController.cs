/*
 * Keeps the area cells created under this object. SetAreaCellList instantiates one cell per call,
 * fills it with the area and subscribes the tap handler. UpdateAreaRemainTime refreshes every
 * cell's countdown and reports whether any ran out, and Reset empties the list and destroys every
 * child.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Quest
{
    public class AreaCellListController : SelririxMonoBehaviour
    {
        //Prefab
        public GameObject areaCellPrefab;

		private AreaDao areaDao;

        //Field
        private List<AreaCellController> areaCellControllers;

        #region Unity Methods
        void Awake()
        {
			areaDao = new AreaDao();
        }
        #endregion

        public void SetAreaCellList(Area area, Action<AreaCellController> onTap)
        {
            // The list is created lazily here, and the other methods treat a list never created as
            // empty.
            if (areaCellControllers == null)
            {
                areaCellControllers = new List<AreaCellController>();
            }

            GameObject go = InstantiateAsChild(areaCellPrefab);

            AreaCellController ac = go.GetComponent<AreaCellController>();
            ac.SetArea(area);
            ac.onTap += onTap;

            areaCellControllers.Add(ac);
        }

		public bool UpdateAreaRemainTime()
		{
            var isChanged = false;

            if (areaCellControllers == null)
            {
                return isChanged;
            }

            // Every cell is updated even after one reports a change, so no cell misses its
            // refresh.
            foreach (var c in areaCellControllers) {
				if (c.UpdateRemainTime()) {
                    isChanged = true;
				}
			}

			return isChanged;
        }

        public void Reset()
        {
            if (areaCellControllers != null)
            {
                areaCellControllers.Clear();
            }

            // All children of this transform are destroyed, not only the cells in the list.
            var children = transform.Cast<Transform>().ToList();

            children.ForEach(c => Destroy(c.gameObject));
        }

        public Option<Button> GetFirstAreaTapButtonOption()
        {
            if (areaCellControllers != null)
            {
                return areaCellControllers.FirstOption().Map(c => c.GetTapButton());
            }

            return new None<Button>();
        }
    }
}
