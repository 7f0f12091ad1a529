/*
 * Runs a monster selection screen. On start, it clears the global menu layout, starts the
 * companion talk controller and loads the list, whose render, tap and long-tap events are wired to
 * this component. A tap marks one cell as selected; a long tap opens a detail overlay, and the
 * opened flag allows only one overlay at a time. Confirming the popup sends a commit request; on
 * success the user, the owned monster and the album state are saved locally, the get effect plays,
 * and control passes to the result controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Album;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Controllers.Common.MonsterCell.Detail;
using Selririx.Moefan.Controllers.Common.MonsterGet;

namespace Selririx.Moefan.Controllers.Tutorial.MonsterSelect1 
{
    public class TutorialMonsterSelect1Controller : SelririxMonoBehaviour
    {
        public TutorialMonsterSelect1ListController listController;
        public MonsterSelect1Result.TutorialMonsterSelect1ResultController tutorialMonsterSelect1ResultController;
        private bool opened = false;
        private object lockObject = new object();

        public GameObject monsterDetailWindowPrefab;
        public GameObject monsterGetDirectorPrefab;

        AlbumMonsterCellController selectedCellController;
        public GameObject enterButtonImage;

        public TutorialMonsterSelect1JsonController tutorialMonsterSelect1SubController;

        //ダイアログ
        public GameObject popupWindowTutorialSelection1;


        private void Start()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.None);
            tutorialMonsterSelect1SubController.StartTutorial();
            Initialize();

        }
        public void Initialize()
        {
            StartLoading();
        }

        /// <summary>
        /// Handlers are attached before Load so events raised during loading reach them. Calling
        /// this a second time would attach every handler again, and each event would then run its
        /// handler twice.
        /// </summary>
        void StartLoading()
        {
            listController.OnCellTap += OnCellTap;
            listController.OnCellLongTap += OnCellLongTap;
            listController.OnFinishRender += () =>
            {
                // With no entities there is nothing to select, so an alert is shown, and its
                // callback loads the Title scene.
                if (listController.CellEntities.Count == 0)
                {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow("エラー", "表示できるモン娘がいません",
                        () =>
                        {
                            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                        });
                }
            };
            listController.Load();
        }

        /// <summary>
        /// Only one cell stays selected at a time: the previous cell is cleared before the new one
        /// is marked. The enter button becomes interactable as soon as any cell is tapped, and
        /// tapping the same cell again simply reselects it.
        /// </summary>
        public void OnCellTap(AlbumMonsterCellController cellController)
        {
            if (selectedCellController != null)
            {
                selectedCellController.SetSelected(false);
            }
            selectedCellController = cellController;
            selectedCellController.SetSelected(true);
            enterButtonImage.GetComponent<Button>().interactable = true;
        }

        public void OnCellLongTap(AlbumMonsterCellController cellController)
        {
            // The opened flag stops a second long tap from opening another overlay. It is reset
            // when the overlay closes, or at once if no entity matches.
            if (opened) return;

            opened = true;
            // CellEntities holds pairs. The second item's monster id is compared with the tapped
            // cell's monster id, and only the first match is used.
            var m = listController.CellEntities.Map(a => a.Item2)
                .Filter(l => l.monster.id == cellController.WrappedUserMonster.UserMonster.monster.id)
                .FirstOption();

            if (m.IsDefined())
            {
                var detail = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<UserMonsterDetailWindowController>(monsterDetailWindowPrefab);
                detail.onCloseListener += () => { opened = false; };
                detail.SetMonster(cellController.WrappedUserMonster, true, false);
            }
            else
            {
                opened = false;
            }
        }

        /// <summary>
        /// Reads selectedCellController, so a cell must have been tapped first; OnCellTap is what
        /// makes the enter button interactable in this component.
        /// </summary>
        public void OnEnterButtonTap()
        {

            PopupWindowView popup = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
            popup.Initialize("確認", view =>
            {
                var prefab = Instantiate(popupWindowTutorialSelection1);
                var popupResult = prefab.GetComponent<TutorialMonsterSelect1PopupWindowController>();
                popupResult.SetMonster(selectedCellController.WrappedUserMonster);
                return prefab;
            });
            // OK dismisses the popup and shows the load indicator before sending. The request's
            // success and failure handlers both hide the indicator again, while Cancel only
            // dismisses the popup.
            popup.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (a, b) =>
            {
                popup.Dismiss();

                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
                RequestTutorialMonsterSelect1Commit(selectedCellController.WrappedUserMonster.Monster);
            }));

            popup.AddAction(new PopupWindowAction(PopupWindowActionType.Cancel, (a, b) => { popup.Dismiss(); }));
            popup.Show(true);
        }

        /// <summary>
        /// Wraps the single monster in a list, since AppendUserMonster is passed a list.
        /// </summary>
        private void SaveSelect1CommitResultUserMonster(UserMonster userMonster)
        {
            var userMonsterDao = new UserMonsterDao();
            userMonsterDao.AppendUserMonster(new List<UserMonster>
            {
                userMonster
            });
        }

        private void SaveSelect1CommitResultAlbumMonster(UserMonster userMonster)
        {
            var albumMonsterDao = new AlbumMonsterDao();
            albumMonsterDao.MarkOwned(new List<Monster> { userMonster.monster });
        }

        /// <summary>
        /// On success the steps run in this order: renew the user, save the received monster to the
        /// user monster and album stores, mark tracking, hide the indicator, then play the get
        /// effect, whose completion starts the result explanation. On failure the handler hides the
        /// indicator and returns true.
        /// </summary>
        private void RequestTutorialMonsterSelect1Commit(Monster selectedMonster)
        {
            var apiRequest = new TutorialMonsterSelect1CommitApiRequest(selectedMonster.id);
            var apiRequestHandler =
                new ApiRequestHandlerBasic<ApiDataSimple<TutorialMonsterSelect1CommitResult>>(
                    (res) =>
                    {
                        var tutorialMonsterSelect1CommitResult = res.GetApiResponse().Data.entry;
                        ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(tutorialMonsterSelect1CommitResult.user);
                        SaveSelect1CommitResultUserMonster(tutorialMonsterSelect1CommitResult.gotUserMonster.monster);
                        SaveSelect1CommitResultAlbumMonster(tutorialMonsterSelect1CommitResult.gotUserMonster.monster);

                        TrackMonsterSelect1Commit();

                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
                        ShowFirstGetEffect(tutorialMonsterSelect1CommitResult.gotUserMonster.monster,
                            () =>
                            {
                                tutorialMonsterSelect1ResultController.StartExplainTutorial();
                            });
                    },
                    (res) =>
                    {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
                        return true;
                    });
            apiRequest.ApiRequestHandler = apiRequestHandler;
            apiRequest.Send();
        }

        private void TrackMonsterSelect1Commit()
        {
            var dao = new TutorialReportStatusDao();
            var status = TutorialReportStatus.ReportStatus.MonsterSelectEnded;
            // The custom track is sent only when MarkStatus returns true for MonsterSelectEnded.
            if (dao.MarkStatus(status))
            {
                ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, status.ToString());
            }
        }


        /// <summary>
        /// Fades out over 0.30 seconds, then builds and plays the effect inside the fade callback.
        /// The director object is destroyed before the callback runs, so the next step starts with
        /// the effect removed.
        /// </summary>
        private void ShowFirstGetEffect(UserMonster userMonster, Action callback)
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.30f, () =>
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.None);
                var director = Instantiate(monsterGetDirectorPrefab);
                var monsterGetDirection = director.GetComponent<MonsterGetDirectionController>();

                var monsterParameterDao = new MonsterParameterDao(new ConfigurationDao());
                var p = monsterParameterDao.FindBy(userMonster);
                var monsterParameter = p.GetOrException();
                var wrappedUserMonster = new WrappedUserMonster(userMonster, monsterParameter);
                monsterGetDirection.Initialize(wrappedUserMonster, true, false);
                monsterGetDirection.Render(() =>
                {
                    Destroy(director);
                    callback();
                });
            });
        }

    }
}
