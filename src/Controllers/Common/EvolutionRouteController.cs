/*
 * Fills a row of monster cells with the evolution line of a given monster. The recipe lookup on
 * the monster's id supplies the ids in order. Nothing is shown unless the user has finished the
 * tutorial and the line has at least two entries. The arrow and a third cell appear only for lines
 * of three or more. Every cell has its detail view turned off. A cell can be selected only if it
 * is the shown monster or its id is owned in album or user data. The shown monster's slot plays
 * its target mark.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.Common
{
    public class EvolutionRouteController : SelririxMonoBehaviour
    {
        public List<UserMonsterCellController> userMonsterCells;
        public List<BasicTweenPlayer> targetMarkPlayers;
        public Image arrow;

        private MonsterRecipeDao monsterRecipeDao;

        public void SetEvolutionRoute(WrappedUserMonster wrappedUserMonster)
        {
            monsterRecipeDao = new MonsterRecipeDao();
            var albumMonsterDao = new AlbumMonsterDao();
            var userMonsterDao = new UserMonsterDao();

            long targetMonserId = wrappedUserMonster.Monster.id;
            var evolutionMonsterList = monsterRecipeDao.GetEvolutionMonsterList(targetMonserId);

            // Returning here leaves the object's active state untouched, so the route stays hidden
            // only if it started out inactive.
            if (!ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.IsFinishTutorial())
            {
                return;
            }

            if (evolutionMonsterList.Count <= 1)
            {
                //進化ルートが無い場合
                return;
            }

            gameObject.SetActive(true);
            // A two-stage line fills only cells 0 and 1, so cell 2 is switched on only when the
            // loop below will fill index 2.
            if (evolutionMonsterList.Count >= 3)
            {
                arrow.gameObject.SetActive(true);
                userMonsterCells[2].gameObject.SetActive(true);
            }

            for (int i = 0; i < evolutionMonsterList.Count; i++)
            {
                //進化ルートの画像を設定。タッチで個別表示を行えないようにする。
                var monsterId = evolutionMonsterList[i];
                userMonsterCells[i].LoadImage(evolutionMonsterList[i]);
                userMonsterCells[i].DetailEnable = (false);
                if (!albumMonsterDao.IsOwnedByMonsterId(monsterId) && !userMonsterDao.IsOwnedByMonsterId(monsterId) && monsterId != targetMonserId)
                {
                    userMonsterCells[i].SelectEnable = (false);
                }
                else
                {
                    userMonsterCells[i].SelectEnable = (true);
                }

                if (monsterId == targetMonserId)
                {
                    targetMarkPlayers[i].Play();
                }
            }
        }
    }
}
