/*
 * Loads the monster list for the first monster-selection tutorial from the server and shows it as
 * album cells. Load shows the global loading indicator and starts a coroutine that waits a frame
 * and sends the list request. On success, each returned Monster becomes an owned AlbumMonster
 * paired with a WrappedUserMonster built for the current user. The pairs are cached and passed to
 * the base class Render, which calls back OnCellCreated, OnCellPreLoad and OnCellUnLoad for each
 * cell, and OnAllCellLoaded at the end. Awake must run before Load, because the success path uses
 * the DAOs it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Controllers.Album;
using Selririx.Moefan.Managers;
using UniRx;

namespace Selririx.Moefan.Controllers.Tutorial.MonsterSelect1
{
    public class TutorialMonsterSelect1ListController : AnsyncLoadListController<Tuple<WrappedUserMonster, AlbumMonster>, AlbumMonsterCellController>
    {
        public MonsterListSortOptionController sortOptionController;
        protected AlbumMonsterDao albumMonsterDao;
        protected MonsterParameterDao monsterParameterDao;
        protected UserMonsterDao userMonsterDao;

        /// <summary>
        /// Tap and long-tap handlers are copied onto each cell when it is created, so subscribe
        /// before calling Load; assigning a delegate copies its current handlers, so handlers added
        /// later never reach cells that already exist.
        /// </summary>
        public event Action<AlbumMonsterCellController> OnCellTap;
        public event Action<AlbumMonsterCellController> OnCellLongTap;
        /// <summary>
        /// Raised from OnAllCellLoaded once the base class reports that every cell has loaded.
        /// </summary>
        public event Action OnFinishRender;

        /// <summary>
        /// Holds the list from the last successful request; it is replaced on each success and
        /// stays null until the first one.
        /// </summary>
        private List<Tuple<WrappedUserMonster, AlbumMonster>> currentWrappedUserMonsters;

        void Awake()
        {
            albumMonsterDao = new AlbumMonsterDao();
            monsterParameterDao = new MonsterParameterDao(new ConfigurationDao());
            userMonsterDao = new UserMonsterDao();
        }

        /// <summary>
        /// The list stays empty until the request succeeds; the loaded data then goes straight to
        /// Render.
        /// </summary>
        public void Load()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>
                .Instance
                .ShowLoadIndicator();

            StartCoroutine(
                    AnsyncLoadAlbumMonsters(
                        delegate (List<Tuple<WrappedUserMonster, AlbumMonster>> loadedData)
                        {
                            this.Render(loadedData);
                        }
                    ));
        }

        private IEnumerator AnsyncLoadAlbumMonsters(Action<List<Tuple<WrappedUserMonster, AlbumMonster>>> callback)
        {

            // The user id is read before the frame wait and captured by the success handler, so
            // every user monster built from this response belongs to the user who was current when
            // the coroutine started.
            long currentUserId = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.id;

            // This will allow the scene to load before rendering the cells.
            yield return new WaitForEndOfFrame();
            
            
            TutorialMonsterSelect1ListApiRequest request = new
                TutorialMonsterSelect1ListApiRequest();
            ApiRequestHandlerBasic<ApiDataList<Monster>> handler =
                new ApiRequestHandlerBasic<ApiDataList<Monster>>(
                        delegate (ApiRequest<ApiDataList<Monster>> res)
                        {
                            List<Monster> monsters = res.GetApiResponse().Data.entry;
                            // Each monster in the response becomes an AlbumMonster with isOwned
                            // set to true; monster is the only other field filled in.
                            List<AlbumMonster> albumMonsters = monsters.Map(
                                    monster =>
                                    {
                                        AlbumMonster albumMonster
                                               = new AlbumMonster();
                                        albumMonster.isOwned = true;
                                        albumMonster.monster = monster;
                                        return albumMonster;
                                    }
                                );
                            this.currentWrappedUserMonsters =
                                albumMonsters.Map(
                                        albumMonster =>
                                        {
                                            // The parameter is looked up by monster and unwrapped
                                            // with Get; the same parameter object feeds both the
                                            // user monster conversion and the WrappedUserMonster.
                                            MonsterParameter monsterParameter = this.monsterParameterDao.FindBy(albumMonster.monster).Get();
                                            UserMonster userMonster
                                                = CreateUserMonster(currentUserId, albumMonster, monsterParameter);

                                            return new Tuple<WrappedUserMonster, AlbumMonster>(
                                                    new WrappedUserMonster(userMonster, monsterParameter),
                                                    albumMonster);
                                        }
                                    );

                            callback(this.currentWrappedUserMonsters);
                        },
                        delegate (ApiRequest<ApiDataList<Monster>> res)
                        {
                            // The error callback returns true for every failed request; what that
                            // value controls is decided inside ApiRequestHandlerBasic.
                            return true;
                        }
                    );
            handler.EnableSinglePopup = true;
            // The handler must be attached before Send, because its success callback is the only
            // path to the cached list and to Render.
            request.ApiRequestHandler = handler;
            request.Send();
        }
        /// <summary>
        /// Override point for turning an AlbumMonster and its parameter into a UserMonster; the
        /// default passes the captured user id to AlbumMonsterDao.ConvertToUserMonster.
        /// </summary>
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

        protected override void OnCellCreated(Tuple<WrappedUserMonster, AlbumMonster> entity, AlbumMonsterCellController cellController)
        {
            if (this.OnCellTap != null)
            {
                cellController.onCellTap = this.OnCellTap;
            }
            if (this.OnCellLongTap != null)
            {
                cellController.onCellLongTap = this.OnCellLongTap;
            }
            // Only the WrappedUserMonster half of the pair reaches the cell, and IsOwned is forced
            // to true to match the flag set while loading.
            cellController.SetMonster(entity.Item1);
            cellController.IsOwned = true;
        }

        protected override void OnCellPreLoad(AlbumMonsterCellController cellController)
        {
            cellController.SetImageActive(true);
            cellController.LoadImage();
        }

        protected override void OnCellUnLoad(AlbumMonsterCellController cellController)
        {
            // Unloading only hides the image, so a cell that becomes visible again goes through
            // OnCellPreLoad and loads its image again.
            cellController.SetImageActive(false);
        }
    }
}
