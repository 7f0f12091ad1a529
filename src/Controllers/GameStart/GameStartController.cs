/*
 * Routes a returning player to the scene that matches their saved tutorial progress, once the
 * tutorial background download check finishes. Awake passes TutorialTransition to that check as
 * its callback. TutorialTransition switches on the current user's tutorialStatus and, in some
 * cases, moves that status forward or back before loading a scene. ProcessTutorialSkip sends a
 * skip request; on success it refreshes local user and monster data, records tutorial report
 * milestones and then runs the caller's continuation.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.GameStart
{
    public class GameStartController : SelririxMonoBehaviour
    {
        void Awake()
        {
            // TutorialTransition runs only from inside this callback, after the background
            // download check has reported back, so no scene is chosen before that.
            TutorialBackgroundResourceDownloadManager.Instance.CheckBackgroundDownload(() =>
            {
                TutorialTransition();
            });
        }

        void ProcessTutorialSkip(Action onSuccess)
        {
            var apiRequest = new TutorialSkipApiRequest();
            // All the work happens in the success callback: data is saved and milestones are
            // recorded before onSuccess runs, so the continuation sees the refreshed user data.
            apiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<TutorialSkipResult>>(
                r =>
                {
                    var result = r.GetApiResponse().Data.entry;
                    // Local user and monster state are replaced with the copies from the response
                    // entry before any milestone is marked.
                    UserDataManager.Instance.Renew(result.user);
                    new UserMonsterDao().Save(result.userMonsters);
                    var dao = new TutorialReportStatusDao();
                    // Each milestone is sent to the Tutorial track only when MarkStatus returns
                    // true for it. A false result skips that track call, and the remaining
                    // milestones are still checked in tutorial order.
                    if (dao.MarkStatus(TutorialReportStatus.ReportStatus.TutorialStart))
                    {
                        KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.TutorialStart.ToString());
                    }
                    if (dao.MarkStatus(TutorialReportStatus.ReportStatus.FirstBattleEnded))
                    {
                        KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.FirstBattleEnded.ToString());
                    }
                    if (dao.MarkStatus(TutorialReportStatus.ReportStatus.FirstBattleAfterStoryEnded))
                    {
                        KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.FirstBattleAfterStoryEnded.ToString());
                    }
                    if (dao.MarkStatus(TutorialReportStatus.ReportStatus.SecondBattleEnded))
                    {
                        KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.SecondBattleEnded.ToString());
                    }
                    if (dao.MarkStatus(TutorialReportStatus.ReportStatus.ThirdBattleEnded))
                    {
                        KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.ThirdBattleEnded.ToString());
                    }

                    // The skip itself is always tracked, with no label, after the milestone checks
                    // and before onSuccess.
                    KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.SkipTutorial, null);
                    onSuccess();
                },
                a => true
            );
            apiRequest.Send();
        }

        void TutorialTransition()
        {
            var tutorialStatus = UserDataManager.Instance.CurrentUser.tutorialStatus;
            // Each case loads one scene. Some cases first rewrite tutorialStatus, so the stored
            // status already names the next step when the scene starts.
            switch (tutorialStatus)
            {
                case User.TutorialStatus.Story1:
                    SceneManager.Instance.Load(SceneNames.TutorialStory1);
                    break;
                case User.TutorialStatus.Battle1:
                    // Entering Battle uses LoadWithProgress, while the other scene changes use
                    // plain Load.
                    SceneManager.Instance.LoadWithProgress(SceneNames.Battle);
                    break;
                case User.TutorialStatus.Date1:
                    SceneManager.Instance.Load(SceneNames.TutorialDate1);
                    break;
                case User.TutorialStatus.Home1:
                    SceneManager.Instance.Load(SceneNames.Home);
                    break;
                case User.TutorialStatus.Quest1:
                    SceneManager.Instance.Load(SceneNames.QuestTop);
                    break;
                case User.TutorialStatus.Battle2:
                    // クエストに挑戦途中ならバトルから再会する
                    var transMaybe = MemoryStorageManager.Instance.Load<QuestTransaction>(MemoryStorageManager.StorageKey.QuestTransaction);
                    // A quest transaction found in memory storage is saved back under the same key
                    // before Battle loads. With none, the status is set back to Quest1 and
                    // QuestTop opens.
                    if (transMaybe.IsDefined())
                    {
                        MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.QuestTransaction, transMaybe.Get());
                        SceneManager.Instance.LoadWithProgress(SceneNames.Battle);
                    }
                    else
                    {
                        // チュートリアルを再度進める
                        UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.Quest1);
                        SceneManager.Instance.Load(SceneNames.QuestTop);
                    }
                    break;
                // BattleResult1 is advanced to Quest2 and opens QuestTop, the same scene the
                // Quest2 case loads.
                case User.TutorialStatus.BattleResult1:
                    UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.Quest2);
                    SceneManager.Instance.Load(SceneNames.QuestTop);
                    break;
                case User.TutorialStatus.Quest2:
                    SceneManager.Instance.Load(SceneNames.QuestTop);
                    break;
                case User.TutorialStatus.TeamOrganization1:
                    SceneManager.Instance.Load(SceneNames.QuestPreparation);
                    break;
                case User.TutorialStatus.Battle3:
                    // クエストに挑戦途中ならバトルから再会する
                    var transMaybe3 = MemoryStorageManager.Instance.Load<QuestTransaction>(MemoryStorageManager.StorageKey.QuestTransaction);
                    // This is the same check as Battle2, except that with no transaction the
                    // status rolls back to Quest2 rather than Quest1.
                    if (transMaybe3.IsDefined())
                    {
                        MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.QuestTransaction, transMaybe3.Get());
                        SceneManager.Instance.LoadWithProgress(SceneNames.Battle);
                    }
                    else
                    {
                        // チュートリアルを再度進める
                        UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.Quest2);
                        SceneManager.Instance.Load(SceneNames.QuestTop);
                    }
                    break;
                case User.TutorialStatus.Home2:
                    SceneManager.Instance.Load(SceneNames.Home);
                    break;
                case User.TutorialStatus.Gacha1:
                    // Gacha1 is moved on to MonsterSelect1 and opens that step's scene, matching
                    // the MonsterSelect1 case below.
                    UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.MonsterSelect1);
                    SceneManager.Instance.Load(SceneNames.TutorialMonsterSelect1);
                    break;
                case User.TutorialStatus.Gacha1Result:
                    // Gacha1Result and MonsterSelect1Result both advance to MonsterList1 and open
                    // MonsterList.
                    UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.MonsterList1);
                    SceneManager.Instance.Load(SceneNames.MonsterList);
                    break;
                case User.TutorialStatus.MonsterSelect1:
                    SceneManager.Instance.Load(SceneNames.TutorialMonsterSelect1);
                    break;
                case User.TutorialStatus.MonsterSelect1Result:
                    UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.MonsterList1);
                    SceneManager.Instance.Load(SceneNames.MonsterList);
                    break;
                case User.TutorialStatus.MonsterList1:
                    SceneManager.Instance.Load(SceneNames.MonsterList);
                    break;
                case User.TutorialStatus.MonsterList2:
                    SceneManager.Instance.Load(SceneNames.MonsterList);
                    break;
                case User.TutorialStatus.Clear:
                    // After the background download mode is reset, a valid plan shows the load
                    // indicator and waits for StopDownload to call back before going to
                    // ResourceDownload. Without a valid plan, the download is stopped with no
                    // callback and Home loads at once.
                    TutorialBackgroundResourceDownloadManager.Instance.ResetBackgroundDownloadMode();
                    if (TutorialBackgroundResourceDownloadManager.Instance.IsValidPlan())
                    {
                        GlobalMenuManager.Instance.ShowLoadIndicator();
                        TutorialBackgroundResourceDownloadManager.Instance.StopDownload(() =>
                        {
                            GlobalMenuManager.Instance.HideLoadIndicator();
                            SceneManager.Instance.Load(SceneNames.ResourceDownload);
                        });
                    }
                    else
                    {
                        TutorialBackgroundResourceDownloadManager.Instance.StopDownload(null);
                        SceneManager.Instance.Load(SceneNames.Home);
                    }
                    break;
                // Any status not matched by a case above goes straight to Home.
                default:
                    SceneManager.Instance.Load(SceneNames.Home);
                    break;
            }
        }
    }
}
