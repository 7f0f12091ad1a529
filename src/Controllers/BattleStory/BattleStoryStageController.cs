/*
 * Plays the story attached to a quest, then moves on to the scene queued for it. Start reads the
 * story plan, skip flag, background id and next scene from memory storage, builds a story player,
 * and shows a title logo before playing the story. After the story it may run an osawari segment
 * and then a follow-up story. Both are chosen from the plan type and play only if their scenario
 * exists. Every path ends in Skip, which fades out and loads the next scene. Skip is public, so it
 * can also be called to leave early.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using JsonFx.Json;
using System;
using UnityEngine.UI;
using UnityEngine;
using UniRx;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.BattleStory
{
    public class BattleStoryStageController : SelririxMonoBehaviour
    {
        public GameObject storyPlayerPrefab;
        public DateSpotLogoController logoController;
        /// <summary>
        /// Replaced when the follow-up story starts. Skip and the osawari setup always use the
        /// current instance.
        /// </summary>
        StoryPlayerController storyPlayerController;


        public GameObject osawariPrefab;
        public Sprite osawariBackgroundSprite;

        private ConfigurationDao configurationDao;

        public Vector3 storyPlayerPosition;
        public Vector3 osawariPlayerPosition;
        public float storyPlayerCameraDepth;
        public float osawariPlayerCameraDepth;

        public Button skipButton;
        public Button skipButtonForBottom;

        /// <summary>
        /// Read once in Start. Its type decides which osawari and follow-up scenarios are tried.
        /// </summary>
        private QuestResourceManager.StoryPlan storyPlan;
        private SceneNames nextSceneName;
        private bool isSkipActive;

        void Start()
        {
            configurationDao = new ConfigurationDao();
            // A missing plan falls back to the QuestBegin story of quest 1. The background id and
            // next scene below have no fallback and throw when absent.
            storyPlan = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance
                    .PopLoad<QuestResourceManager.StoryPlan>(MemoryStorageManager.StorageKey.StoryPlan)
                    .GetOrElse(new QuestResourceManager.StoryPlan(1, QuestResourceManager.StoryPlan.Type.QuestBegin));

            // The skip flag is optional and defaults to false, which keeps both skip buttons
            // hidden for the whole sequence.
            var storyPlanSkipActive = false;
            var skipActiveOption = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance
                                    .PopLoad<bool>(MemoryStorageManager.StorageKey.StoryPlanSkipActive);
            if (skipActiveOption.IsDefined()) storyPlanSkipActive = skipActiveOption.Get();
            isSkipActive = storyPlanSkipActive;

            var storyBackgroundId = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance
                                    .PopLoad<long>(MemoryStorageManager.StorageKey.StoryPlanBackgroundId)
                                    .GetOrException();

            nextSceneName = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance
                            .PopLoad<SceneNames>(MemoryStorageManager.StorageKey.StoryPlanNextScene)
                            .GetOrException();
            
            InitializeStoryPlayer(storyPlan);

            storyPlayerController.SetBackgroundArea(storyBackgroundId, "normal");
            storyPlayerController.SetBGMKey(BGMKey.BattleStory);

            //TitleText Setting
            var scenarioTitle = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance
                                .ReadScenarioTitle(storyPlan);
            // The title JSON maps by name onto the public fields of BattleStoryTitle.
            var title = JsonReader.Deserialize<BattleStoryTitle>(scenarioTitle);
            logoController.Initialize(title.title, title.subTitle);

            storyPlayerController.SetDisplay(true, false);

            // On screen the order is: fade in from black, the logo animation, then the story. The
            // top skip button is shown only after the logo.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(1, Color.black, () =>
            {
                logoController.Render(() =>
                {
                    logoController.gameObject.SetActive(false);
                    skipButton.gameObject.SetActive(isSkipActive);
                    skipButtonForBottom.gameObject.SetActive(false);

                    storyPlayerController.Play(() =>
                    {
                        FirstPlayAfter();
                    });
                });
            });
        }


        class BattleStoryTitle
        {
            public string title;
            public string subTitle;
        }


        private void InitializeStoryPlayer(QuestResourceManager.StoryPlan storyPlan)
        {
            var storyObject = InstantiateAsChild(storyPlayerPrefab);
            storyPlayerController = storyObject.GetComponent<StoryPlayerController>();
            var jsonString = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.ReadScenario(storyPlan);
            var story = JsonReader.Deserialize<Story>(jsonString);
            storyPlayerController.Initialize(story, storyPlayerPosition, storyPlayerCameraDepth);
        }


        /// <summary>
        /// The sequence ends in Skip whether or not an osawari plays, so reaching the next scene
        /// does not depend on the skip button.
        /// </summary>
        private void FirstPlayAfter()
        {
            System.Action callback = () =>
            {
                Skip();
            };

            StartOsawari(callback);
        }

        private void StartOsawari(System.Action callback)
        {
            var osawariObject = InstantiateAsChild(osawariPrefab);
            var osawariController = osawariObject.GetComponent<DateOsawariController>();

            PlayOsawari(osawariObject, osawariController, callback);
        }

        void PlayOsawari(GameObject osawariObject, DateOsawariController osawariController, System.Action callback)
        {
            QuestResourceManager.StoryPlan osawariStoryPlan = null;
            QuestResourceManager.StoryPlan osawariStoryAfter = null;
            // Only QuestBegin and QuestEnd have osawari variants. For any other type both plans
            // stay null and are passed on as null.
            switch (storyPlan.type)
            {
                case QuestResourceManager.StoryPlan.Type.QuestBegin:
                    osawariStoryPlan = new QuestResourceManager.StoryPlan(storyPlan.questId, QuestResourceManager.StoryPlan.Type.QuestBeginOsawari);
                    osawariStoryAfter = new QuestResourceManager.StoryPlan(storyPlan.questId, QuestResourceManager.StoryPlan.Type.QuestBeginOsawariAfter);
                    break;
                case QuestResourceManager.StoryPlan.Type.QuestEnd:
                    osawariStoryPlan = new QuestResourceManager.StoryPlan(storyPlan.questId, QuestResourceManager.StoryPlan.Type.QuestEndOsawari);
                    osawariStoryAfter = new QuestResourceManager.StoryPlan(storyPlan.questId, QuestResourceManager.StoryPlan.Type.QuestEndOsawariAfter);
                    break;
            }

            var isOsawariStoryPlanExist = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.IsScenarioExist(osawariStoryPlan);
            // With no osawari scenario the follow-up story is not tried either, and the sequence
            // goes straight to the callback.
            if (!isOsawariStoryPlanExist) 
            {
                callback();
                return;
            }

            var jsonString = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.ReadScenario(osawariStoryPlan);
            var osawariData = JsonReader.Deserialize<DateTransactionService.OsawariJson>(jsonString);
            // The tap and swipe love increments come from the stored configuration, which must
            // exist.
            var config = configurationDao.LoadOrException();

            //Initialize
            osawariController.swipeAddLoveValue = config.swipeAdditionalLoveValue;
            osawariController.tapAddLoveValue = config.tapAdditionalLoveValue;

            // The osawari reuses the center character and its monster from the story that just
            // played, so the story player must still exist here.
            var centerCharacetrObject = storyPlayerController.GetStoryCharacterObject(Story.Character.Position.Center);
            var centerMonster = storyPlayerController.characterController.GetMonsterByPosition(Story.Character.Position.Center);
            osawariController.Initialize(centerCharacetrObject, osawariData, centerMonster, osawariBackgroundSprite, osawariPlayerPosition, osawariPlayerCameraDepth);

            //Play
            var bgmClip = SceneSelririxMonoBehaviour<StoryResourceManager>.Instance.ReadBgm(BGMResourceKey.Osawari);
            AudioManager.PlayForBGM(bgmClip);

            // The top skip button is swapped for the bottom one. Its canvas is pointed at the
            // osawari camera so that it renders in that view.
            skipButton.gameObject.SetActive(false);
            skipButtonForBottom.gameObject.SetActive(isSkipActive);
            if (skipButtonForBottom.gameObject.activeSelf)
            {
                var skipButtonCanvas = skipButtonForBottom.transform.parent.gameObject.GetComponent<Canvas>();
                skipButtonCanvas.worldCamera = osawariController.osawariCamera;
            }
            
            osawariController.Play(() =>
            {
                storyPlayerController.FadeInUI(() =>
                {
                    // The null check guards against the object having already been destroyed.
                    if (osawariObject != null) Destroy(osawariObject);
                    
                    skipButtonForBottom.gameObject.SetActive(false);
                    skipButton.gameObject.SetActive(isSkipActive);
                    if (skipButton.gameObject.activeSelf)
                    {
                        var skipButtonCanvas = skipButton.transform.parent.gameObject.GetComponent<Canvas>();
                        // Points the canvas back at the main camera, since the osawari view is
                        // gone.
                        skipButtonCanvas.worldCamera = Camera.main;
                    }

                    //after
                    var isOsawariAfterStoryExist = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.IsScenarioExist(osawariStoryAfter);
                    if (!isOsawariAfterStoryExist)
                    {
                        callback();
                        return;
                    }

                    // The background is read before the old player is destroyed and the field is
                    // replaced. A negative id leaves the new player's background unset.
                    var backgroundId = storyPlayerController.GetBackgroundId();
                    Destroy(storyPlayerController.gameObject);

                    InitializeStoryPlayer(osawariStoryAfter);

                    if (backgroundId >= 0)
                    {
                        storyPlayerController.SetBackgroundArea(backgroundId, "normal");
                    }

                    storyPlayerController.SetBGMKey(BGMKey.BattleStory);

                    // This fade uses white rather than the black of the opening fade.
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(1, Color.white, () =>
                    {
                        storyPlayerController.Play(() =>
                        {
                            callback();
                        });
                    });
                });
            });

        }

        public void Skip()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(1, UnityEngine.Color.black, () =>
            {
                // The check lets Skip run even if the story player was never created or has been
                // destroyed.
                if (storyPlayerController != null)
                {
                    storyPlayerController.StopBGM();
                }

                // nextSceneName is set in Start, so the scene to load is fixed by what was stored
                // before this scene began.
                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(nextSceneName);
            });
        }

    }
}
