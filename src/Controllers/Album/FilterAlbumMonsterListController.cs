/*
 * Album list whose filter step is handed to a filter-option group. On start it sets an empty
 * option list, which also updates the filter button between its active and inactive looks. Options
 * set later take effect the next time the list loads.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.MonsterList.Filter;
using Selririx.Moefan.Controllers.Common;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Album
{
    public class FilterAlbumMonsterListController : AlbumMonsterListController
    {
        public MonsterListFilterOptionGroupController monsterListFilterOptionGroupController;
        private List<MonsterListFilterOptionController> currentFilterOptionControllers;

        public UserMonsterListFilterButtonController filterButtonController;

        public void Start()
        {
            // Runs the base Start first, then resets the filter to an empty option list.
            base.Start();
            SetCurrentFilterOptionControllers(new List<MonsterListFilterOptionController>());
        }

        public void SetCurrentFilterOptionControllers(List<MonsterListFilterOptionController> currentFilterOptionControllers)
        {
            this.currentFilterOptionControllers = currentFilterOptionControllers;
            // The group must receive the options before IsFilterActive is read, or the button
            // would reflect the previous selection.
            monsterListFilterOptionGroupController.SetCurrent(this.currentFilterOptionControllers);

            if (monsterListFilterOptionGroupController.IsFilterActive)
            {
                filterButtonController.SetViewFilterActive();
            }
            else
            {
                filterButtonController.SetViewFilterNegative();
            }
        }

        protected override List<WrappedUserMonster> FilterAlbumMonster(List<WrappedUserMonster> originMonsters)
        {
            // Returns whatever subset the group keeps; an active filter can make the list empty.
            return monsterListFilterOptionGroupController.Filter(originMonsters);
        }
    }
}
