/*
 * Builds the album monster list shown in cells. A coroutine loads album entries, pairs each with a
 * user monster and its parameters, runs them through a filter and the sort option, and passes the
 * pairs in sorted order to the base class's Render. It yields a frame between stages to spread the
 * work. Subclasses change the source, filter and user monster construction through three virtual
 * hooks. Base-class callbacks wire tap events and ownership into each cell, toggle cell images as
 * cells load and unload, and raise OnFinishRender once every cell is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using ICSharpCode.SharpZipLib.Zip;
using UniRx;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Album
{
    public class AlbumMonsterListController : AnsyncLoadListController<Tuple<WrappedUserMonster, AlbumMonster>, AlbumMonsterCellController>
    {
        public MonsterListSortOptionController sortOptionController;

        public event Action<AlbumMonsterCellController> OnCellTap;
        public event Action<AlbumMonsterCellController> OnCellLongTap;
        public event Action OnFinishRender;

        protected AlbumMonsterDao albumMonsterDao;
        protected MonsterParameterDao monsterParameterDao;
        protected UserMonsterDao userMonsterDao;

        /// <summary>
        /// Holds every pair from the last load, before filtering and sorting, so GetGotCount counts
        /// filtered-out entries too; it stays null until the first load reaches its assignment.
        /// </summary>
        private List<Tuple<WrappedUserMonster,AlbumMonster>> currentWrappedUserMonsters;

        private void Awake()
        {
            // The DAOs are created in Awake because Load and IsOwned depend on them.
            albumMonsterDao = new AlbumMonsterDao();
            monsterParameterDao = new MonsterParameterDao(new ConfigurationDao());
            userMonsterDao = new UserMonsterDao();
        }
        
        public void Load()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
            StartCoroutine(AnsyncLoadAlbumMonsters(loadedData => {
                this.Render(loadedData);
            }));
        }

        private IEnumerator AnsyncLoadAlbumMonsters(Action<List<Tuple<WrappedUserMonster, AlbumMonster>>> callback)
        {
            // The user id is read once, before the first yield, and used for every constructed
            // user monster.
            long userId = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.id;
            
            List<AlbumMonster> album = LoadAlbumMonster();
            
            yield return new WaitForEndOfFrame();
            
            this.currentWrappedUserMonsters = album
                .Map(
                    (albumMonster) =>
                    {
                        // Get assumes every album monster has parameter data.
                        MonsterParameter monsterParameter = this.monsterParameterDao.FindBy(albumMonster.monster).Get();
                        UserMonster userMonster = this.CreateUserMonster(userId, albumMonster, monsterParameter);

                        return new Tuple<WrappedUserMonster, AlbumMonster>(new WrappedUserMonster(userMonster, monsterParameter), albumMonster);
                    }
                );
            yield return new WaitForEndOfFrame();

            // Only the wrapped monsters go through the filter and the sort, because both work on
            // WrappedUserMonster lists; the pairs are rebuilt afterwards.
            List<WrappedUserMonster> currentWrappedMonster = this.currentWrappedUserMonsters.Map(c => c.Item1);
            
            currentWrappedMonster = FilterAlbumMonster(currentWrappedMonster);
            
            // The return value is not used; the loop below follows the order of
            // currentWrappedMonster as it stands after this call.
            this.sortOptionController.Sort(currentWrappedMonster);

            yield return new WaitForEndOfFrame();

            List<Tuple<WrappedUserMonster,AlbumMonster>> currentWrappedAlbumMonsters = new List<Tuple<WrappedUserMonster, AlbumMonster>>();
            // Maps each filtered, sorted monster back to its pair by monster id, e.g. sorted ids
            // [7, 3] give the pair for 7 then the pair for 3; Find takes the first pair with that
            // id, and monsters with no pair are skipped.
            foreach (WrappedUserMonster wrappedUserMonster in currentWrappedMonster)
            {
                Tuple<WrappedUserMonster,AlbumMonster> magicBox = this.currentWrappedUserMonsters.Find(l => l.Item1.Monster.id == wrappedUserMonster.Monster.id);
                if (magicBox != null)
                {
                    currentWrappedAlbumMonsters.Add(magicBox);
                }
            }

            // In Load this callback is Render, which creates the cells.
            callback(currentWrappedAlbumMonsters);
        }

        protected virtual List<AlbumMonster> LoadAlbumMonster()
        {
            return this.albumMonsterDao.SelectAll();
        }

        protected virtual List<WrappedUserMonster> FilterAlbumMonster(List<WrappedUserMonster> originMonsters)
        {
            return originMonsters;
        }

        protected virtual UserMonster CreateUserMonster(long userId, AlbumMonster albumMonster, MonsterParameter monsterParameter)
        {
            return this.albumMonsterDao.ConvertToUserMonster(userId, albumMonster, monsterParameter);
        }

        protected override void OnAllCellLoaded()
        {
            if (this.OnFinishRender != null)
            {
                this.OnFinishRender();
            }
        }

        protected override void OnCellCreated(Tuple<WrappedUserMonster,AlbumMonster> entity, AlbumMonsterCellController cellController)
        {
            // The event's current delegate is copied into the cell when it is created, so handlers
            // added later do not reach cells that already exist.
            if (this.OnCellTap != null)
            {
                cellController.onCellTap = OnCellTap;
            }
            
            if (this.OnCellLongTap != null)
            {
                cellController.onCellLongTap = OnCellLongTap;
            }
            
            cellController.SetMonster(entity.Item1);
            // Ownership is stored on the cell here, when the cell is created.
            cellController.IsOwned = this.IsOwned(entity);
        }
        
        protected override void OnCellPreLoad(AlbumMonsterCellController cellController)
        {
            // Images are switched on and loaded only as a cell comes into use and switched off
            // again in OnCellUnLoad.
            cellController.SetImageActive(true);
            cellController.LoadImage();
        }
        
        protected override void OnCellUnLoad(AlbumMonsterCellController cellController)
        {
            cellController.SetImageActive(false);            
        }

        public bool IsOwned(Tuple<WrappedUserMonster,AlbumMonster> monster)
        {
            // An entry counts as owned if the album entry says so or if the user owns a monster
            // matching this monster's battle image id.
            return monster.Item2.isOwned || this.userMonsterDao.IsOwnedByMonsterId(monster.Item1.Monster.GetBattleImageId());
        }

        public int GetGotCount()
        {
            return this.currentWrappedUserMonsters.Filter(c => IsOwned(c)).Count;
        }
    }
}
