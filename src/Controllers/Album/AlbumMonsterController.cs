/*
 * Drives the album window. On start it subscribes to the list controller's cell-tap and
 * render-finished events, then asks the list to load. Once the cells are rendered it shows the
 * owned count and a count read from stored album info, and registers an Android back-key action
 * that closes the window. Tapping a cell opens a monster detail overlay, and a flag keeps a second
 * overlay from opening until the first one reports that it has closed.
 */
using System.Linq;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Common.MonsterCell.Detail;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Album
{
    public class AlbumMonsterController : OverlayWindowContentController
    {
        public GameObject monsterDetailWindowPrefab;
        public Text gotCount;
        public Text myWifeRaceCount;
        public AlbumMonsterListController listController;

        /// <summary>
        /// Guards OnCellTap so fast repeated taps open only one detail overlay; it is cleared by
        /// the overlay's close listener, or at once when no matching entry is found.
        /// </summary>
        private bool opened;

        private void Start()
        {
            Initialize();
        }

        public void OnCloseButton()
        {
            Close();
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
        }

        public void Initialize()
        {
            StartLoading();
        }

        private void StartLoading()
        {
            // Handlers are attached before Load so the render-finished notification raised at the
            // end of loading is not missed.
            this.listController.OnCellTap += OnCellTap;
            this.listController.OnFinishRender += () =>
            {
                ShowRace();

                // The back-key action is pushed only after rendering, so pressing back before the
                // list has finished does not reach this window's Close.
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() =>
                {
                    Close();
                });
            };

            this.listController.Load();
        }
        
        private void ShowRace()
        {
            // Counts the loaded entries for which IsOwned is true, e.g. 10 entries with 3 owned
            // shows "3".
            gotCount.text = "{0}".Formats(listController.CellEntities.Filter(c => listController.IsOwned(c)).Count());

            AlbumInfoDao albumInfoDao = new AlbumInfoDao();

            // Unlike the owned count, this number is taken from persisted album info rather than
            // computed from the list.
            AlbumInfo albumInfo = albumInfoDao.LoadOrException();
            myWifeRaceCount.text = "{0}".Formats(albumInfo.myWifeRaceCount);
        }
        
        public void OnCellTap(AlbumMonsterCellController cellController)
        {
            if (this.opened)
            {
                return;
            }
            
            this.opened = true;
            
            // Finds the album entry whose monster id equals the tapped cell's user monster id,
            // which works because the displayed user monsters are built with their id set to the
            // monster id.
            Option <AlbumMonster> targetCell = 
                this.listController.CellEntities
                    .Map(a => a.Item2)
                    .Filter(l => l.monster.id == cellController.WrappedUserMonster.UserMonster.id)
                    .FirstOption();         
        
            if (targetCell.IsDefined())
            {
                UserMonsterDetailWindowController detailController = 
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<UserMonsterDetailWindowController>(this.monsterDetailWindowPrefab);
                detailController.onCloseListener +=
                    () =>
                    {
                        // Re-enables taps only once the overlay closes.
                        this.opened = false;
                    };
                
                detailController.SetMonster(cellController.WrappedUserMonster, true, false);
            }
            else
            {
                // No entry matched, so the guard is released at once or every later tap would be
                // ignored.
                this.opened = false;
            }
        }
    }
}
