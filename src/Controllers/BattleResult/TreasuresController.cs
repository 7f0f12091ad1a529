/*
 * Builds and then reveals the treasure chests on the battle result screen. Initialize places one
 * treasure cell per obtained monster into the preset treasure slots, in list order, sized as a
 * closed chest. OpenTreasures later opens the cells one after another and switches each slot's
 * grid to the revealed-monster size. When every cell has opened, subscribers of
 * onOpenTreasuresAfter are notified, so Initialize must run before OpenTreasures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Common.TreasureCell;
using Selririx.Moefan.Data.Dao;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Selririx.Moefan.Controllers.BattleResult
{
    public class TreasuresController : SelririxMonoBehaviour
    {
        public List<GameObject> treasures;
        public GameObject treasureCellPrefab;
        public Vector2 tresureCellSize;
        public RectOffset tresureCellPadding;
        public Vector2 userMonsterCellSize;
        public RectOffset userMonsterCellPadding;

        public event System.Action onOpenTreasuresAfter
        {
            // The accessors lock on the instance so that adding and removing handlers cannot
            // interleave.
            add { lock (this) { onOpenTreasuresAfterEvent += value; } }
            remove { lock (this) { onOpenTreasuresAfterEvent -= value; } }
        }

        /// <summary>
        /// Starts as an empty delegate, so it can be raised without a null check even when nothing
        /// has subscribed.
        /// </summary>
        private System.Action onOpenTreasuresAfterEvent = () => { };

        private MonsterParameterDao monsterParameterDao;
        private List<TreasureCellController> cellControllers;

        public void Initialize(List<GotUserMonster> gotUserMonsters)
        {
            var configurationDao = new ConfigurationDao();
            monsterParameterDao = new MonsterParameterDao(configurationDao);

            cellControllers = new List<TreasureCellController>();

            gotUserMonsters.ZipWithIndex().ForEach((l) =>
            {
                var gotUserMonster = l.Item1;
                var monster = gotUserMonster.monster.monster;
                // A monster with no parameter entry stops the whole setup here.
                var parameter = monsterParameterDao.FindBy(monster).GetOrException();
                var wrappedUserMonster = new WrappedUserMonster(gotUserMonster.monster, parameter);

                var treasureIndex = l.Item2;
                // The list index picks the slot, so there must be at least as many slots as
                // obtained monsters. A longer list throws from the List indexer.
                var treasureObject = treasures[treasureIndex];

                var treasureCellObject = GameObject.Instantiate(treasureCellPrefab);

                treasureObject.AppendChild(treasureCellObject);
                var gridLayoutGroup = treasureObject.GetComponent<GridLayoutGroup>();
                gridLayoutGroup.padding = tresureCellPadding;
                gridLayoutGroup.cellSize = tresureCellSize;

                var cellController = treasureCellObject.GetComponent<TreasureCellController>();
                cellController.Initialize(wrappedUserMonster, gotUserMonster.isFirst, true);

                cellControllers.Add(cellController);
            });
        }

        public void OpenTreasures()
        {
            StartCoroutine(DoOpenTreasures());
        }

        private IEnumerator DoOpenTreasures()
        {
            var wait = false;
            
            foreach(var cellController in cellControllers)
            {
                // Set before Open, so a callback that fires at once clears it and the loop below
                // never yields.
                wait = true;

                cellController.Open(() =>
                {
                    var gridLayoutGroup = cellController.transform.parent.GetComponent<GridLayoutGroup>();
                    gridLayoutGroup.padding = userMonsterCellPadding;
                    gridLayoutGroup.cellSize = userMonsterCellSize;

                    wait = false;
                });

                // Polls once per frame, so the next chest does not start until the current one
                // reports it has opened. With an empty cell list the event is raised immediately.
                while(wait)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            onOpenTreasuresAfterEvent();
        }

    }
}
