/*
 * Runs the home screen's start-up and the chain of presentations shown after login. Start hides
 * the menu, builds its services, loads the leader emote, then branches on the user's tutorial
 * status. Tutorial states hand control to a tutorial controller. The cleared state shows the
 * notice page when it is unread and then starts the login flow. Any other value returns to the
 * title scene. The login flow is a callback chain: bonus windows, bonus URLs, advertisement
 * stories, the donation summary, then AfterAllDirection, which refreshes menu badges and plays the
 * greeting once the firstLoaded flag shows the leader emote has loaded.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Controllers.LoginBonus;
using Selririx.Moefan.Controllers.Tutorial.Home1;
using Selririx.Moefan.Controllers.Tutorial.Home2;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Home
{
    public class HomeStageController : SelririxMonoBehaviour
    {
        /// <summary>
        /// The one panel that shows either the leader monster or the navigator; Start, the login
        /// bonus windows and the advertisement hooks all drive this same instance.
        /// </summary>
        public EmoteCharacterPanelController emoteCharacterPanelController;
        /// <summary>
        /// Overlay prefab handed to every LoginBonusRenderer, which opens it once per bonus item.
        /// </summary>
        public GameObject loginBonusWindowPrefab;
        public GameObject overlayWebViewWindowPrefab;
        public TutorialHome1Controller tutorialHome1Controller;
        public TutorialHome2Controller tutorialHome2Controller;
        /// <summary>
        /// Initialized in InitializeComponents and given its fade hooks in ReceiveAdvertisement
        /// just before it plays.
        /// </summary>
        public AdvertisementStoryPlayerController advertisementStoryPlayerController;

        private ConfigurationDao configurationDao;
        private UserMonsterDao userMonsterDao;
        private UserFriendReceivedPetitionDao userFriendReceivedPetitionDao;
        private UserKitchenDao userKitchenDao;
        private PresentReceiveService presentRecieveService;
        private LoginBonusReceiveService loginBonusReceiveService;
        private NoticeReadService noticeReadService;
        private OverlayWebViewWindowController noticeOverlayWebViewWindowController;

        /// <summary>
        /// Timeline label passed to OneTalkOpen for main (non-event) bonus windows; event windows
        /// use EventLoginBonusTimeLineLabel instead.
        /// </summary>
        private static readonly string MainLoginBonusTimeLineLabel = "笑い";
        private static readonly string EventLoginBonusTimeLineLabel = "大笑い";

        /// <summary>
        /// Set only by the load callback of the first SetEmoteLeaderMonster call in Start;
        /// GreetingWithWait polls it so the greeting cannot play before the leader emote is ready.
        /// </summary>
        private bool firstLoaded;


        // Use this for initialization
        void Start()
        {
            // Hides the global menu first; HomeMenuOn in each known tutorial branch switches it
            // back to the Home layout.
            InitializeLayout();
            // Must run before SetEmoteLeaderMonster and the switch below, since both use the DAOs
            // and services created here.
            InitializeComponents();
            SetEmoteLeaderMonster(() => firstLoaded = true);

            // Each of the three known statuses turns the home menu on first; an unrecognised
            // status shows an error alert whose close sends the user to the title scene.
            switch (ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.tutorialStatus)
            {
                case Selririx.Moefan.Models.Entities.User.TutorialStatus.Home1:
                    HomeMenuOn();
                    // The tutorial controller receives this stage and takes over; the login bonus
                    // flow is not started from the tutorial branches.
                    tutorialHome1Controller.StartTutorial(
                        this
                    );
                    break;
                case Selririx.Moefan.Models.Entities.User.TutorialStatus.Home2:
                    HomeMenuOn();
                    tutorialHome2Controller.StartTutorial(
                        this
                    );
                    break;
                case Selririx.Moefan.Models.Entities.User.TutorialStatus.Clear:
                    HomeMenuOn();
                    // With the notice already read, the notice page is skipped and the login flow
                    // starts at once; otherwise the configured top notice URL is shown and, when
                    // it closes, marked read before the same flow starts.
                    if (noticeReadService.IsRead())
                    {
                        ReceiveLoginBonus();
                        break;
                    }
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenNotice(
                        configurationDao.LoadOrException().noticeTopUrl,
                        () =>
                        {
                            noticeReadService.SetAsNewerRead();
                            ReceiveLoginBonus();
                        }
                    );
                    break;
                default:
                    var errorMessage = "チュートリアルデータエラー";
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow(
                        errorMessage,
                        errorMessage, () =>
                        {
                            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                        }
                    );
                    break;
            }
        }

        /// <summary>
        /// Entry of the login presentation chain. If the bonus was already received, every
        /// presentation is skipped and only AfterAllDirection runs; otherwise Receive's result
        /// drives bonus windows, bonus URLs, advertisements, donations and AfterAllDirection in
        /// that order.
        /// </summary>
        private void ReceiveLoginBonus()
        {
            if (loginBonusReceiveService.IsReceived())
            {
                AfterAllDirection();
                return;
            }

            loginBonusReceiveService.Receive(
                result =>
                {
                    // A result with neither an event nor a main item skips RenderLoginBonus, so
                    // the panel is never swapped to the navigator, but the URL, advertisement and
                    // donation steps still run.
                    if (result.eventItem != null || result.mainItem != null)
                    {
                        RenderLoginBonus(result, () => ReceiveLoginBonusUrls(result, () => ReceiveAdvertisement(result)));
                    }
                    else
                    {
                        ReceiveLoginBonusUrls(result, () => ReceiveAdvertisement(result));
                    }
                }
            );
        }

        /// <summary>
        /// ログインボーナスの並列URLを読み込む
        /// </summary>
        /// <param name="result"></param>
        /// <param name="callback"></param>
        private void ReceiveLoginBonusUrls(LoginBonusReceiveResult result, Action callback)
        {
            var urls = result.loginBonusReceivedUrls;
            // A null or empty URL list goes straight to callback; otherwise the list is copied
            // into a queue that ShowLoginBonusUrl drains one notice at a time.
            if (urls == null || urls.IsEmpty())
            {
                callback();
                return;
            }

            var queue = new Queue<string>(urls);

            ShowLoginBonusUrl(queue, callback);
        }

        /// <summary>
        /// Recursive through callbacks: each URL opens only after the previous notice closes, and
        /// the empty queue finally calls callback. For example, with URLs A and B, A is dequeued
        /// and shown; closing it shows B; closing B finds the queue empty and the chain continues.
        /// </summary>
        private void ShowLoginBonusUrl(Queue<string> urls, Action callback)
        {
            if(urls.Count == 0)
            {
                callback();
                return;
            }

            var url = urls.Dequeue();     
            
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenNotice(
                url,
                () =>
                {
                    ShowLoginBonusUrl(urls,callback);
                }
            );                    
        }

        /// <summary>
        /// 広告を受け取る
        /// </summary>
        /// <param name="result"></param>
        private void ReceiveAdvertisement(LoginBonusReceiveResult result)
        {
            var advertisements = result.advertisements;
            // With no advertisements the flow goes straight to donations, leaving the layout,
            // panel tint and BGM untouched.
            if (advertisements.Count > 0)
            {
                // The hooks hide the global menu and make the emote panel fully transparent before
                // the story, then restore the Home layout and a 0.5 gray tint with full alpha
                // afterwards.
                advertisementStoryPlayerController.OnFadeOutBeforePlay = () =>
                {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.None);
                    emoteCharacterPanelController.SetVertexColor(Color.clear);
                };
                advertisementStoryPlayerController.OnFadeOutAfterPlay = () =>
                {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.Home);
                    emoteCharacterPanelController.SetVertexColor(new Color(0.5f, 0.5f, 0.5f, 1.0f));
                };

                advertisementStoryPlayerController.Play(advertisements, () =>
                {
                    // After the stories end, the home BGM is started only if it is not already
                    // playing, then the donation step follows.
                    if(!AudioManager.IsPlaying(BGMKey.Home))
                    {
                        AudioManager.PlayForBGMByBGMKey(BGMKey.Home);
                    }
                    ReceiveDonation(result);
                }, true);
            }
            else
            {
                ReceiveDonation(result);
            }
        }

        /// <summary>
        /// パトロン獲得情報を表示する
        /// </summary>
        /// <param name="result"></param>
        private void ReceiveDonation(LoginBonusReceiveResult result)
        {
            RenderDonation(result, () =>
            {
                AfterAllDirection();
            });
        }

        /// <summary>
        /// 演出の終わった先の実行ブロック
        /// </summary>
        private void AfterAllDirection()
        {
            // Everything inside runs only once the cached HomeTop placement reports back: the
            // friend petition badge, the kitchen-completed flag, the greeting and the asynchronous
            // present, notice and mission refreshes.
            ApplicationSelririxMonoBehaviour<TapjoyPlacementManager>.Instance.ShowPlacementByCache(
                TapjoyPlacementManager.PlacementNames.HomeTop,
                () =>
                {
                    var petitionCount = userFriendReceivedPetitionDao.SelectAll().Count;
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetFriendReceivedPetitionCount(petitionCount);
                    var kitchen = userKitchenDao.Load();
                    // With no kitchen record the cooking-completed flag in the menu is left as it
                    // was.
                    if (kitchen.IsDefined())
                    {
                        var isCookingCompleted = kitchen.Get().IsCookingCompletedAtLeastOne();
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetKitchenCookingCompleted(isCookingCompleted);
                    }
                    Greeting();
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.AnsyncUpdatePresent();
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.AnsyncUpdateNoticeMark();
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.AnsyncUpdateMission();
                }
            );
        }

        // 初期化メソッド
        private void InitializeLayout()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.None);
        }

        // 初期化メソッド
        private void InitializeComponents()
        {
            // Builds every DAO and service for this stage; userMonsterDao is shared by the present
            // service and the leader lookups.
            configurationDao = new ConfigurationDao();
            userMonsterDao = new UserMonsterDao();
            presentRecieveService = new PresentReceiveService(
                new UserPresentDao(),
                userMonsterDao,
                new AlbumMonsterDao(),
                new UserFoodDao(),
                new CurrencyItemService(
                    new OwnedCurrencyItemDao(),
                    new SellCurrencyItemIdDao()
                ),
                new MissionReadService(new UserMissionConfigService(new UserMissionConfigDao()), new MissionService(new MissionSetLoopDao()))
            );
            loginBonusReceiveService = new LoginBonusReceiveService();
            noticeReadService = new NoticeReadService();
            userFriendReceivedPetitionDao = new UserFriendReceivedPetitionDao();
            userKitchenDao = new UserKitchenDao();

            // Must be done before ReceiveAdvertisement sets the hooks and calls Play.
            advertisementStoryPlayerController.Initialize();
        }

        // リーダー画像の初期化
        private void SetEmoteLeaderMonster(Action onLoaded = null)
        {
            // A monster id left in memory storage by a result screen takes priority; otherwise the
            // user's configured leader is looked up. If neither resolves, the title scene is
            // loaded and the panel is not initialized.
            var optionUserMonster = GetUserMonsterFromResult();
            if (!optionUserMonster.IsDefined())
            {
                optionUserMonster = userMonsterDao.FindById(ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.leaderUserMonsterId);
            }
            if(!optionUserMonster.IsDefined()){
                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                return;
            }
            var userMonster = optionUserMonster.Get();
            // onLoaded goes to the panel, which calls it when the image is ready; firstLoaded and
            // the wait loops in the bonus coroutines depend on this callback.
            emoteCharacterPanelController.Initialize(userMonster.monster.GetImageId(), userMonster.currentLoveLevel.level, false, onLoaded);
        }

        /// <summary>
        /// Returns None when nothing is stored under the key; when an id is stored, the DAO lookup
        /// decides the result.
        /// </summary>
        private Option<UserMonster> GetUserMonsterFromResult()
        {
            var userMonsterIdOption = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance
                .PopLoad<long>(MemoryStorageManager.StorageKey.HomeGreetingUserMonsterIdFromResult);
            if (userMonsterIdOption.IsDefined())
            {
                var userMonsterId = userMonsterIdOption.GetOrException();
                return userMonsterDao.FindById(userMonsterId);
            }
            else
            {
                return new None<UserMonster>();
            }
        } 

        // ナビゲーターキャラの初期化
        private void SetEmoteNavigator(Action onLoaded = null)
        {
            // Reuses the same panel with fixed arguments and true for the third flag, where the
            // leader setup passes false.
            emoteCharacterPanelController.Initialize(1, 1, true, onLoaded);
        }

        // ホーム画面メニュー表示
        private void HomeMenuOn()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.Home);
            // The banner is destroyed before being initialized again, so repeated calls from the
            // bonus and tutorial paths rebuild it rather than adding a second one.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.DestroyBanner();
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.InitializeBanner();
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.UpdateRestaurant();
        }

        // 挨拶の表示
        private void Greeting()
        {
            // The Android back key is switched to the application-exit action here, after every
            // presentation in the chain has finished.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.SetApplicationExitAction();
            StartCoroutine(GreetingWithWait());
        }

        private IEnumerator GreetingWithWait()
        {
            // Checks firstLoaded once per frame and plays the greeting as soon as it becomes true.
            while (!firstLoaded)
            {
                yield return new WaitForEndOfFrame();
            }
            emoteCharacterPanelController.HomeGreeting();
        }

        /// <summary>
        /// 助っ人チケットを表示
        /// </summary>
        /// <param name="result"></param>
        /// <param name="callback"></param>
        private void RenderDonation(LoginBonusReceiveResult result, Action callback)
        {
            // Only GachaPoint donations count; for example, three donations of 10, 20 and 5 give 3
            // times and 35 points.
            long getTimes = 0;
            long getPoint = 0;

            foreach(var cook in result.donations)
            {
                if(cook.GetKind() != LoginBonusReceiveResult.Donation.Kind.GachaPoint)
                {
                    continue;
                }
                getTimes++;
                getPoint += cook.amount;
            }

            // Without any gacha point donation no dialog opens and callback runs at once;
            // otherwise callback runs when the dialog closes.
            if(getTimes > 0)
            {
                // The count fills {0} and the comma-grouped point total fills {1}, so 1234 points
                // show as 1,234.
                var description = "{0}回助っ人に連れて行ってもらいました。\n\nガチャポイントを{1}ポイント獲得しました。".Formats(getTimes, NumberUtil.ToStringWithComma(getPoint));
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow( 
                    "ガチャポイント獲得",
                    description,
                    callback
                );
            }
            else
            {
                callback();
            }
        }

        /// <summary>
        /// ログインボーナス表示
        /// </summary>
        /// <param name="result"></param>
        /// <param name="callback"></param>
        private void RenderLoginBonus(LoginBonusReceiveResult result, Action callback)
        {
            StartCoroutine(RenderLoginBonusCoroutine(result, callback));
        }

        /// <summary>
        /// Transition into the bonus windows: fade out over 0.3 s and wait 0.4 s so the fade has
        /// finished, swap the panel to the navigator and hide the menu, wait for the navigator to
        /// load, then fade in over 0.5 s before any window opens.
        /// </summary>
        private IEnumerator RenderLoginBonusCoroutine(LoginBonusReceiveResult result, Action callback)
        {
            WhiteFadeOut(0.3f); 
            yield return new WaitForSeconds(0.4f);

            // Cleared by the navigator's load callback; the loop below yields one frame at a time
            // until then.
            var wait = true;
            SetEmoteNavigator(() => wait = false);
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.None);
            while (wait)
            {
                yield return new WaitForEndOfFrame();
            }

            WhiteFadeIn(0.5f); 
            yield return new WaitForSeconds(0.5f);

            var chain = new LoginBonusRendererChain();

            // Event items are appended before main items, so the event window is shown first and
            // the main one only after it closes.
            result.GetEventItem().Each(v => chain.Append(new LoginBonusRenderer(presentRecieveService, emoteCharacterPanelController, loginBonusWindowPrefab, EventLoginBonusTimeLineLabel, v, true)));
            result.GetMainItem().Each(v => chain.Append(new LoginBonusRenderer(presentRecieveService, emoteCharacterPanelController, loginBonusWindowPrefab, MainLoginBonusTimeLineLabel, v, false)));
            // After the last window closes, RenderLoginBonusCallback swaps back to the leader
            // before the chain continues to the URLs.
            chain.Render(() => RenderLoginBonusCallback(result, callback));
        }

        private void RenderLoginBonusCallback(LoginBonusReceiveResult result, Action callback)
        {
            StartCoroutine(RenderLoginBonusCallbackCoroutine(result, callback));
        }

        /// <summary>
        /// Mirror of the entry transition: fade out, restore the leader emote and the Home layout,
        /// and wait until the leader has loaded.
        /// </summary>
        private IEnumerator RenderLoginBonusCallbackCoroutine(LoginBonusReceiveResult result, Action callback)
        {
            WhiteFadeOut(0.3f);
            yield return new WaitForSeconds(0.4f);
            var wait = true;
            SetEmoteLeaderMonster(() => { wait = false; });
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.Home);
            while (wait)
            {
                yield return new WaitForEndOfFrame();
            }

            // The fade-in happens here only when no advertisements follow; with advertisements the
            // screen is still faded out when callback runs.
            if (result.advertisements.Count == 0)
            {
                WhiteFadeIn(0.5f);
                yield return new WaitForSeconds(0.5f);
            }
            callback();
        }

        // ホワイトフェードアウト
        private void WhiteFadeOut(float time)
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(time, Color.black);
        }

        // ホワイトフェードイン
        private void WhiteFadeIn(float time)
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(time);
        }

        #region

        /// <summary>
        /// ログインボーナスを配信する処理（連鎖チェイン）
        /// </summary>
        private class LoginBonusRendererChain
        {
            /// <summary>
            /// Head of a singly linked list of renderers; null means the chain is empty and Render
            /// calls back at once.
            /// </summary>
            private LoginBonusRenderer firstRenderer;

            public LoginBonusRendererChain()
            { }

            public void Append(LoginBonusRenderer renderer)
            {
                // Later renderers are passed down to the tail, so windows are shown in the order
                // they were appended.
                if (firstRenderer != null)
                {
                    firstRenderer.Append(renderer);
                    return;
                }
                firstRenderer = renderer;
            }

            public void Render(Action callback)
            {
                if (firstRenderer != null)
                {
                    firstRenderer.Render(callback);
                    return;
                }
                callback();
            }
        }

        /// <summary>
        /// ログインボーナスを配信する処理（連鎖チェイン）
        /// </summary>
        private class LoginBonusRenderer
        {
            private LoginBonusReceiveResult.Result result;
            /// <summary>
            /// Next renderer in the chain; null marks the tail, whose overlay close runs the
            /// chain's final callback.
            /// </summary>
            private LoginBonusRenderer next;
            private PresentReceiveService presentReceiveService;
            private EmoteCharacterPanelController emoteCharacterPanelController;
            private GameObject prefab;
            private string timeLineLabel;
            private bool isEvent;

            public LoginBonusRenderer(PresentReceiveService presentReceiveService, EmoteCharacterPanelController emoteCharacterPanelController, GameObject prefab, string timeLineLabel, LoginBonusReceiveResult.Result result, bool isEvent)
            {
                this.presentReceiveService = presentReceiveService;
                this.emoteCharacterPanelController = emoteCharacterPanelController;
                this.prefab = prefab;
                this.timeLineLabel = timeLineLabel;
                this.result = result;
                this.isEvent = isEvent;
            }

            /// <summary>
            /// Walks recursively to the tail, so each append costs one step per renderer already in
            /// the list.
            /// </summary>
            public void Append(LoginBonusRenderer append)
            {
                if (next != null)
                {
                    next.Append(append);
                    return;
                }
                next = append;
            }

            public void Render(Action callback)
            {
                presentReceiveService.ReserveUpdate();

                var controller = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<LoginBonusController>(prefab);
                controller.RenderResult(result, isEvent);
                emoteCharacterPanelController.OneTalkOpen(timeLineLabel, result.message);
                // Event bonuses play voiceId as given; main bonuses use it when it is set and
                // otherwise pick one of two common ids.
                if(isEvent)
                {
                    PlayVoice(result.voiceId);
                }
                else if(result.voiceId != null)
                {
                    PlayVoice(result.voiceId);
                }
                else
                {
                    //汎用レアリティ低いボイス
                    var commonIds = new List<string>() { "010", "011" };
                    // Random.Range with int arguments excludes the upper bound, so the index is 0
                    // or 1.
                    var voiceId = commonIds[UnityEngine.Random.Range(0, 2)];
                    PlayVoice(voiceId);
                }
                
                // Nothing advances until this overlay closes; the close hides the speech bubble,
                // then renders the next bonus or, at the tail, runs the chain callback.
                controller.CloseCallBack = () =>
                {
                    emoteCharacterPanelController.OneTalkClose();
                    if (next != null)
                    {
                        next.Render(callback);
                        return;
                    }
                    callback();
                };
            }

            private void PlayVoice(String voiceId)
            {
                var audioClip = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadLineaVoice(voiceId);
                AudioManager.PlayForVoice(audioClip);
            }
        }

        #endregion
    }
}
