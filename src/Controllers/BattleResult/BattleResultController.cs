/*
 * Drives the post-battle result screen as a chain of callbacks. Awake pops the quest result, the
 * quest and the area from MemoryStorageManager. Start records the clear and fades in, and the
 * monster and user experience animations then run side by side until both finish and the gold
 * animation plays. A tap starts the treasure, food, mission, currency item, castle treasure,
 * difficulty unlock, castle unlock and friend request steps, and each step opens the next only
 * from its own close or finish callback. FinishShowing ends the chain with a randomly chosen
 * monster speaking; a later tap brings the tutorial or the operation buttons, whose handlers
 * validate the quest, area, stock and quest points before GoToNextScene, which may detour through
 * an unread end-of-quest story.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterGet;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using Selririx.Moefan.Views.UI;
using JsonFx.Json;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Controllers.CastleQuest;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Controllers.Tutorial.BattleResult;
using Selririx.Moefan.Data.Api;

namespace Selririx.Moefan.Controllers.BattleResult
{
    using Quest = Selririx.Moefan.Models.Entities.Quest;
    /// <summary>
    /// 獲得した経験値の表示画面のコントローラです。
    /// </summary>
    public class BattleResultController : SelririxMonoBehaviour
    {
        /// <summary>
        /// モンスター側の表示を管理するクラスへのコンポーネント参照
        /// </summary>
        public BattleMonsterResultContoller battleMonsterResultContoller;

        /// <summary>
        /// ユーザー側の表示を管理するクラスへのコンポーネント参照
        /// </summary>
        public BattleUserResultController battleUserResultController;

        /// <summary>
        /// 背景エリアの親ゲームオブジェクト
        /// </summary>
        public GameObject backgroundAreaObject;

        /// <summary>
        /// Instantiated once per completed mission as the content of the ミッション達成 popup and
        /// initialized with that mission.
        /// </summary>
        public GameObject missionResultPopupWindowPrefab;

        /// <summary>
        /// Carries the BasicTweenPlayer fetched in Awake; HideEmoteCharacter plays its FadeOut and
        /// then deactivates this object.
        /// </summary>
        public GameObject emoteChracterObject;
        /// <summary>
        /// Receives the chosen monster's emote in SetEmoteCharacter, then its talk lines in
        /// ShowCharacterTalk, and is switched off when the character fades out.
        /// </summary>
        public CharacterTalkBalloonController characterTalkBalloonController;
        /// <summary>
        /// Consulted only after the final tap: when IsTutorial is true, its tutorial starts in
        /// place of showing the operation buttons.
        /// </summary>
        public TutorialBattleResultController tutorialBattleResultController;
        /// <summary>
        /// Filled once in RenderExpAndGoldGetAnimation with the area name, the difficulty label and
        /// the quest name.
        /// </summary>
        public Text areaNameText;
        /// <summary>
        /// Exactly one of this and datePointNoneGetAreaObject is made active, chosen by whether
        /// gotDatePoint is nonzero.
        /// </summary>
        public GameObject datePointGetAreaObject;
        public GameObject datePointNoneGetAreaObject;
        /// <summary>
        /// Hidden in Start and shown only after the final tap when no tutorial runs, so the retry,
        /// other quest and home buttons stay inactive while the result sequence plays.
        /// </summary>
        public GameObject operationButtonAreaObject;
        /// <summary>
        /// Hidden on the tap that dismisses the character; nothing in this class activates it
        /// again.
        /// </summary>
        public GameObject nextButtonAreaObject;

        /// <summary>
        /// Instantiated for a first-time monster reward after a mission or castle treasure popup,
        /// and destroyed when its Render callback fires.
        /// </summary>
        public GameObject monsterGetDirectorPrefab;
        /// <summary>
        /// Content of the friend petition popup, initialized with the helper user from the quest
        /// result.
        /// </summary>
        public GameObject popupWindowFriendPetitionPrefab;
        /// <summary>
        /// Content of the quest point recovery dialog, initialized with the before, after and added
        /// values.
        /// </summary>
        public GameObject questPointGetPopupWindowPrefab;
        /// <summary>
        /// One instance is created per currency item, each inside its own popup.
        /// </summary>
        public GameObject currencyItemGetPopupWindowPrefab;

        /// <summary>
        /// One instance is created per castle treasure, each inside its own popup.
        /// </summary>
        public GameObject castleQuestCompletedTreasurePopupWindowPrefab;
        /// <summary>
        /// Overlay listing the merged food rewards; its close callback continues to the popup
        /// chain.
        /// </summary>
        public GameObject gotFoodsOverlayWindowPrefab;
        /// <summary>
        /// Overlay shown by ValidateMonsterStock when the user's monster count has reached the
        /// stock limit.
        /// </summary>
        public GameObject overMaxMonsterStockWindowPrefab;

        /// <summary>
        /// Hidden in Start when the result belongs to a castle quest.
        /// </summary>
        public GameObject oneMoreButtonObject;
        
        /// <summary>
        /// データのアクセスオブジェクト
        /// </summary>
        private StoryReadDao storyReadDao;
        /// <summary>
        /// Shared with QuestService; Start adds a clear count for the quest, and CanGoToQuest asks
        /// it whether the quest is cleared.
        /// </summary>
        private ClearedQuestDao clearedQuestDao;
        /// <summary>
        /// One instance is handed to MonsterParameterDao and UserQuestPointRecoverService, and it
        /// is also read directly for the castle unlock settings and the stone cost of recovery.
        /// </summary>
        private ConfigurationDao configurationDao;
        /// <summary>
        /// Source of the per-area unlock records behind the permanent unlock and expiry checks in
        /// CanGoToArea.
        /// </summary>
        private UserUnlockAreaDao userUnlockAreaDao;

        /// <summary>
        /// Looks up the parameters needed to wrap a user monster for the monster get direction.
        /// </summary>
        private MonsterParameterDao monsterParameterDao;
        /// <summary>
        /// Only its monster count is used, compared against the user's stock limit.
        /// </summary>
        private UserMonsterDao userMonsterDao;

        /// <summary>
        /// Saves currency items and reports the displayable counts shown before and after each item
        /// is saved.
        /// </summary>
        private CurrencyItemService currencyItemService;
        /// <summary>
        /// Performs the stone-paid recovery and reports the user before and after it.
        /// </summary>
        private UserQuestPointRecoverService userQuestPointRecoverService;
        private QuestService questService;
        /// <summary>
        /// Sends the friend petition to the helper user and reports success or an error code.
        /// </summary>
        private FriendService friendService;

        /// <summary>
        /// Popped from MemoryStorageManager in Awake; the later steps read its before and after
        /// users, reward lists, opened quests and helper from it.
        /// </summary>
        private QuestFinishResult questFinishResult; //quest結果 
        /// <summary>
        /// Popped in Awake and saved back to MemoryStorageManager before leaving for quest
        /// preparation or the quest top.
        /// </summary>
        private Area selectedArea;
        private Quest selectedQuest;

        /// <summary>
        /// Chosen at random in SetEmoteCharacter; ShowCharacterTalk reads it, so it must be set
        /// first.
        /// </summary>
        private UserMonster targetUserMonster;

        /// <summary>
        /// Deserialized from the chosen monster's quest finish scenario JSON; supplies the time
        /// line, talk and voice passed to the balloon.
        /// </summary>
        private DateResultStageController.DateResultTalk dateResultTalk;

        /// <summary>
        /// Read by the condition handed to LoadAsync and set only when the fade-out to black
        /// completes.
        /// </summary>
        private bool isLoadedNextScene;
        /// <summary>
        /// Set by the first tap after the gold animation, so the treasure step is started only
        /// once.
        /// </summary>
        private bool isFinishedGoldCountUp;
        /// <summary>
        /// Set by FinishShowing; until then, taps after the treasure step do nothing.
        /// </summary>
        private bool isFinishedShowing;

        /// <summary>
        /// Each experience animation sets its own flag; RenderGoldGetAnimation runs from both
        /// callbacks and proceeds only when both are true, whichever animation finishes last.
        /// </summary>
        private bool finishedMonsterExpAnimation;
        private bool finishedUserExpAnimation;
        /// <summary>
        /// Set when the gold animation ends; it gates the tap that starts the treasure step.
        /// </summary>
        private bool finishedGoldAnimation;

        /// <summary>
        /// キャラクター演出のプレイヤー
        /// </summary>
        private BasicTweenPlayer player;

        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        private void Awake()
        {
            // dao
            storyReadDao = new StoryReadDao();
            // This instance is passed on to QuestService, so the clear count added in Start and
            // the check in CanGoToQuest go through the same object.
            clearedQuestDao = new ClearedQuestDao();
            configurationDao = new ConfigurationDao();
            userUnlockAreaDao = new UserUnlockAreaDao();
            monsterParameterDao = new MonsterParameterDao(configurationDao);
            userMonsterDao = new UserMonsterDao();

            userQuestPointRecoverService = new UserQuestPointRecoverService(configurationDao);
            questService = new QuestService(
                new AreaDao(),
                new QuestDao(),
                clearedQuestDao,
                new PlayedQuestDao(),
                new UserAreaKeyDao(),
                new UserUnlockAreaDao(),
                new AreaCategoryMessageDao(),
                new QuestContinueLockDao()
            );
            friendService = new FriendService(
                new UserFriendDao(),
                new UserRecommendFriendDao(),
                new UserFriendSentPetitionDao(),
                new UserFriendReceivedPetitionDao(),
                new MissionReadService(
                    new UserMissionConfigService(
                        new UserMissionConfigDao()
                    ),
                    new MissionService(new MissionSetLoopDao())
                )
            );
            currencyItemService = new CurrencyItemService(
                new OwnedCurrencyItemDao(),
                new SellCurrencyItemIdDao()
            );

            // questFinishResult
            var questFinishResultOption = MemoryStorageManager.Instance.PopLoad<QuestFinishResult>(MemoryStorageManager.StorageKey.QuestFinishResult);
            // The inputs are popped in the order result, quest, area; if one is missing, the Home
            // scene is loaded and the remaining inputs are left unpopped.
            if (!questFinishResultOption.IsDefined())
            {
                SceneManager.Instance.Load(SceneNames.Home);
                return;
            }
            questFinishResult = questFinishResultOption.Get();

            // selectedQuest
            var selectedQuestOption = MemoryStorageManager.Instance.PopLoad<Quest>(MemoryStorageManager.StorageKey.SelectedQuest);
            if (!selectedQuestOption.IsDefined())
            {
                SceneManager.Instance.Load(SceneNames.Home);
                return;
            }
            selectedQuest = selectedQuestOption.Get();

            // selectedArea
            var selectedAreaOption = MemoryStorageManager.Instance.PopLoad<Area>(MemoryStorageManager.StorageKey.SelectedArea);
            if (!selectedAreaOption.IsDefined())
            {
                SceneManager.Instance.Load(SceneNames.Home);
                return;
            }
            selectedArea = selectedAreaOption.Get();

            // player
            this.player = emoteChracterObject.GetComponent<BasicTweenPlayer>();
        }

        /// <summary>
        /// Runs after Awake has filled the fields. It hides the buttons, adds a clear count for the
        /// quest, reports a level change and starts the first animation.
        /// </summary>
        private void Start()
        {
            // Castle quest results carry a castle object; for them the retry button is hidden.
            if (questFinishResult.castle != null)
            {
                oneMoreButtonObject.SetActive(false);
            }
            operationButtonAreaObject.SetActive(false);

            // The count is added each time this screen starts for the quest, so finishing the same
            // quest again adds again.
            clearedQuestDao.AddCount(selectedQuest.id);

            // TapJoy
            SetTapjoyUserLevel();

            // 演出の開始
            RenderExpAndGoldGetAnimation();
        }
        
        /// <summary>
        /// Handles screen taps in two phases. After the gold animation, the first tap starts the
        /// treasure step; after FinishShowing, a tap hides the next button and fades the character
        /// out. Taps in any other state match neither branch and are ignored.
        /// </summary>
        public void OnTap()
        {
            // isFinishedGoldCountUp keeps a second tap from restarting the treasure step.
            if (finishedGoldAnimation && !isFinishedGoldCountUp)
            {
                isFinishedGoldCountUp = true;
                RenderTreasureGetAnimation();
            }
            else if (isFinishedShowing)
            {
                nextButtonAreaObject.SetActive(false);
                HideEmoteCharacter(() => {
                    // The tutorial check runs inside the fade-out callback, so the tutorial or the
                    // buttons appear only once the character is gone.
                    if (tutorialBattleResultController.IsTutorial())
                    {
                        tutorialBattleResultController.StartTutorial();
                    }
                    else
                    {
                        operationButtonAreaObject.SetActive(true);
                    }
                });
            }
        }

        /// <summary>
        /// 獲得経験値の表示
        /// </summary>
        private void RenderExpAndGoldGetAnimation()
        {
            // 背景プレハブの挿入
            long backgroundImageId = selectedArea.backgroundImageId;
            // Reads the area's background prefab with the variant key boss and appends it under
            // backgroundAreaObject.
            GameObject prefab = QuestResourceManager.Instance.ReadAreaBackground(backgroundImageId, "boss");
            backgroundAreaObject.AppendChild(prefab, false);

            string levelName = string.Empty;
            // Difficulty levels 1, 2 and 3 map to the labels below; any other level leaves the
            // label empty, giving text such as Forest()Boss.
            switch (selectedQuest.level)
            {
                case 1:
                    levelName = "ノーマル";
                    break;
                case 2:
                    levelName = "ハード";
                    break;
                case 3:
                    levelName = "Sハード";
                    break;
            }

            // With area Forest, level 2 and quest Boss, the text becomes Forest(ハード)Boss.
            areaNameText.text = ("{0}({1}){2}").Formats(selectedArea.name, levelName, selectedQuest.name);

            // A nonzero date point shows the gained area; zero shows the none area instead.
            if (questFinishResult.gotDatePoint != 0)
            {
                datePointGetAreaObject.SetActive(true);
                datePointNoneGetAreaObject.SetActive(false);
            }
            else
            {
                datePointGetAreaObject.SetActive(false);
                datePointNoneGetAreaObject.SetActive(true);
            }
            // monster
            battleMonsterResultContoller.Initialize(questFinishResult);
            // user
            battleUserResultController.Initialize(questFinishResult, selectedQuest);

            // Both controllers are initialized before the fade-in so their starting values are in
            // place. When the half-second fade from black completes, both animations start
            // together and each reports back through its own flag.
            GlobalMenuManager.Instance.FadeIn(0.5f, Color.black, () =>
            {
                battleMonsterResultContoller.LevelUp(() =>
                {
                    finishedMonsterExpAnimation = true;
                    RenderGoldGetAnimation();
                });
                battleUserResultController.RenderExpAnimation(() =>
                {
                    finishedUserExpAnimation = true;
                    RenderGoldGetAnimation();
                });
            });
        }

        /// <summary>
        /// Called from both experience callbacks: the first caller returns early, and the second,
        /// seeing both flags true, starts the gold animation, so it starts once.
        /// </summary>
        private void RenderGoldGetAnimation()
        {
            if (!(finishedMonsterExpAnimation && finishedUserExpAnimation))
            {
                return;
            }
            battleUserResultController.RenderGoldAnimation(() =>
            {
                finishedGoldAnimation = true;
            });
        }

        /// <summary>
        /// 入手した素材一覧表示
        /// </summary>
        private void RenderTreasureGetAnimation()
        {
            // The user controller's treasure animation runs first, and the food step follows from
            // its completion callback.
            battleUserResultController.RenderTreasureAnimation(() =>
            {
                RenderFoodTreasureGetAnimation();
            });
        }

        /// <summary>
        /// フェードのためにしばらく待機する。
        /// </summary>
        private IEnumerator WaitAnimation(float waitSecond, Action callback)
        {
            // Waits the given seconds of scaled game time before invoking the callback; it delays
            // the food overlay by one second.
            yield return new WaitForSeconds(waitSecond);
            callback();
        }

        /// <summary>
        /// 素材アイテム獲得演出を行う関数
        /// </summary>
        private void RenderFoodTreasureGetAnimation()
        {
            // Food from treasure and food from food abilities are combined; either list may be
            // null and is then skipped.
            List<UserFood> gotFoods = new List<UserFood>();
            if (questFinishResult.treasureGotFoods != null) gotFoods.AddRange(questFinishResult.treasureGotFoods);
            if (questFinishResult.gotFoodsByFoodAbility != null) gotFoods.AddRange(questFinishResult.gotFoodsByFoodAbility);

            // With no food at all, the overlay is skipped and the flow goes straight to the popup
            // chain.
            if (gotFoods.Count == 0)
            {
                RenderPopUpWindow();
                return;
            }
                
            // Entries are merged by foodId with counts summed: treasure food 3×2 plus ability food
            // 3×1 and 5×4 gives 3×5 and 5×4.
            List<UserFood> mergedGotFoods = gotFoods
                .GroupBy(gotFood => gotFood.foodId)
                .Select(group => new UserFood(
                    group.Key,
                    group.Sum(gotFood => gotFood.itemCount)
                ))
            .ToList();

            // The overlay opens after a one-second wait; its close callback closes it and
            // continues to the popup chain.
            StartCoroutine(WaitAnimation(1.0f, () => {
                // 入手した素材アイテム一覧を表示
                GotFoodsOverlayWindowController overlayWindow =
                    GlobalMenuManager.Instance.OpenOverlay<GotFoodsOverlayWindowController>(gotFoodsOverlayWindowPrefab);

                overlayWindow.Initialize("クエストで食材を入手しました", mergedGotFoods, () =>
                {
                    overlayWindow.Close();
                    RenderPopUpWindow();
                });

                // showing animation start
                overlayWindow.Open();
            }));

        }

        /// <summary>
        /// Waits the default half second before starting the mission popups.
        /// </summary>
        private void RenderPopUpWindow()
        {
            Wait(() =>
            {
                RenderMissionResult();
            });
        }

        //キャラクターの割り当てアニメーション開始
        private void RenderEmoteAnimation()
        {
            // SetEmoteCharacter must run before ShowCharacterTalk, because the talk reads the
            // monster and the lines that it sets.
            SetEmoteCharacter();
            ShowCharacterTalk();
        }

        private void RenderMissionResult()
        {
            // The mission popups run in a coroutine so that each one can wait for the previous
            // popup to close.
            StartCoroutine(RenderMissionResultCoroutine());
        }

        private IEnumerator RenderMissionResultCoroutine()
        {
            // Yields one frame before building any popup.
            yield return null;

            // クエストコンプリート報酬のミッションを追加で返す
            var missions = new List<QuestMission>(questFinishResult.JustCompletedMissions);
            
            var completedMissions = missions.FindAll(m => !m.isCompleted);

            // For each mission, finds the first entry in the list with the same id that is
            // completed; the option is defined only when one exists, so missions that are not
            // completed produce no popup.
            var completedMissionOpts = missions.ConvertAll(m => missions.FindOption(mm => mm.id == m.id && mm.isCompleted));

            // First-time monsters eligible for the get direction, excluding those for which
            // IsCategorySkillHeartOrAllSkillHeart is true; a null list becomes an empty one.
            List<GotUserMonster> firstGetUserMonsters = questFinishResult.missionUserMonsters != null
                ? questFinishResult.missionUserMonsters.Filter(m => m.isFirst && !m.monster.monster.IsCategorySkillHeartOrAllSkillHeart())
                : new List<GotUserMonster>();

            foreach (Option<QuestMission> option in completedMissionOpts)
            {
                if (option.IsDefined())
                {
                    QuestMission mission = option.Get();

                    GotUserMonster firstGetMonster = null;
                    // Only a monster reward can trigger the get direction, and only when its
                    // itemId matches one of the first-time monsters.
                    if (mission.reward.ItemKind == Item.Kind.Monster)
                    {
                        firstGetMonster = firstGetUserMonsters.Find(fm => fm.monster.monster.id == mission.reward.itemId);
                    }

                    // ポップアップが閉じられるまで待機する
                    var isShowingPopup = true;
                    // The popup's finish callback clears isShowingPopup; the loop below yields
                    // frame by frame until then, so the popups appear one after another.
                    CreateMissionResultPopupWindow(mission, firstGetMonster, () =>
                    {
                        isShowingPopup = false;
                    });
                    while (isShowingPopup)
                    {
                        yield return null;
                    }
                }
            }


            // おねだん獲得アニメーション
            yield return RenderCurrencyItemGet();
        }

        /// <summary>
        /// Continues the chain after the missions, then hands over to the castle treasure step once
        /// every currency item popup has been closed.
        /// </summary>
        private IEnumerator RenderCurrencyItemGet()
        {
            yield return null;

            // Mission currency items are saved here in one call and get no popup of their own.
            currencyItemService.SaveByGotCurrencyItems(questFinishResult.gotMissionCurrencyItems);

            // The quest's own currency items are saved one by one, inside each popup's content
            // factory.
            List<GotCurrencyItem> gotCurrencyItems = questFinishResult.gotCurrencyItems;
            OpenDialogPopupWindowCurrencyItemGet(gotCurrencyItems, () =>
            {
                RenderCastleTreasure();
            });
        }

        /// <summary>
        /// Filters first-time monsters the same way as for missions, runs the treasure popups, and
        /// then hands over to the difficulty unlock check.
        /// </summary>
        private void RenderCastleTreasure()
        {
            List<CastleTreasure> castleTreasures = questFinishResult.gotCastleTreasures;
            var firstGetUserMonsters = questFinishResult.castleTreasureUserMonsters.Filter(m => m.isFirst && !m.monster.monster.IsCategorySkillHeartOrAllSkillHeart());
            OpenDialogPopupWindowCastleTreasure(
                castleTreasures,
                firstGetUserMonsters,
                () =>
                {
                    RenderQuestOpen();
                }
            );
        }

        /// <summary>
        /// Shows the castle unlock message once, when castle quests are active and this quest took
        /// the user from below castleQuestOpenLevel to exactly that level. With an open level of
        /// 20, going from 19 to 20 shows it, while going from 18 to 21 does not.
        /// </summary>
        private void RenderCastleQuestOpen()
        {
            var subTutorialStatusDao = new SubTutorialStatusDao();
            SubTutorialStatus subTutorialStatus = subTutorialStatusDao.LoadOrNew();
            Configuration configuration = configurationDao.Load().Get();
            if (!subTutorialStatus.finishedCastleQuestOpen &&
                configuration.castleQuestActive &&
                questFinishResult.beforeUser.currentLevel.level < configuration.castleQuestOpenLevel &&
                questFinishResult.afterUser.currentLevel.level == configuration.castleQuestOpenLevel)
            {
                GlobalMenuManager.Instance.OpenDialogPopupWindow(
                    PopupWindowStyle.NormalWithMiddleCenter,
                    "確認",
                    "魔王城が解放されました。",
                    delegate 
                    {
                        // The status is saved only after the dialog closes and the half-second
                        // wait, so the message is marked seen once it has been acknowledged.
                        Wait(() => {
                            subTutorialStatus.finishedCastleQuestOpen = true;
                            subTutorialStatusDao.Save(subTutorialStatus);

                            RenderFriendRequest();
                        });
                    }
                );
            }
            else
            {
                RenderFriendRequest();
            }
        }

        /// <summary>
        /// Looks in openedQuests for a priority-1 quest of level 2, then for one of level 3; only
        /// the first match gets a message, so opening both shows only the ハード one. Either way, the
        /// castle check follows after half a second.
        /// </summary>
        private void RenderQuestOpen()
        {
            if(questFinishResult.openedQuests.Exists(q => q.level == 2 && q.priority == 1))
            {
                GlobalMenuManager.Instance.OpenDialogPopupWindow(
                    PopupWindowStyle.NormalWithMiddleCenter,
                    "確認",
                    "ハードが解放されました",
                    () =>
                    {
                        Wait(() =>
                        {
                            RenderCastleQuestOpen();
                        });
                    }
                );
            }
            else if(questFinishResult.openedQuests.Exists(q => q.level == 3 && q.priority == 1))
            {
                GlobalMenuManager.Instance.OpenDialogPopupWindow(
                    PopupWindowStyle.NormalWithMiddleCenter,
                    "確認",
                    "Sハードが解放されました",
                    () =>
                    {
                        Wait(() =>
                        {
                            RenderCastleQuestOpen();
                        });
                    }
                );
            }
            else
            {
                Wait(() =>
                {
                    RenderCastleQuestOpen();
                });
            }
        }

        /// <summary>
        /// Builds one mission popup whose content comes from the factory passed to Initialize. OK
        /// dismisses it, then either fades out and plays the monster get direction before calling
        /// onFinish, or calls onFinish at once.
        /// </summary>
        private void CreateMissionResultPopupWindow(QuestMission mission, GotUserMonster firstGetMonster, Action onFinish)
        {
            PopupWindowView popupWindow = GlobalMenuManager.Instance.OpenPopupWindow();
            popupWindow.Initialize(
                "ミッション達成",
                controller =>
                {
                    GameObject go = Instantiate(missionResultPopupWindowPrefab);
                    MissionResultController missionResultController = go.GetComponent<MissionResultController>();
                    missionResultController.Initialize(mission);

                    return go;
                });
            popupWindow.AddAction(new PopupWindowAction(
                                      PopupWindowActionType.OK,
                                      (controller, contentChild) =>
                                      {
                                          controller.Dismiss();
                                          if (firstGetMonster != null)
                                          {
                                              GlobalMenuManager.Instance.FadeOut(0.3f, () =>
                                              {
                                                  GameObject go = Instantiate(monsterGetDirectorPrefab);
                                                  MonsterGetDirectionController directionController = go.GetComponent<MonsterGetDirectionController>();
                                                  UserMonster userMonster = firstGetMonster.monster;
                                                  MonsterParameter monsterParameter = monsterParameterDao.FindBy(userMonster).GetOrException();
                                                  WrappedUserMonster monster = new WrappedUserMonster(userMonster, monsterParameter);
                                                  directionController.Initialize(monster, true);
                                                  directionController.Render(() =>
                                                  {
                                                      // The director object is destroyed before onFinish,
                                                      // so the next popup starts without it on screen.
                                                      Destroy(go);
                                                      onFinish();
                                                  });
                                              });
                                          }
                                          else
                                          {
                                              onFinish();
                                          }
                                      }));
            popupWindow.Show();
        }

        /// <summary>
        /// 画面演出終了
        /// </summary>
        private void FinishShowing()
        {
            // Shows the character and makes the next tap able to dismiss it; the friend request
            // step ends here on each path it handles.
            RenderEmoteAnimation();
            isFinishedShowing = true;
        }

        // TapJoy

        private void SetTapjoyUserLevel()
        {
            // The analytics user level is reported only when the quest changed the user's level.
            int beforeLevel = questFinishResult.beforeUser.currentLevel.level;
            int afterLevel = questFinishResult.afterUser.currentLevel.level;
            if (beforeLevel != afterLevel)
            {
                KPIManager.Instance.SetUserLevel(afterLevel);
            }
        }

        /// <summary>
        /// キャラクター割り当て
        /// </summary>
        private void SetEmoteCharacter()
        {
            //切り出してから判断へ変更
            List<UserMonster> targetMonsters = questFinishResult.afterUserMonsters.Filter(um => um.userId == UserDataManager.Instance.CurrentUser.id);
            // Orders the current user's monsters by a random key drawn per element and takes the
            // first, which picks one of them at random.
            targetUserMonster = targetMonsters.OrderBy(_ => UnityEngine.Random.Range(0, targetMonsters.Count)).First();

            // The chosen monster id is saved under HomeGreetingUserMonsterIdFromResult.
            MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.HomeGreetingUserMonsterIdFromResult, targetUserMonster.id);

            //吹き出し内容及び文字送り内容(個人差アリ)
            string dateResult = MonsterResourceManager.Instance.ReadQuestFinishResultScenario(targetUserMonster.monster.GetImageId());
            // The scenario read for the monster's image id is JSON that deserializes into a
            // DateResultTalk.
            dateResultTalk = JsonReader.Deserialize<DateResultStageController.DateResultTalk>(dateResult);

            //表情切替
            characterTalkBalloonController.SetCharacterEmote(targetUserMonster.monster.GetImageId());
        }
        
        /// <summary>
        /// セリフを表示させて表情をフェード演出にて表示する
        /// </summary>
        private void ShowCharacterTalk()
        {
            //セリフ指定
            string monsterName = targetUserMonster.monster.name;

            // Passes the image id, the name, and the time line, talk and voice from the
            // deserialized scenario.
            characterTalkBalloonController.DisplayOn( 
                targetUserMonster.monster.GetImageId(),
                monsterName,
                dateResultTalk.timeLine,
                dateResultTalk.talk,
                dateResultTalk.voice
                );
        }
         
        /// <summary>
        /// フェードアウト演出でキャラクターを非表示にする
        /// </summary>
        private void HideEmoteCharacter(Action callback)
        {           
            // The balloon is turned off right away while the fade-out plays; the object is
            // deactivated and the callback runs only when FadeOut completes.
            this.player.Play("FadeOut", () =>
            {
                this.emoteChracterObject.SetActive(false);
                callback();
            });
            
            characterTalkBalloonController.DisplayOff();
        }

        /// <summary>
        /// Offers a friend petition to the helper only when the user has finished the tutorial, a
        /// helper was used, and that helper is not yet a friend; otherwise the sequence ends at
        /// once.
        /// </summary>
        private void RenderFriendRequest()
        {
            if (UserDataManager.Instance.CurrentUser.IsFinishTutorial() &&
                questFinishResult.helperUser != null && !questFinishResult.helperUser.isFriend)
            {
                CreateFriendPetitionPopup(() =>
                                              {
                                                  // On success, a confirmation dialog ends the
                                                  // sequence when it is closed.
                                                  friendService.SendPetition(questFinishResult.helperUser.user.id, entry =>
                                                                                     {
                                                                                         GlobalMenuManager.Instance.OpenDialogPopupWindow(
                                                                                            "確認",
                                                                                            "申請しました",
                                                                                            () => 
                                                                                            {
                                                                                                FinishShowing();
                                                                                            });
                                                                                     },
                                                                                 error =>
                                                                                     {
                                                                                         // Each known error code shows its own message,
                                                                                         // arranges FinishShowing for when it closes and
                                                                                         // returns false; any other code returns true.
                                                                                         if (error == UserFriendPetitionSendApiRequest.ErrorCodeExceedLimitForOwn)
                                                                                         {
                                                                                             GlobalMenuManager.Instance.OpenDialogPopupWindow(
                                                                                                "確認",
                                                                                                UserFriendPetitionSendApiRequest.ErrorWordExceedLimitForOwn,
                                                                                                () => 
                                                                                                {
                                                                                                     FinishShowing();
                                                                                                }
                                                                                            );
                                                                                            return false;
                                                                                         }
                                                                                         if (error == UserFriendPetitionSendApiRequest.ErrorCodeExceedLimitForOther)
                                                                                         {
                                                                                             GlobalMenuManager.Instance.OpenDialogPopupWindow(
                                                                                                "確認",
                                                                                                UserFriendPetitionSendApiRequest.ErrorWordExceedLimitForOther,
                                                                                                () => 
                                                                                                {
                                                                                                     FinishShowing();
                                                                                                }
                                                                                            );
                                                                                            return false;
                                                                                         }
                                                                                         if (error == UserFriendPetitionSendApiRequest.ErrorCodeExceedPetitionLimitForOwn)
                                                                                         {
                                                                                             GlobalMenuManager.Instance.OpenDialogPopupWindow(
                                                                                                "確認",
                                                                                                UserFriendPetitionSendApiRequest.ErrorWordExceedPetitionLimitForOwn,
                                                                                                () => 
                                                                                                {
                                                                                                     FinishShowing();
                                                                                                }
                                                                                            );
                                                                                            return false;
                                                                                         }
                                                                                         if (error == UserFriendPetitionSendApiRequest.ErrorCodeExceedPetitionLimitForOther)
                                                                                         {
                                                                                             GlobalMenuManager.Instance.OpenDialogPopupWindow(
                                                                                                "確認",
                                                                                                UserFriendPetitionSendApiRequest.ErrorWordExceedPetitionLimitForOther,
                                                                                                () => 
                                                                                                {
                                                                                                     FinishShowing();
                                                                                                }
                                                                                            );
                                                                                            return false;
                                                                                         }
                                                                                         if (error == UserFriendPetitionSendApiRequest.ErrorCodeAlreadyPetitioned)
                                                                                         {
                                                                                             GlobalMenuManager.Instance.OpenDialogPopupWindow(
                                                                                                "確認",
                                                                                                UserFriendPetitionSendApiRequest.ErrorWordAlreadyPetitioned,
                                                                                                () => 
                                                                                                {
                                                                                                     FinishShowing();
                                                                                                }
                                                                                            );
                                                                                            return false;
                                                                                         }
                                                                                         if (error == UserFriendPetitionSendApiRequest.ErrorCodeAlreadyFriend)
                                                                                         {
                                                                                             GlobalMenuManager.Instance.OpenDialogPopupWindow(
                                                                                                "確認",
                                                                                                UserFriendPetitionSendApiRequest.ErrorWordAlreadyFriend,
                                                                                                () => 
                                                                                                {
                                                                                                     FinishShowing();
                                                                                                }
                                                                                            );
                                                                                            return false;
                                                                                         }
                                                                                         return true;
                                                                                     });
                                              },
                                              () =>
                                              {
                                                  // Declining skips the petition and ends the
                                                  // sequence.
                                                  FinishShowing();
                                              });
            }
            else
            {
                FinishShowing();
            }
        }

        /// <summary>
        /// Shows the helper user's card with Yes and No; each action dismisses the popup before
        /// running its callback.
        /// </summary>
        private void CreateFriendPetitionPopup(Action yesAction, Action noAction)
        {
            PopupWindowView popupWindow = GlobalMenuManager.Instance.OpenPopupWindow();
            popupWindow.Initialize(
                "確認",
                controller =>
                {
                    GameObject go = Instantiate(popupWindowFriendPetitionPrefab);
                    PopupWindowFriendPetition popupWindowFriendPetition = go.GetComponent<PopupWindowFriendPetition>();
                    popupWindowFriendPetition.Initialize(questFinishResult.helperUser);
                    return go;
                });
            popupWindow.AddAction(new PopupWindowAction(
                                      PopupWindowActionType.Yes,
                                      (view, content) =>
                                      {
                                          view.Dismiss();
                                          yesAction();
                                      }));
            popupWindow.AddAction(new PopupWindowAction(
                                      PopupWindowActionType.No,
                                      (view, content) =>
                                      {
                                          view.Dismiss();
                                          noAction();
                                      }));
            popupWindow.Show();
        }

        /// <summary>
        /// Checks the quest point cost before a retry. The cost comes from the area's override for
        /// the user's level, the quest's base cost and the current time, which is stored under
        /// NowForAreaQuestPointOverride and read back. A cost above the user's maximum shows a
        /// message and runs neither callback; a cost of 30 against 20 current points goes to
        /// recovery; otherwise onSuccess runs.
        /// </summary>
        private void ValidateQuestPoint(Area area, Quest quest, Action onSuccess, Action onFailure)
        {
            MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.NowForAreaQuestPointOverride, DateTime.Now);

            User user = UserDataManager.Instance.CurrentUser;
            int overriddenQuestPoint =
                area.GetOverriddenQuestPoint(user.currentLevel.level, quest.questPoint,
                                             MemoryStorageManager.Instance.Load<DateTime>(MemoryStorageManager.StorageKey.NowForAreaQuestPointOverride).Get());
            if (overriddenQuestPoint > user.currentLevel.maxQuestPoint)
            {
                GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "最大魔力が足りません\nもっとレベルをあげましょう", null);
                return;
            }

            if (overriddenQuestPoint > user.questPoint)
            {
                RecoverQuestPoint(user, onSuccess, onFailure);
            }
            else
            {
                onSuccess();
            }
        }

        /// <summary>
        /// Asks whether to spend stones, showing the held and required counts. With 5 held and 10
        /// required, a purchase prompt follows and the payment window receives onFailure for both
        /// of its callbacks; otherwise the recovery runs and its result dialog leads to onSuccess.
        /// </summary>
        private void RecoverQuestPoint(User currentUser, Action onSuccess, Action onFailure)
        {
            int stone = configurationDao.LoadOrException().recoverQuestPointStone;
            long userStone = currentUser.wallet.GetTotal();

            string message = string.Format("魔力が足りません\n魔鉱石を使って回復しますか？\n\n所持魔鉱石：{0}\n必要魔鉱石：{1}",
                                          userStone, stone);
            GlobalMenuManager.Instance.OpenConfirmPopupWindow(
                PopupWindowStyle.NormalWithMiddleCenter,
                "確認",
                message,
                delegate
                {
                    if (stone > userStone)
                    {
                        GlobalMenuManager.Instance.OpenConfirmPopupWindow(
                            PopupWindowStyle.NormalWithMiddleCenter,
                            "確認",
                            "魔鉱石が足りません。\n購入しますか？",
                            () =>
                            {
                                GlobalMenuManager.Instance.OpenPaymentWindow(onFailure, onFailure);
                            });
                    }
                    else
                    {
                        userQuestPointRecoverService.Recover((beforeUser, afterUser) =>
                        {
                            // The added amount is after minus before, so a recovery from 12 to 62
                            // shows 50.
                            OpenDialogPopupWindowQuestPointRecover(beforeUser.questPoint, afterUser.questPoint, afterUser.questPoint - beforeUser.questPoint, () =>
                            {
                                onSuccess();
                            });
                        });
                    }
                });
        }

        /// <summary>
        /// 魔力回復完了ダイアログを表示する
        /// </summary>
        private void OpenDialogPopupWindowQuestPointRecover(int before, int after, int add, Action callback = null)
        {
            // The content shows the before, after and added points; OK dismisses the dialog and
            // calls the optional callback if one was given.
            PopupWindowView popupWindow = GlobalMenuManager.Instance.OpenPopupWindow();
            popupWindow.Initialize("完了",
                                   (PopupWindowView c) =>
                                   {
                                       GameObject go = Instantiate(questPointGetPopupWindowPrefab);
                                       PopupWindowQuestPointGet questPointGet =
                                           go.GetComponent<PopupWindowQuestPointGet>();
                                       questPointGet.Initialize("回復しました",
                                                                before,
                                                                after,
                                                                add);
                                       return go;
                                   });
            popupWindow.AddAction(new PopupWindowAction(PopupWindowActionType.OK,
                                                        ((controller, contentChild) =>
                                                         {
                                                             controller.Dismiss();
                                                             if (callback != null)
                                                             {
                                                                 callback();
                                                             }
                                                         })));
            popupWindow.Show();
        }

        /// <summary>
        /// 魔王城クエストの報酬ダイアログを表示する
        /// </summary>
        private void OpenDialogPopupWindowCastleTreasure(List<CastleTreasure> castleTreasures, List<GotUserMonster> firstGetUserMonsters, Action callback = null)
        {
            // Works recursively: it shows the first treasure and, on OK, calls itself with the
            // rest of the list, and an empty list ends the chain by calling the callback. Three
            // treasures therefore open three popups in turn.
            if (castleTreasures.FirstOption().IsDefined())
            {
                CastleTreasure _castleTreasure = castleTreasures.FirstOption().Get();
                PopupWindowView popupWindow = GlobalMenuManager.Instance.OpenPopupWindow();

                popupWindow.Initialize("確認", c =>
                {
                    // 表示オブジェクトを生成します。
                    GameObject go = Instantiate(castleQuestCompletedTreasurePopupWindowPrefab);
                    var treasureCompletedController = go.GetComponent<CastleQuestTreasureCompletedResultController>();
                    treasureCompletedController.Initialize(_castleTreasure);

                    return go;
                });

                popupWindow.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (controller, contentChild) =>
                {
                    controller.Dismiss();

                    GotUserMonster firstGetUserMonster = null;
                    if (_castleTreasure.ItemKind == Item.Kind.Monster)
                    {
                        firstGetUserMonster = firstGetUserMonsters.Find(l => l.monster.monster.id == _castleTreasure.itemId);
                    }
                    if (firstGetUserMonster != null)
                    {
                        // The matched monster is removed from the list, so a later treasure with
                        // the same monster id plays the get direction only once.
                        firstGetUserMonsters.Remove(firstGetUserMonster);
                        GlobalMenuManager.Instance.FadeOut(0.3f, () =>
                        {
                            GameObject go = Instantiate(monsterGetDirectorPrefab);
                            MonsterGetDirectionController directionController = go.GetComponent<MonsterGetDirectionController>();
                            UserMonster userMonster = firstGetUserMonster.monster;
                            MonsterParameter monsterParameter = monsterParameterDao.FindBy(userMonster).GetOrException();
                            WrappedUserMonster monster = new WrappedUserMonster(userMonster, monsterParameter);
                            directionController.Initialize(monster, true);
                            directionController.Render(() =>
                            {
                                Destroy(go);

                                OpenDialogPopupWindowCastleTreasure(
                                    castleTreasures.Skip(1).ToList(),
                                    firstGetUserMonsters,
                                    callback
                                );
                            });
                        });
                    }
                    else
                    {
                        OpenDialogPopupWindowCastleTreasure(
                            castleTreasures.Skip(1).ToList(),
                            firstGetUserMonsters,
                            callback
                        );
                    }
                }));

                popupWindow.Show();
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// 入手おねだん一覧ダイアログを表示する
        /// </summary>
        private void OpenDialogPopupWindowCurrencyItemGet(List<GotCurrencyItem> gotCurrencyItems, Action callback = null)
        {
            // Recursive like the castle treasure popup: one popup per item in list order, then the
            // callback once the list is empty.
            if (gotCurrencyItems.FirstOption().IsDefined())
            {
                GotCurrencyItem currencyItem = gotCurrencyItems.FirstOption().Get();

                PopupWindowView popupWindow = GlobalMenuManager.Instance.OpenPopupWindow();

                popupWindow.Initialize("確認", c =>
                {
                    // 表示オブジェクトを生成します。
                    GameObject go = Instantiate(currencyItemGetPopupWindowPrefab);
                    // コンポーネントを取得します。
                    PopupWindowCurrencyItemGet currencyItemGet = go.GetComponent<PopupWindowCurrencyItemGet>();
                    // The count is read, the item is saved, and the count is read again inside the
                    // content factory, so 5 gained shows 100 before and 105 after.
                    long beforeValue = currencyItemService.GetDisplayableCurrentCurrencyItemCountById(currencyItem.id);
                    currencyItemService.SaveByGotCurrencyItem(currencyItem);
                    long afterValue = currencyItemService.GetDisplayableCurrentCurrencyItemCountById(currencyItem.id);
                    currencyItemGet.Initialize(currencyItem.id, "「{0}」を獲得しました。".Formats(currencyItem.name),
                                               beforeValue, afterValue,
                                               currencyItem.itemCount);
                    return go;
                });

                popupWindow.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (controller, contentChild) =>
                {
                    controller.Dismiss();
                    OpenDialogPopupWindowCurrencyItemGet(gotCurrencyItems.Skip(1).ToList(), callback);
                }));

                popupWindow.Show();
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Areas that need a key and are outside their days of the week are reachable if
        /// permanently unlocked and open now, or if an unlock has not yet expired; all other areas
        /// depend on IsOpened alone.
        /// </summary>
        private bool CanGoToArea(Area area)
        {
            DateTime now = DateTime.Now;

            // ワンポイント開放カギが必要なエリア、かつ曜日開放ではないなら。
            // ※現状曜日開放カギは存在しない。常時開放または曜日開放のどちらか。
            if (area.NeedsAreaKey() && !area.IsInDaysOfWeek(now))
            {
                if (IsUnlockedPermanently(area.id))
                {
                    return area.IsOpened(now);
                }
                
                return UnlockExpiryTime(area.id).IsDefined();
            }

            return area.IsOpened(now);
        }

        /// <summary>
        /// ロックが開放されているか
        /// </summary>
        private bool IsUnlockedPermanently(long areaId)
        {
            // True when any unlock record for the area has permanentUnlock set.
            return userUnlockAreaDao
                    .SelectByAreaId(areaId)
                    .Exists(un =>un.permanentUnlock);
        }

        /// <summary>
        /// 開放期限
        /// </summary>
        private Option<DateTime> UnlockExpiryTime(long areaId)
        {
            // Returns the first expiry time, in record order, that is later than now; returns none
            // when there are no records or when all of them have passed.
            List<DateTime> dateTimes = userUnlockAreaDao
                .SelectByAreaId(areaId)
                .Map(un => un.ExpiryTime());

            if (dateTimes.Count == 0)
            {
                return new None<DateTime>();
            }
            
            return dateTimes.FindOption(t => t > DateTime.Now);
        }

        /// <summary>
        /// クエストに入るための必要条件をチェック
        /// </summary>
        private bool CanGoToQuest(Quest quest)
        {
            // The retry is allowed only for a quest that the clear DAO reports as cleared.
            if (clearedQuestDao.IsClearedByQuestId(quest.id))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Retries the same quest: it checks the quest and the area, then the stock, then the quest
        /// points, and only then saves the area and quest back to MemoryStorageManager and goes to
        /// quest preparation.
        /// </summary>
        public void OnTouchOneMoreButton()
        {
            if (!CanGoToQuest(selectedQuest))
            {
                GlobalMenuManager.Instance.OpenAlertPopupWindow("エラー", "クエストが有効ではありません。", null);
                return;
            }
            if (!CanGoToArea(selectedArea))
            {
                GlobalMenuManager.Instance.OpenAlertPopupWindow("エラー", "エリアが有効ではありません。", null);
                return;
            }
            ValidateMonsterStock(() =>
            {
                ValidateQuestPoint(selectedArea, selectedQuest, () =>
                {
                    // ModelをMemoryStorageへセットする
                    MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.SelectedArea, selectedArea);
                    MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.SelectedQuest, selectedQuest);

                    GoToNextScene(SceneNames.QuestPreparation);
                }, () =>
                {
                    // Reached when recovery ends in the payment window's callbacks, so the scene
                    // stays on this screen.
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "クエストを移動していません。", null);
                });
            });
        }

        /// <summary>
        /// With the stock at or above the limit, for example 100 of 100, the overlay opens and
        /// onSuccess is handed to it; below the limit, onSuccess runs at once.
        /// </summary>
        private void ValidateMonsterStock(Action onSuccess)
        {
            int monsterCount = userMonsterDao.SelectMonsters().Count;
            int maxMonsterStockCount = UserDataManager.Instance.CurrentUser.maxMonsterStockCount;

            if (monsterCount >= maxMonsterStockCount)
            {
                OverMaxMonsterStockWindowController overlayWindow
                    = GlobalMenuManager.Instance.OpenOverlay<OverMaxMonsterStockWindowController>(overMaxMonsterStockWindowPrefab);
                overlayWindow.SetContextName("クエストに行けません");
                overlayWindow.Open(onSuccess);
            }
            else
            {
                onSuccess();
            }
        }

        /// <summary>
        /// Castle results return to the castle quest top with nothing saved. Otherwise the area
        /// must still be reachable, and the area, the quest and each opened area are saved under
        /// their keys for the quest top.
        /// </summary>
        public void OnTouchOtherQuestButton()
        {
            if (questFinishResult.castle != null)
            {
                GoToNextScene(SceneNames.CastleQuestTop);
            }
            else
            {
                if (!CanGoToArea(selectedArea))
                {
                    GlobalMenuManager.Instance.OpenAlertPopupWindow("エラー", "エリアが有効ではありません。", null);
                    return;
                }

                // ModelをMemoryStorageへセットする
                MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.SelectedArea, selectedArea);
                MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.SelectedQuest, selectedQuest);

                // QuestHome用にQuestFinishResultから開放されたエリアを保存
                questFinishResult.OpenedArea.Each(area =>
                {
                    MemoryStorageManager.Instance.Save(
                        MemoryStorageManager.StorageKey.OpenedArea, area
                    );
                });

                GoToNextScene(SceneNames.QuestTop);
            }
        }

        public void OnTouchHomeButton()
        {
            // Goes home through GoToNextScene, so an unread end-of-quest story can still be
            // inserted first.
            GoToNextScene(SceneNames.Home);
        }

        /// <summary>
        /// 次のシーン読み込み開始
        /// </summary>
        private void GoToNextScene(SceneNames nextScene)
        {
            // Runs a garbage collection and unloads unused assets before the next load begins.
            System.GC.Collect();
            Resources.UnloadUnusedAssets ();

            // ストーリー再生判定用に、親のシーンを記憶する
            var storyPlan = new QuestResourceManager.StoryPlan(selectedQuest.id, QuestResourceManager.StoryPlan.Type.QuestEnd);
            SceneNames _nextScene = nextScene;

            // If an end-of-quest scenario exists for the quest and has not been read, the plan,
            // the background id and the intended scene are saved, the story is marked read, and
            // the load is redirected to BattleStory.
            if(QuestResourceManager.Instance.IsScenarioExist(storyPlan))
            {
                if(!storyReadDao.IsReadByIdAndType(storyPlan.questId, storyPlan.type.ToString()))
                {
                    // ストーリーシナリオがあり、かつ、そのストーリーを未視聴だったら、QuestEndのストーリーを再生する
                    MemoryStorageManager.Instance.Save(
                        MemoryStorageManager.StorageKey.StoryPlan,
                        storyPlan);
                    MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.StoryPlanBackgroundId,
                                           selectedArea.backgroundImageId);
                    MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.StoryPlanNextScene, _nextScene);

                    // Because the story is marked read here, the redirect happens only on the
                    // first exit after finishing this quest.
                    storyReadDao.Save(storyPlan.questId, storyPlan.type.ToString());
                    _nextScene = SceneNames.BattleStory;
                }
            }

            // The condition passed to LoadAsync reads isLoadedNextScene, which becomes true only
            // when the one-second fade to black ends; the fade starts only if LoadAsync returns
            // true.
            if (SceneManager.Instance.LoadAsync(_nextScene, _ => isLoadedNextScene))
            {
                GlobalMenuManager.Instance.FadeOut(1.0f, Color.black, () =>
                {
                    isLoadedNextScene = true;
                });
            }
        }

        /// <summary>
        /// Runs the callback after the default half second, through the _Wait coroutine on this
        /// object; it spaces out the popups in the chain.
        /// </summary>
        private void Wait(Action callback)
        {
            StartCoroutine(_Wait(callback));
        }

        /// <summary>
        /// Coroutine behind Wait; second defaults to 0.5 and is measured in scaled game time.
        /// </summary>
        private IEnumerator _Wait(Action callback, float second = 0.5f)
        {
            yield return new WaitForSeconds(second);
            callback();
        }
    }
}
