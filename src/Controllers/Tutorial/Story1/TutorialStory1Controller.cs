/*
 * Plays the opening story tutorial and ends it with status Battle1. Start reads the skip-button
 * flag and the target scene from memory storage, falling back to GameStart when no scene is
 * stored. For GameStart it also reports a tutorial-start KPI event. It then prepares the file
 * storage directory, starts the Date BGM, and runs a chain: talk, background, second talk, BGM
 * fade-out, then the scene change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using Obsu = UniRx.Observable;


namespace Selririx.Moefan.Controllers.Tutorial.Story1
{
    public class TutorialStory1Controller : TutorialSimpleController
    {
        public GameObject backgroundParentObject;

        void Start()
        {
            // When no flag is stored, StoryPlayerSkipButtonActive keeps the value it already had.
            var storyPlayerSkipButtonActive = ApplicationSelririxMonoBehaviour<MemoryStorageManager>
                .Instance.PopLoad<bool>(MemoryStorageManager.StorageKey.StoryPlanSkipActive);
            if (storyPlayerSkipButtonActive.IsDefined())
            {
                this.StoryPlayerSkipButtonActive = storyPlayerSkipButtonActive.Get();
            }

            var nextScene = ApplicationSelririxMonoBehaviour<MemoryStorageManager>
                .Instance.PopLoad<SceneNames>(MemoryStorageManager.StorageKey.StoryPlanNextScene);
            var scene = SceneNames.GameStart;
            if (nextScene.IsDefined())
            {
                scene = nextScene.Get();
            }

            // The KPI event is sent only for the GameStart destination, and only when MarkStatus
            // returns true for TutorialStart.
            if (scene == SceneNames.GameStart)
            {
                var tutorialReportStatusDao = new TutorialReportStatusDao();
                if (tutorialReportStatusDao.MarkStatus(TutorialReportStatus.ReportStatus.TutorialStart))
                {
                    ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(
                            KPIManager.TrackTarget.Tutorial,
                            TutorialReportStatus.ReportStatus.TutorialStart.ToString());
                }
            }

            ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.InitializeDirectory();

            AudioManager.PlayForBGMByBGMKey(BGMKey.Date);

            // Each step starts only after the previous one completes, so the background appears
            // between the two talks.
            Obsu.FromCoroutine(() => this.StartTalk("Story1/tutorial_story1_01"))
                .SelectMany(this.ShowBackground)
                .SelectMany(this.StartTalk("Story1/tutorial_story1_02"))
                .SelectMany(this.StopBGM())
                .SelectMany(this.StartEnd(User.TutorialStatus.Battle1, scene))
                .Subscribe()
                .AddTo(this);
        }

        IEnumerator StopBGM()
        {
            // Fades out the BGM, then yields one frame before the chain moves on.
            AudioManager.Stop(fade: true);
            yield return null;
        }

        IEnumerator ShowBackground()
        {
            // The area background is read with fixed arguments and attached under
            // backgroundParentObject.
            var backgroundObject = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance
                .ReadAreaBackground(8L, "normal");
            backgroundParentObject.AppendChild(backgroundObject);
            yield return null;
        }
    }
}
