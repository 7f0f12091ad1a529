/*
 * Drives a scripted sequence over the monster catalog screen for a user whose tutorialStatus is
 * MonsterList1. StartTutorial chains talks, waits and restricted taps into one UniRx stream, and
 * each step starts only after the previous one completes. The sequence waits for catalog cells,
 * then steers taps onto the highest-id monster, the detail window's return button, and the
 * oshimusu select and commit buttons, before reporting completion to the server. The lookup
 * helpers run inside the chain, so each one sees the screen as it is at that step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniLinq;
using Selririx.Framework;
using Selririx.Moefan.Controllers.MonsterList;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Tutorial;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Data;
using Selririx.Moefan.Services;


namespace Selririx.Moefan.Controllers.Tutorial.MonsterList1
{


    public class TutorialMonsterListController : TutorialSimpleController
    {

        private readonly string UserMonsterDetailWindowReturnButtonTag = "UserMonsterDetailWindowReturnButton";
        private readonly string MonsterSettingOKButtonTag = "PopupWindowButton1";



        public Button returnButton;
        public Button oshimusuSelectButton;       
        public Button oshimusuSelectCommitButton;

        MonsterCatalogController monsterCatalogController;
        LimitedTapOverlayController organizedMemberAreaOverlayController;
        LimitedTapOverlayController friendAreaOverlayController;
        LimitedTapOverlayController missionAreaOverlayController;
        Button windowReturnButton;
        Button okButton;

        public TutorialMonsterListController()
        {
        }

        /// <summary>
        /// Returns true only when the current user's tutorialStatus equals MonsterList1; any other
        /// status, including later ones, gives false.
        /// </summary>
        public bool IsTutorial()
        {
            if (ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.tutorialStatus == User.TutorialStatus.MonsterList1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The catalog must be stored before the chain runs, because the lookup helpers read it;
        /// the screen's return button is disabled before the sequence begins.
        /// </summary>
        public void StartTutorial(MonsterCatalogController monsterCatalogController)
        {
            this.monsterCatalogController = monsterCatalogController;
            var prefix = "MonsterList1";

            returnButton.interactable = false;

            // StartTalk is called while the chain is assembled, but the lambdas given to
            // StartLimitedTapLazily put off finding the target object and button until their step
            // runs; GetLastMonster would fail before WaitCellsLoaded has seen cells. AddTo(this)
            // disposes the subscription when this component's GameObject is destroyed.
            Observable.FromCoroutine(() => StartTalk("{0}/Explain1".Formats(prefix)))
                .SelectMany(WaitCellsLoaded)
                .SelectMany(StartLimitedTapLazily(() => GetLastMonster(), () => GetLastMonster().GetComponent<Button>(), c => c.ShowArrowPosition = ArrowPosition.Top))
                .SelectMany(WaitDetailLoaded)
                .SelectMany(StartTalk("{0}/Explain2".Formats(prefix)))
                .SelectMany(StartLimitedTapLazily(() => GetUserMonsterDetailWindowReturnButton().gameObject, () => GetUserMonsterDetailWindowReturnButton(), c => c.ShowArrowPosition = ArrowPosition.Top))
                .SelectMany(StartTalk("{0}/Explain3".Formats(prefix)))
                .SelectMany(StartLimitedTapLazily(() => oshimusuSelectButton.gameObject, () => oshimusuSelectButton, c => c.ShowArrowPosition = ArrowPosition.Top))
                .SelectMany(StartLimitedTapLazily(() => GetLastMonster(), () => GetLastMonster().GetComponent<Button>(), c => c.ShowArrowPosition = ArrowPosition.Top))
                .SelectMany(StartLimitedTapLazily(() => oshimusuSelectCommitButton.gameObject, () => oshimusuSelectCommitButton, c => c.ShowArrowPosition = ArrowPosition.Top))
                .SelectMany(StartTalk("{0}/Explain4".Formats(prefix)))
                .SelectMany(SendTutorialFinish)
                .Subscribe()
                .AddTo(this); // トグルがこいつが終わるまで残るように親をthisに指定
        }

        IEnumerator CloseOrganizedMemberArea()
        {
            organizedMemberAreaOverlayController.Close();
            yield return null;
        }
        IEnumerator CloseMissionAreaOverlayController()
        {
            missionAreaOverlayController.Close();
            yield return null;
        }


        /// <summary>
        /// Picks the cell whose user monster has the largest id, so ids 3, 10 and 7 give the cell
        /// with 10. Last throws on an empty catalog, so both uses in the chain come after
        /// WaitCellsLoaded.
        /// </summary>
        GameObject GetLastMonster()
        {
            var cells = this.monsterCatalogController.GetCells();
            return cells.OrderBy(l => l.WrappedUserMonster.UserMonster.id).Last().gameObject;
        }
        /// <summary>
        /// Looks up the tagged button once and caches it in a field. Unity's overloaded null check
        /// treats a destroyed button as null, so a reopened window is searched again. GetComponent
        /// would throw if no object has the tag, so the chain reaches this only after
        /// WaitDetailLoaded has seen the tag.
        /// </summary>
        Button GetUserMonsterDetailWindowReturnButton()
        {
            if (windowReturnButton == null)
            {
                GameObject returnButtonObject = GameObject.FindGameObjectWithTag(UserMonsterDetailWindowReturnButtonTag);
                windowReturnButton = returnButtonObject.GetComponent<Button>();
            }
            return windowReturnButton;
        }
        /// <summary>
        /// Polls at the end of each frame until the catalog reports at least four cells; with no
        /// timeout, it keeps waiting if fewer ever load.
        /// </summary>
        IEnumerator WaitCellsLoaded()
        {
            while (true)
            {
                var cells = monsterCatalogController.GetCells();
                if (4 <= cells.Count) break;
                yield return new WaitForEndOfFrame();
            }
        }
        /// <summary>
        /// Polls each frame until an object tagged as the detail window's return button exists. The
        /// local variable shadows the cached field, so this check does not fill the cache.
        /// </summary>
        IEnumerator WaitDetailLoaded()
        {
            while (true)
            {
                GameObject windowReturnButton = GameObject.FindGameObjectWithTag(UserMonsterDetailWindowReturnButtonTag);
                if (windowReturnButton != null) break;
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Sends the finish request and ends after one frame without waiting for the response. The
        /// success handler does the rest and ends in GoEnd with status Clear and the GameStart
        /// scene.
        /// </summary>
        IEnumerator SendTutorialFinish()
        {
            var apiRequest = new TutorialFinishApiRequest();
            apiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<User>>(
                r =>
                {
                    // Stores the user returned by the server, sends the finish event, and clears
                    // the quest and area state kept in memory storage.
                    ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(r.GetApiResponse().Data.entry);
                    ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SendTutorialFinishEventTracking();
                    QuestService.ReserveUpdate();
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Delete(MemoryStorageManager.StorageKey.QuestTransaction);
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Delete(MemoryStorageManager.StorageKey.QuestFinishResult);
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Delete(MemoryStorageManager.StorageKey.SelectedArea);
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Delete(MemoryStorageManager.StorageKey.SelectedQuest);
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Delete(MemoryStorageManager.StorageKey.OpenedQuest);
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Delete(MemoryStorageManager.StorageKey.OpenedArea);
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Delete(MemoryStorageManager.StorageKey.SelectedAreaId);
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Delete(MemoryStorageManager.StorageKey.SpecialQuestTransition);
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Delete(MemoryStorageManager.StorageKey.OpenedArea);

                    var dao = new TutorialReportStatusDao();
                    // Each custom track is sent only when MarkStatus returns true. Because of the
                    // && short-circuit, MarkStatus(AllFinish) is not called at all when the
                    // background download plan is valid.
                    if (dao.MarkStatus(TutorialReportStatus.ReportStatus.TutorialFinish))
                    {
                        ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.TutorialFinish.ToString());
                    }
                    if (!ApplicationSelririxMonoBehaviour<TutorialBackgroundResourceDownloadManager>.Instance.IsValidPlan() && dao.MarkStatus(TutorialReportStatus.ReportStatus.AllFinish))
                    {
                        ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.AllFinish.ToString());
                    }
                    GoEnd(User.TutorialStatus.Clear, SceneNames.GameStart);
                },
                _ => true);
            apiRequest.Send();
            yield return null;
        }

    }
}
