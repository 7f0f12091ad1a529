/*
 * Runs the castle quest top screen: it loads the local castle quest data, refreshes the header
 * gauges every second, and sends a chosen area and quest on to team preparation. On Start it
 * checks whether the local castle data is current. If it is not, it asks CastleQuestService to
 * update and plays any advertisement story it returns before loading. LoadAndInitialize then
 * checks the user's level and the castle's open time. If these pass, it sets up the panels;
 * otherwise it returns to Home, shows the not-found dialog, or retries the update. A panel
 * selection passes the monster stock check and then the quest point check, which may offer
 * recovery with stones. The selected difficulty, currentLevel, is shared by the panels, the
 * ranking window and the difficulty window, and changing it reloads the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.UI.PopupWindow;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.CastleQuest
{
    using Quest = Selririx.Moefan.Models.Entities.Quest;
    public class CastleQuestTopController : SelririxMonoBehaviour
    {
        /// <summary>
        /// These are assigned in the inspector. UpdateUserDataAndCastleQuestData rewrites the
        /// header texts and gauges every second.
        /// </summary>
        public Text levelText;
        public Slider expGauge;
        public Slider questPointGauge;
        public Text questPointText;
        public Text questPointRecoverTimeText;
        public DatePointHeartsController datePointHeartsController;
        public Text datePointRecoverTimeText;
        public GameObject overMaxMonsterStockWindowPrefab;
        public GameObject questPointGetPopupWindowPrefab;
        public Canvas mainUICanvas;
        public CastleQuestPanelsController castleQuestPanelController;
        public GameObject closeRemainingAreaObject;
        public Text closeRemainingText;
        public GameObject castleQuestTreasureDetailWindowPrefab;
        public GameObject castleQuestRankingDetailWindowPrefab;
        public GameObject castleQuestDifficultySelectWindowPrefab;
        public AdvertisementStoryPlayerController advertisementStoryPlayerController;

        // Daos
        private ConfigurationDao configurationDao;
        /// <summary>
        /// The same instance is handed to CastleQuestService in Start, and LoadAndInitialize reads
        /// the castle data back from it.
        /// </summary>
        private CastleQuestInfoDao castleQuestInfoDao;
        private UserMonsterDao userMonsterDao;
        // Services
        private CastleQuestService castleQuestService;
        private UserQuestPointRecoverService userQuestPointRecoverService;
        private QuestService questService;
        //data
        private List<Area> areas;
        private List<Quest> quests;
        /// <summary>
        /// This stays null until LoadAndInitialize finds stored data, so the header coroutine has
        /// to check it before showing the remaining time.
        /// </summary>
        private CastleQuestInfo castleQuestInfo;
        /// <summary>
        /// The selected difficulty. Start sets it to 1, and only the difficulty window changes it.
        /// Initialize and the ranking window read it.
        /// </summary>
        private int currentLevel;

        private Coroutine runCoroutine;

        private object lockObject = new object();

        // Start is called before the first frame update
        private void Start()
        {
            //Dao
            userMonsterDao = new UserMonsterDao();
            castleQuestInfoDao = new CastleQuestInfoDao();
            // Service
            castleQuestService = new CastleQuestService(castleQuestInfoDao);
            configurationDao = new ConfigurationDao();
            userQuestPointRecoverService = new UserQuestPointRecoverService(configurationDao);
            advertisementStoryPlayerController.Initialize();
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.Quest);
            // The header refresh starts before any castle data loads, so the gauges show even
            // while an update or story is still running.
            StartCoroutine(UpdateHeaderUserDataDisplayCoroutine());


            // This must be set before UpdateLocalCastleInfo, because when the data is already
            // current that call reaches Initialize at once and passes currentLevel to the panels.
            currentLevel = 1;
            UpdateLocalCastleInfo();
            // On the top screen itself, the back key leaves for Home.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance
                .PushBackKeyAction(() =>
                {
                    OnTapReturnButton();
                });
        }

        /// <summary>
        /// Makes sure the local castle data is current before loading it. When the service already
        /// reports an update, it loads with updated=false, so a closed castle still gets one update
        /// attempt. Otherwise it calls UpdateData. If no advertisements come back, it loads
        /// straight away; if some do, it plays them first. A "not_found" error opens the not-found
        /// dialog and returns false. Any other error returns true to UpdateData.
        /// </summary>
        private void UpdateLocalCastleInfo()
        {
            if (castleQuestService.IsUpdated())
            {
                LoadAndInitialize(false);
            }
            else
            {
                castleQuestService.UpdateData(advertisements =>
                {
                    if (advertisements.Count == 0)
                    {
                        // updated=true tells LoadAndInitialize that an update has just run, so a
                        // castle that is still closed ends in the not-found dialog instead of
                        // another update.
                        LoadAndInitialize(true);
                    }
                    else
                    {
                        // The global menu is hidden while the story plays and set back to the
                        // quest layout after its fade-out.
                        advertisementStoryPlayerController.OnFadeOutBeforePlay = () => ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.None);
                        advertisementStoryPlayerController.OnFadeOutAfterPlay = () => ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.Quest);
                        advertisementStoryPlayerController.Play(advertisements, () =>
                        {
                            // Home BGM is started only when it is not already playing, so a track
                            // that is playing does not restart.
                            if (!AudioManager.IsPlaying(BGMKey.Home))
                            {
                                AudioManager.PlayForBGMByBGMKey(BGMKey.Home);
                            }

                            LoadAndInitialize(true);
                        }, true);
                    }
                }, error =>
                {
                    if (error == "not_found")
                    {
                        OpenCastleQuestNotfoundWindow();
                        return false;
                    }

                    return true;
                }, true);
            }
        }

        /// <summary>
        /// Loads the stored castle data and decides what the screen does with it. If there is no
        /// data, it shows not-found. If the user's rank is below castleQuestOpenLevel, it opens a
        /// dialog that leads Home; for example, rank 9 with an open level of 10 is refused. If the
        /// castle is open now, it calls Initialize. If the castle is closed, it reserves an update
        /// and then either gives up (updated) or goes back through UpdateLocalCastleInfo.
        /// </summary>
        private void LoadAndInitialize(bool updated)
        {
            var castleQuestInfoOption = castleQuestInfoDao.Load();

            if (castleQuestInfoOption.IsDefined())
            {
                castleQuestInfo = castleQuestInfoOption.Get();

                var config = configurationDao.LoadOrException();
                if (ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.currentLevel.level < config.castleQuestOpenLevel)
                {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                        .OpenDialogPopupWindow("確認", "このコンテンツは魔王ランク{0}以上で解放されます。".Formats(config.castleQuestOpenLevel), () => { ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Home); });
                }
                else
                {
                    // 開く時間になっている場合
                    if (castleQuestInfo.castle.IsOpened(DateTime.Now))
                    {
                        Initialize();
                    }
                    else
                    {
                        // The update is reserved before the retry. A load that follows a real
                        // UpdateData passes updated=true, so that path ends in the dialog rather
                        // than another retry.
                        CastleQuestService.ReserveUpdate();
                        // updateしておわってない場合
                        if (updated)
                        {
                            OpenCastleQuestNotfoundWindow();
                        }
                        else
                        {
                            UpdateLocalCastleInfo();
                        }
                    }
                }
            }
            else
            {
                OpenCastleQuestNotfoundWindow();
            }
        }

        private void Initialize()
        {
            // The time stored here is read back by ValidateQuestPoint, so a quest's point cost is
            // judged against the moment the screen was set up, not the moment of the tap.
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance
                .Save(MemoryStorageManager.StorageKey.NowForAreaQuestPointOverride, DateTime.Now);

            RenderCastleQuestOpen();
            castleQuestPanelController.Initialize(
                mainUICanvas,
                castleQuestInfo,
                currentLevel,
                (a, q) =>
                {
                    // The stock check runs first and the quest point check only after it passes.
                    // The empty failure callback leaves the player on this screen.
                    ValidateMonsterStock(() =>
                    {
                        ValidateQuestPoint(a, q, () =>
                        {
                            GoToTeamOrganization(a, q);
                        }, () => { });
                    });
                }
            );
        }

        public void OnTapReturnButton()
        {
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Home);
        }

        /// <summary>
        /// Opens the treasure overlay and locks panel swiping while it is shown. Its close callback
        /// unlocks swiping and removes the back-key action pushed below. That back-key action also
        /// unlocks swiping and closes the overlay.
        /// </summary>
        public void OnTapTreasureDetail()
        {
            castleQuestPanelController.LockSwipe();
            var controller = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                .OpenOverlay<CastleQuestTreasureDetailWindowController>(castleQuestTreasureDetailWindowPrefab);
            controller.Initialize(castleQuestInfo, () =>
            {
                castleQuestPanelController.UnLockSwipe();
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
            });
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() =>
            {
                castleQuestPanelController.UnLockSwipe();
                controller.Close();
            });
        }

        /// <summary>
        /// Follows the same lock, close and back-key pattern as the treasure overlay, and also
        /// passes the current difficulty so the ranking matches it.
        /// </summary>
        public void OnTapRankingDetail()
        {
            castleQuestPanelController.LockSwipe();
            var controller = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                .OpenOverlay<CastleQuestRankingDetailWindowController>(castleQuestRankingDetailWindowPrefab);
            controller.Initialize(castleQuestInfo, currentLevel, () =>
            {
                castleQuestPanelController.UnLockSwipe();
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
            });
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() =>
            {
                castleQuestPanelController.UnLockSwipe();
                controller.Close();
            });
        }

        /// <summary>
        /// Opens the difficulty picker. Its upper bound is the highest floor quest level, which
        /// starts at 1, so an empty list still allows level 1. For example, levels 1, 3 and 2 give
        /// a maximum of 3. Choosing a different level stores it and reruns LoadAndInitialize(false)
        /// so the panels are rebuilt for that level. Choosing the same level only closes the
        /// picker.
        /// </summary>
        public void OnTapDifficultySelect()
        {
            castleQuestPanelController.LockSwipe();
            var controller = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                .OpenOverlay<CastleQuestDifficultySelectWindowController>(castleQuestDifficultySelectWindowPrefab);

            var levels = castleQuestInfo.castleFloorQuests
                .Map((f) => StructUtil.Wrap(f.level));
            var maxLevel = 1;
            levels.ForEach(l =>
            {
                if (l > maxLevel)
                {
                    maxLevel = l;
                }
            });
            controller.Initialize(currentLevel, maxLevel, level =>
            {
                if (currentLevel != level)
                {
                    currentLevel = level;
                    LoadAndInitialize(false);
                }
                castleQuestPanelController.UnLockSwipe();
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
            });
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() =>
            {
                castleQuestPanelController.UnLockSwipe();
                controller.Close();
            });
        }

        #region ヘッダー表示

        /// <summary>
        /// Closing this dialog always loads the Home scene.
        /// </summary>
        private void OpenCastleQuestNotfoundWindow()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                .OpenDialogPopupWindow("確認", "現在、準備中です。配信までお待ちください。", () =>
                {
                    ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Home);
                });
        }

        /// <summary>
        /// The first refresh happens at once, then once a second for as long as the coroutine runs.
        /// </summary>
        private IEnumerator UpdateHeaderUserDataDisplayCoroutine()
        {
            while (true)
            {
                lock (lockObject)
                {
                    UpdateUserDataAndCastleQuestData();
                }

                yield return new WaitForSeconds(1f);
            }
        }

        private void UpdateUserDataAndCastleQuestData()
        {
            var user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
            // レベルゲージ
            levelText.text = string.Format("{0,3}", user.currentLevel.level);
            // The experience gauge defaults to full. Each only runs when a next level exists, and
            // it then sets the gauge to the progress within the current level. For example, a
            // level starting at 100 exp, a next level at 200 and a user at 150 give 0.5.
            expGauge.maxValue = 1;
            expGauge.minValue = 0;
            expGauge.value = 1;
            user.NextLevel.Each(l =>
            {
                expGauge.value = (float)((double)(user.exp - user.currentLevel.exp) /
                                 (double)(l.exp - user.currentLevel.exp));
            });

            // 魔力ゲージ
            questPointGauge.maxValue = user.currentLevel.maxQuestPoint;
            questPointGauge.minValue = 0;
            questPointGauge.value = user.questPoint;
            // The text shows DisplayableStaminaMax over the level's maximum, while the gauge
            // itself uses questPoint.
            questPointText.text = string.Format("{0,3}/{1,3}",
                user.DisplayableStaminaMax, user.currentLevel.maxQuestPoint);
            var nextQuestPointRecoverySecondsOption =
                ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.NextQuestPointRecoverySeconds;
            if (nextQuestPointRecoverySecondsOption.IsDefined())
            {
                questPointRecoverTimeText.enabled = true;
                var nextQuestPointRecoverySeconds = nextQuestPointRecoverySecondsOption.Get();
                // Only minutes and seconds are shown; for example, 125 seconds appears as 02:05.
                // The label is hidden when no recovery time is defined.
                var timeSpan = TimeSpan.FromSeconds(nextQuestPointRecoverySeconds);
                questPointRecoverTimeText.text = string.Format("{0:D2}:{1:D2}",
                    timeSpan.Minutes, timeSpan.Seconds);
            }
            else
            {
                questPointRecoverTimeText.enabled = false;
            }

            // 想いの力ゲージ
            datePointHeartsController.SetDatePoints(user.datePoint);
            var nextDatePointRecoverySecondsOption =
                ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.NextDatePointRecoverySeconds;
            if (nextDatePointRecoverySecondsOption.IsDefined())
            {
                datePointRecoverTimeText.enabled = true;
                var nextDatePointRecoverySeconds = nextDatePointRecoverySecondsOption.Get();
                // Here hours are shown too; for example, 3725 seconds appears as 01:02:05.
                var timeSpan = TimeSpan.FromSeconds(nextDatePointRecoverySeconds);
                datePointRecoverTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
                    timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }
            else
            {
                datePointRecoverTimeText.enabled = false;
            }

            // 挑戦できる時間の残り時間
            UpdateRemainTimeForCloseTime(DateTime.Now);
        }

        #endregion ヘッダー表示

        #region 共通部分
        /// <summary>
        /// Counts owned monsters against the user's stock limit. At or over the limit, for example
        /// 100 of 100, it opens the over-stock overlay and hands onSuccess to it instead of calling
        /// it. Below the limit it continues at once.
        /// </summary>
        private void ValidateMonsterStock(Action onSuccess)
        {
            var userMonsters = userMonsterDao.SelectMonsters();
            var maxMonsterStockCount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance
                .CurrentUser.maxMonsterStockCount;
            if (userMonsters.Count >= maxMonsterStockCount)
            {
                var overlay = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                    .OpenOverlay<OverMaxMonsterStockWindowController>(overMaxMonsterStockWindowPrefab);
                overlay.SetContextName("クエストに行けません");
                overlay.Open(onSuccess);
                return;
            }

            onSuccess.Invoke();
        }

        /// <summary>
        /// Works out the point cost as the area's override of the quest's base cost, using the
        /// user's rank and the time saved by Initialize, so Initialize must have run first. The
        /// maximum is checked before the current amount because recovery cannot help a cost above
        /// the maximum. For example, with a maximum of 50, a cost of 60 is refused, while a cost of
        /// 30 with 20 points left goes to recovery.
        /// </summary>
        private void ValidateQuestPoint(Area selectedArea, Quest selectedQuest, Action onSuccess, Action onFailure)
        {
            var currentUser = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
            var overriddenQuestPoint = selectedArea
                .GetOverriddenQuestPoint(
                    currentUser.currentLevel.level,
                    selectedQuest.questPoint,
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>
                        .Instance
                        .Load<DateTime>(MemoryStorageManager.StorageKey.NowForAreaQuestPointOverride)
                        .Get()
                );

            if (overriddenQuestPoint > currentUser.currentLevel.maxQuestPoint)
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                    .OpenDialogPopupWindow("確認", "最大魔力が足りません。\nもっとレベルをあげましょう。");
                onFailure.Invoke();
                return;
            }

            if (overriddenQuestPoint > currentUser.questPoint)
            {
                RecoverQuestPoint(currentUser, onSuccess, onFailure);
                return;
            }

            onSuccess.Invoke();
        }

        #endregion

        #region 魔力回復

        /// <summary>
        /// Asks whether to spend stones on recovery. The stone amounts are read once, when the
        /// dialog opens. If the player declines, null is passed as the cancel action, so neither
        /// callback runs.
        /// </summary>
        private void RecoverQuestPoint(User currentUser, Action onSuccess, Action onFailure)
        {
            var config = configurationDao.LoadOrException();
            var costStone = config.recoverQuestPointStone;
            var userStone = currentUser.wallet.GetTotal();

            string text =
                "魔力が足りません。\n" +
                "魔鉱石を使って回復しますか?\n\n" +
                $"所持魔鉱石：{userStone}\n" +
                $"必要魔鉱石：{costStone}";

            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                .OpenConfirmPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", text, () =>
                {
                    // With too few stones, for example 3 owned against a cost of 5, the player is
                    // offered a purchase. The payment window gets onFailure for both of its
                    // outcomes, so buying does not continue into the quest.
                    if (costStone > userStone)
                    {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                            .OpenConfirmPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", "魔鉱石が足りません。\n購入しますか？",
                                () =>
                                {
                                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPaymentWindow(onFailure, onFailure);
                                }, () => { onFailure.Invoke(); },true);
                        return;
                    }

                    // The recovery callback receives the user before and after recovery; for
                    // example, 10 and 60 show a gain of 50.
                    userQuestPointRecoverService.Recover((beforeUser, afterUser) =>
                    {
                        OpenDialogPopupWindowQuestPointRecover(
                            beforeUser.questPoint,
                            afterUser.questPoint,
                            afterUser.questPoint - beforeUser.questPoint, () => { onSuccess.Invoke(); });
                    });
                }, null, true);
        }


        /// <summary>
        /// Shows the recovery result. The back key stays blocked until OK is pressed. OK unblocks
        /// it, dismisses the popup and then runs the optional callback.
        /// </summary>
        private void OpenDialogPopupWindowQuestPointRecover(int before, int after, int add, System.Action callback = null)
        {
            // BackKey無効化
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();
            PopupWindowView view = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
            view.Initialize("完了", c =>
            {
                // The content is built from the prefab inside the view's content callback and
                // filled with before, after and the gain.
                GameObject content = UnityEngine.GameObject.Instantiate(questPointGetPopupWindowPrefab);
                var script = content.GetComponent<PopupWindowQuestPointGet>();
                script.Initialize("回復しました", before, after, add);
                return content;
            });
            view.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (controller, contentChild) =>
            {
                // BackKey有効化
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();

                controller.Dismiss();
                callback?.Invoke();
            }));
            view.Show();
        }
        #endregion 魔力回復

        /// <summary>
        /// Stores the area, the quest and the castle in memory storage for the preparation scene to
        /// read after the load.
        /// </summary>
        private void GoToTeamOrganization(Area area, Quest quest)
        {
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance
                .Save(MemoryStorageManager.StorageKey.SelectedArea, area);
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance
                .Save(MemoryStorageManager.StorageKey.SelectedQuest, quest);
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance
                .Save(MemoryStorageManager.StorageKey.SelectedCastleQuest, castleQuestInfo.castle);
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.QuestPreparation);
        }

        #region 場所や時間の表示更新

        private void UpdateRemainTimeForCloseTime(DateTime now)
        {
            // The header coroutine can run before any castle data loads, so nothing is shown until
            // it exists.
            if (castleQuestInfo != null)
            {
                TimeSpan diffTime = castleQuestInfo.castle.CloseTime - now;

                UpdateRemainTime(diffTime);
            }
        }

        /// <summary>
        /// Shows only the largest non-zero unit of the time left. For example, 1 day 5 hours shows
        /// as 1 day, and 2 hours 30 minutes shows as 2 hours. Days are capped at 99. A negative
        /// time shows 0 minutes. Exactly zero hides the area.
        /// </summary>
        private void UpdateRemainTime(TimeSpan diffTime)
        {
            string timeString = string.Empty;

            if (diffTime.TotalMilliseconds < 0)
            {
                closeRemainingAreaObject.SetActive(true);
                timeString = "残りあと{0}分".Formats(0);
            }
            else if (diffTime.Days != 0)
            {
                if (diffTime.Days >= 99)
                {
                    closeRemainingAreaObject.SetActive(true);
                    timeString = "残りあと{0}日".Formats(99);
                }
                else
                {
                    closeRemainingAreaObject.SetActive(true);
                    timeString = "残りあと{0}日".Formats(diffTime.Days);
                }
            }
            else if (diffTime.Hours != 0)
            {
                closeRemainingAreaObject.SetActive(true);
                timeString = "残りあと{0}時間".Formats(diffTime.Hours);
            }
            else if (diffTime.Minutes != 0)
            {
                closeRemainingAreaObject.SetActive(true);
                timeString = "残りあと{0}分".Formats(diffTime.Minutes);
            }
            else if (diffTime.Seconds != 0)
            {
                closeRemainingAreaObject.SetActive(true);
                // Less than a full minute still shows as 1 minute.
                timeString = "残りあと{0}分".Formats(1);
            }
            else
            {
                // It returns here, so the old label text is left as it was while the area is
                // hidden.
                closeRemainingAreaObject.SetActive(false);
                return;
            }

            closeRemainingText.text = timeString;
        }
        #endregion

        #region チュートリアル

        /// <summary>
        /// Shows the castle-unlocked popup once, and only while the config marks castle quests as
        /// active. The finished flag is saved when the popup is closed, so the popup appears again
        /// if it is never closed.
        /// </summary>
        private void RenderCastleQuestOpen()
        {
            var subTutorialStatusDao = new SubTutorialStatusDao();
            var subTutorialStatus = subTutorialStatusDao.LoadOrNew();
            var config = configurationDao.Load().Get();

            // 魔王城解放ポップアップ
            if (!subTutorialStatus.finishedCastleQuestOpen && config.castleQuestActive)
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                    .OpenDialogPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", "魔王城が解放されました。", () =>
                    {
                        subTutorialStatus.finishedCastleQuestOpen = true;
                        subTutorialStatusDao.Save(subTutorialStatus);
                    });
            }
        }
        #endregion
    }
}
