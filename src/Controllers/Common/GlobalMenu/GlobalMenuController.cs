/*
 * Drives the shared global menu: it shows or hides the header, body, footer and absolute areas for
 * each layout, opens and closes the quest, monster and restaurant subcommand menus over a gray
 * backdrop panel, and keeps the present count, notice mark and mission badge in step with their
 * services. Awake builds the services before Start reads mission state. OnMenuDown and the
 * subcommand handlers depend on SetLayout having set the layout and defaultMenuOn fields they
 * branch on. Each asynchronous refresh has its own processing flag, so a second request made while
 * one is running does not start another.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Controllers.PresentBox;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    /// <summary>
    /// グローバルメニューコントローラ.
    /// </summary>
    public class GlobalMenuController : SelririxMonoBehaviour
    {
        /// <summary>キャンバス.</summary>
        public Canvas canvas;

        /// <summary>グローバル用オーバーレイのキャンバス.</summary>
        public Canvas globalOverlayCanvas;

        /// <summary>フッターコントローラ.</summary>
        public FooterController footerController;

        /// <summary>ボディコントローラ.</summary>
        public BodyController bodyController;

        /// <summary>ヘッダーコントローラ.</summary>
        public HeaderController headerController;

        /// <summary>絶対コントローラ.</summary>
        public AbsoluteController absoluteController;

        /// <summary>グレーパネルコントローラ.</summary>
        public GrayPanelController grayPanelController;

        /// <summary>サブコマンドコントローラ.</summary>
        public SubCommandController subCommandController;

        /// <summary>ロックパネル.</summary>
        public GameObject untouchPanel;

        /// <summary>オーバーレイウィンドウコンテナ.</summary>
        public OverlayWindowContainerController overlayContainer;

        /// <summary>プレゼントボックス.</summary>
        public GameObject presentBoxPrefab;

        /// <summary>オーバーレイ WebView ウィンドウ.</summary>
        public GameObject overlayWebViewWindowPrefab;

        /// <summary>メインクエスト.</summary>
        public GameObject mainQuestGameObject;

        /// <summary>メインクエスト.</summary>
        public Button mainQuestButton;

        /// <summary>クエストの続きを楽しむ.</summary>
        public GameObject goMainQuestGameObject;

        /// <summary>クエストの続きを楽しむ.</summary>
        public Button goMainQuestButton;

        /// <summary>ガチャ.</summary>
        public GameObject gachaGameObject;

        /// <summary>ガチャ.</summary>
        public Button gachaButton;

        /// <summary>モンスター.</summary>
        public GameObject monstersGameObject;

        /// <summary>モンスター.</summary>
        public Button monstersButton;

        /// <summary>ずかん.</summary>
        public GameObject monsterListGameObject;

        /// <summary>ずかん.</summary>
        public Button monsterListButton;

        /// <summary>メニュー.</summary>
        public GameObject menuGameObject;

        /// <summary>メニュー.</summary>
        public Button menuButton;

        /// <summary>オプション.</summary>
        public GameObject optionGameObject;

        /// <summary>オプション.</summary>
        public Button optionButton;

        /// <summary>新着お知らせマーク.</summary>
        public GameObject noticeNewerMarkGameObject;

        /// <summary>新着ミッションマーク.</summary>
        public GameObject missionNewerMarkGameObject;

        /// <summary>ミッションバッジマーク.</summary>
        public GameObject missionBadgeMarkGameObject;

        /// <summary>ミッションバッジカウントテキスト.</summary>
        public Text missionBadgeCountText;

        /// <summary>バックグラウンドリソースダウンロード進捗コントローラ.</summary>
        public BackgroundResourceDownloadProgressController backgroundResourceDownloadProgressController;

        /// <summary>サブメニュー背景画像4人用.</summary>
        public GameObject subMenuBackgroundPanelFour;

        /// <summary>サブメニュー背景画像3人用.</summary>
        public GameObject subMenuBackgroundPanelThree;

        /// <summary>サブメニュー解放ミッションアイコン.</summary>
        public GameObject subMenuMissionIcon;

        /// <summary>レイアウト.</summary>
        private GlobalMenuManager.Layout layout;

        /// <summary>直前のレイアウト.</summary>
        private GlobalMenuManager.Layout prevLayout;

        /// <summary>バナーダウンロードサービス.</summary>
        private BannerDownloadService bannerDownloadService;
        
        /// <summary>お知らせ既読サービス.</summary>
        private NoticeReadService noticeReadService;

        /// <summary>ミッション既読サービス.</summary>
        private MissionReadService missionReadService;

        /// <summary>ミッションサービス.</summary>
        private MissionService missionService;

        /// <summary>プレゼント受け取りサービス.</summary>
        private PresentReceiveService presentRecieveService;

        /// <summary>コンフィグダオ.</summary>
        private ConfigurationDao configurationDao;

        /// <summary>プレゼント更新非同期処理中フラグ.</summary>
        private bool ansyncUpdatePresentProcessing;

        /// <summary>お知らせ更新非同期処理中フラグ.</summary>
        private bool ansyncUpdateNewerNoticeProcessing;

        /// <summary>ミッション更新非同期処理中フラグ.</summary>
        private bool ansyncUpdateNewerMissionProcessing;

        /// <summary>メニューの背景パネルをON/OFFするかどうか.</summary>
        private bool defaultMenuOn;

        /// <summary>ミッションダオ.</summary>
        private MissionSetLoopDao missionSetLoopDao;

        /// <summary>初期化.</summary>
        private void Awake()
        {
            // The services must exist before anything else touches them. Unity runs Awake before
            // Start, so the mission service that Start reads is already built here.
            InitializeComponents();
            subCommandController.onClose += OnCloseSubCommand;
        }

        private void Start()
        {
            // The mission icon is only switched on here, never off, so the three-person sub-menu
            // background stays in place until the mission condition is met.
            if (missionReadService.CanShowGlobalMenuMissionIcon())
            {
                ShowMissionIcon();
            }
        }

        /// <summary>
        /// グローバルメニューチュートリアルコンテナを取得する.
        /// </summary>
        /// <returns>The global menu tutorial container.</returns>
        public GlobalMenuTutorialContainer GetGlobalMenuTutorialContainer()
        {
            // A new container is built on every call. It bundles seven GameObject and Button pairs
            // (main quest, continue quest, gacha, monsters, list, menu, option) so tutorial code
            // can reach them.
            return new GlobalMenuTutorialContainer(
                mainQuestGameObject,
                mainQuestButton,
                goMainQuestGameObject,
                goMainQuestButton,
                gachaGameObject,
                gachaButton,
                monstersGameObject,
                monstersButton,
                monsterListGameObject,
                monsterListButton,
                menuGameObject,
                menuButton,
                optionGameObject,
                optionButton);
        }

        /// <summary>
        /// コンポーネントの初期化.
        /// </summary>
        private void InitializeComponents()
        {
            // This single MissionSetLoopDao instance is shared by missionService and by the
            // MissionService built inside missionReadService.
            missionSetLoopDao = new MissionSetLoopDao();
            bannerDownloadService = new BannerDownloadService(new BannerDao());
            noticeReadService = new NoticeReadService();
            configurationDao = new ConfigurationDao();
            missionService = new MissionService(missionSetLoopDao);
            // missionReadService gets its own MissionService rather than the missionService field,
            // but both are built on the same DAO.
            missionReadService = new MissionReadService(new UserMissionConfigService(new UserMissionConfigDao()),
                                                        new MissionService(missionSetLoopDao));
            // The present service is handed missionReadService, so present handling can read
            // mission state through the same instance this controller uses.
            presentRecieveService = new PresentReceiveService(new UserPresentDao(),
                                                              new UserMonsterDao(),
                                                              new AlbumMonsterDao(),
                                                              new UserFoodDao(),
                                                              new CurrencyItemService(new OwnedCurrencyItemDao(),
                                                                                      new SellCurrencyItemIdDao()),
                                                              missionReadService);
        }
    
        /// <summary>
        /// バナーの初期化.
        /// </summary>
        public void InitializeBanner()
        {
            // Banners are loaded on every call, and the configuration is reloaded each time as
            // well, so a change to serialCodeActive takes effect on the next initialization.
            var banners = bannerDownloadService.FindOpenedListByCategory(Banner.Category.Home);
            var conf = configurationDao.LoadOrException();
            if (conf.serialCodeActive)
            {
                bodyController.InitializeBanner(banners);
            }
            else // シリアルコード無効化中
            {
                // While serial codes are disabled, FilterNot is given a predicate that picks out
                // banners leading to the serial code scene.
                bodyController.InitializeBanner(banners.FilterNot(b =>
                {
                    // The null check comes first because GetAction and GetActionValue parse these
                    // fields. Banners missing either field make the predicate return false.
                    if (b.action != null && b.actionValue != null)
                    {
                        var action = b.GetAction();
                        var av = b.GetActionValue();
                        // The predicate is true only when both conditions hold. For example, a
                        // Scene action whose value names another scene returns false.
                        return action == Banner.Action.Scene && av.GetName() == Banner.ActionValue.Name.SerialCode;
                    }
                    return false;
                }));
            }
        }
    
        /// <summary>
        /// バナーの破棄.
        /// </summary>
        public void DestroyBanner()
        {
            bodyController.DestroyBanner();
        }

        private void OnCloseSubCommand()
        {
            // After a subcommand closes, the backdrop is only removed on layouts where
            // defaultMenuOn is true (Home). Since IsDisplay is true at this point, Toggle results
            // in Hide.
            if (grayPanelController.IsDisplay())
            {
                if (defaultMenuOn)
                {
                    grayPanelController.Toggle();
                }
            }
        }

        /// <summary>
        /// クエストのサブコマンド更新.
        /// </summary>
        public void UpdateCastleQuest()
        {
            subCommandController.UpdateCastleQuestButton();
        }

        /// <summary>
        /// 厨房のサブコマンド更新.
        /// </summary>
        public void UpdateRestaurant()
        {
            footerController.UpdateRestaurantButton();
        }
    
        /// <summary>
        /// プレゼント表示処理の非同期更新.
        /// </summary>
        public void AnsyncUpdatePresent()
        {
            // The refresh is skipped unless an update was reserved through ReserveUpdatePresent or
            // some present has expired. AnsyncForceUpdatePresent skips this check.
            if (presentRecieveService.IsReserved() || presentRecieveService.ExistsExpired())
            {
                AnsyncForceUpdatePresent();
            }
        }
            
        /// <summary>
        /// プレゼント表示処理の非同期更新.
        /// </summary>
        public void AnsyncForceUpdatePresent()
        {
            // The flag is set inside the coroutine on its first step. A call that arrives while a
            // refresh is running is simply dropped, not queued.
            if (!ansyncUpdatePresentProcessing)
            {
                StartCoroutine(StartAnsyncForceUpdatePresent());
            }
        }
        
        /// <summary>
        /// プレゼント表示処理の非同期更新開始.
        /// </summary>
        /// <returns>The async update present.</returns>
        private IEnumerator StartAnsyncForceUpdatePresent()
        {
            // This flag stays true until presentRecieveService.Update calls its second callback at
            // the end.
            ansyncUpdatePresentProcessing = true;

            var deeplinkDao = new DeeplinkDao();
            // Any stored deeplink carrying a pcode query is redeemed as a serial code before
            // presents are fetched, so a redeemed reward can appear in the count that follows.
            var deeplinks = deeplinkDao.FindByQuery("pcode");
            if (deeplinks.Count > 0)
            {
                // Only the first matching deeplink is used.
                var deeplink = deeplinks[0];
                var cid = deeplink.FindParameter("cid");
                var code = deeplink.FindParameter("code");
                // Both cid and code are needed to send the request. If either is missing, no
                // request is made, but the deeplink is still deleted below.
                if (cid != null && code != null)
                {
                    // wait is captured by the completion callback (the last handler argument). The
                    // coroutine polls it every frame so presents are not fetched until the
                    // registration finishes.
                    var wait = true;
                    var request = new SerialCodeRegisterApiRequest(cid.value, code.value);
                    request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<SerialCodeRegisterResult>>(
                        res =>
                        {
                        },
                        res =>
                        {
                            // Three known error codes each show their own confirmation dialog and
                            // then return false. The invalid-code and consumed cases show the same
                            // message.
                            if (res.GetApiResponse().Error == SerialCodeRegisterApiRequest.ErrorCodeInvalidCode)
                            {
                                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                                    .OpenDialogPopupWindow("確認", "受け取れませんでした。");
                            }
                            else if (res.GetApiResponse().Error == SerialCodeRegisterApiRequest.ErrorCodeRegistered)
                            {
                                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                                    .OpenDialogPopupWindow("確認", "既に受け取り済みです。");
                            }
                            else if (res.GetApiResponse().Error == SerialCodeRegisterApiRequest.ErrorCodeConsumed)
                            {
                                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                                    .OpenDialogPopupWindow("確認", "受け取れませんでした。");
                            }
                            else
                            {
                                // Any other error code returns true and shows no dialog here.
                                return true;
                            }
                            return false;
                        },
                        null,
                        () =>
                        {
                            wait = false;
                        });
                    request.Send();
                    // The loop yields one frame at a time until the completion callback has
                    // cleared wait.
                    while (wait) { yield return null; }
                }
                // Delete is called whenever at least one pcode deeplink was found, whether or not
                // a request was sent.
                deeplinkDao.Delete();
            }

            // The first callback pushes the number of presents to the body badge. The second
            // callback releases the processing flag, which lets the next AnsyncForceUpdatePresent
            // start a new coroutine.
            presentRecieveService.Update(presents =>
            {
                SetPresentCount(presents.Count);
            },
            () =>
            {
                ansyncUpdatePresentProcessing = false;
            });
        }
    
        /// <summary>
        /// プレゼント表示処理の予約更新.
        /// </summary>
        public void ReserveUpdatePresent()
        {
            // Only marks an update as needed. The actual fetch happens the next time
            // AnsyncUpdatePresent runs.
            presentRecieveService.ReserveUpdate();
        }
    
        /// <summary>
        /// プレゼント数.
        /// </summary>
        /// <param name="count">カウント数.</param>
        public void SetPresentCount(int count)
        {
            bodyController.SetPresentCount(count);
        }
    
        /// <summary>
        /// フレンド申請数.
        /// </summary>
        /// <param name="count">カウント数.</param>
        public void SetFriendReceivedPetitionCount(long count)
        {
            footerController.SetFriendReceivedPetitionCount(count);
        }

        /// <summary>
        /// 調理完了状態.
        /// </summary>
        /// <param name="completed">かんりょうじょうたい。</param>
        public void SetKitchenCookingCompleted(bool completed)
        {
            // The completed state is sent to both the footer button and the subcommand menu so
            // that both indicators agree.
            footerController.SetKitchenCookingCompleted(completed);
            subCommandController.SetKitchenCookingCompleted(completed);
        }
    
        /// <summary>
        /// プレゼント表示.
        /// </summary>
        public void ShowPresentBox()
        {
            // Goes through this controller's own overlay container. OnNoticeButtonDown, by
            // contrast, opens its window through the GlobalMenuManager singleton.
            OpenOverlay<PresentBoxController>(presentBoxPrefab);
        }
    
        /// <summary>
        /// お知らせ表示処理の非同期更新.
        /// </summary>
        public void AnsyncUpdateNoticeMark()
        {
            // The flag is cleared inside the callback. A call made before the check answers is
            // ignored, and the mark keeps its current state until then.
            if (!ansyncUpdateNewerNoticeProcessing)
            {
                ansyncUpdateNewerNoticeProcessing = true;
                // The new mark is shown only for the Updated status. Any other status hides it.
                noticeReadService.CheckNewerNotice(status =>
                {
                    ansyncUpdateNewerNoticeProcessing = false;
                    SetNoticeNewMark(status == InquiredNewerNotice.InquiredStatus.Updated);
                });
            }
        }

        /// <summary>
        /// ミッションアイコンを表示する
        /// </summary>
        private void ShowMissionIcon()
        {
            subMenuBackgroundPanelThree.SetActive(false);
            subMenuBackgroundPanelFour.SetActive(true);
            subMenuMissionIcon.SetActive(true);
        }
    
        /// <summary>
        /// ミッション表示処理の非同期更新.
        /// </summary>
        public void AnsyncUpdateMission()
        {
            // onFinish runs on every path: after an update, immediately when none is needed, or
            // immediately when an update is already running. It always calls FinishUpdate and then
            // shows the icon and badges only if the read service allows it.
            var onFinish = new Action(() =>
            {
                missionReadService.FinishUpdate();
                if (missionReadService.CanShowGlobalMenuMissionIcon())
                {
                    ShowMissionIcon();
                    UpdateBadgeAndNewerMark();
                }
            });
        
            // An update is fetched only when one was reserved or the read service reports it is
            // due. Otherwise the existing mission data is used to refresh the badges.
            if (missionReadService.IsReserved() || missionReadService.NeedsUpdate())
            {
                UpdateMission(onFinish);
            }
            else
            {
                onFinish();
            }
        }
        
        /// <summary>
        /// ミッション表示処理の非同期更新.
        /// </summary>
        private void UpdateMission(Action onFinish)
        {
            // The time is captured before the request is sent, so the recorded last-updated time
            // is when the update started, not when the response arrived.
            var now = DateTime.Now;
            if (!ansyncUpdateNewerMissionProcessing)
            {
                ansyncUpdateNewerMissionProcessing = true;
                missionService.UpdateMissionData(missionSetLoops =>
                {
                    // The fetched mission set loops are not used here. Success only records the
                    // update time.
                    missionReadService.UpdateLastUpdatedTime(now);
                },
                () =>
                {
                    // onFinish runs before the flag is cleared. This second callback, not the
                    // success callback, is what releases the flag.
                    onFinish();
                    ansyncUpdateNewerMissionProcessing = false;
                });
            }
            else
            {
                onFinish();
            }
        }

        /// <summary>
        /// ミッションのバッジと新着マークを更新する。
        /// </summary>
        private void UpdateBadgeAndNewerMark()
        {
            // A daily update takes priority: the new mark is shown and the count badge hidden,
            // whatever the badge count is.
            if (missionReadService.IsDailyMissionUpdated())
            {
                SetMissionNewMark(true);
                SetMissionBadgeMark(false);
            }
            else
            {
                var badgeCount = missionReadService.GetBadgeCount();
                // With a count of 3, the new mark is hidden and the badge shows "3". With a count
                // of 0 or less, both marks are hidden.
                if (badgeCount > 0)
                {
                    SetMissionNewMark(false);
                    SetMissionBadgeMark(true);
                    SetMissionBadgeCountText(badgeCount);
                }
                else
                {
                    SetMissionNewMark(false);
                    SetMissionBadgeMark(false);
                }
            }
        }
    
        /// <summary>
        /// お知らせ新着マーク設定.
        /// </summary>
        /// <param name="show">表示したい場合は true.</param>
        public void SetNoticeNewMark(bool show)
        {
            noticeNewerMarkGameObject.SetActive(show);
        }
    
        /// <summary>
        /// ミッション新着マーク設定.
        /// </summary>
        /// <param name="show">表示したい場合は true.</param>
        private void SetMissionNewMark(bool show)
        {
            missionNewerMarkGameObject.SetActive(show);
        }
    
        /// <summary>
        /// ミッションバッジマーク設定.
        /// </summary>
        /// <param name="show">表示したい場合は true.</param>
        private void SetMissionBadgeMark(bool show)
        {
            missionBadgeMarkGameObject.SetActive(show);
        }
    
        /// <summary>
        /// ミッションバッジ数の設定.
        /// </summary>
        /// <param name="count">カウント数.</param>
        private void SetMissionBadgeCountText(long count)
        {
            // The count is written as a plain decimal number with no upper limit. A count of 120
            // shows "120".
            missionBadgeCountText.text = count.ToString();
        }

        /// <summary>
        /// オーバーレイ表示.
        /// </summary>
        /// <typeparam name="T">オーバーレイコンテンツのコントローラタイプ.</typeparam>
        /// <param name="prefab">プレハブ.</param>
        public T OpenOverlay<T>(GameObject prefab) where T : OverlayWindowContentController
        {
            // The content controller of type T that the container creates from the prefab is
            // returned so the caller can initialize it.
            return overlayContainer.Open<T>(prefab);
        }
    
        /// <summary>
        /// オーバーレイを全て閉じる.
        /// </summary>
        public void AllCloseOverlay()
        {
            overlayContainer.AllClose();
        }
    
        /// <summary>
        /// タイトルボタン押下時の処理.
        /// </summary>
        public void OnTitleDown()
        {
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
        }

        /// <summary>
        /// ホームボタン押下時の処理.
        /// </summary>
        public void OnHomeButtonDown()
        {
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Home);
        }

        /// <summary>
        /// クエストボタン押下時の処理.
        /// </summary>
        public void OnQuestButtonDown()
        {
            // The quest sub-menu is refreshed before it may open, so it shows current state.
            UpdateCastleQuest();

            // サブメニューの開閉を切り替える.
            SwitchSubCommandToggle(SubCommand.Quest);

            // A different open subcommand is closed first, then this one is toggled. Together this
            // keeps at most one of the three subcommands open.
            SubCommandToggle(SubCommand.Quest, GlobalMenuManager.Layout.Quest);
        }

        /// <summary>
        /// デートボタン押下時の処理.
        /// </summary>
        public void OnDateButtonDown()
        {
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.DateTop);
        }

        /// <summary>
        /// モンスターボタン押下時の処理.
        /// </summary>
        public void OnMonsterButtonDown()
        {
            // サブメニューの開閉を切り替える
            SwitchSubCommandToggle(SubCommand.Monster);

            SubCommandToggle(SubCommand.Monster, GlobalMenuManager.Layout.MonsterList);
        }

        /// <summary>
        /// 厨房ボタン押下時の処理.
        /// </summary>
        public void OnRestaurantButtonDown()
        {
            // The configuration is read on every press. When the kitchen is not open, a notice
            // dialog is shown and no subcommand or backdrop changes.
            var conf = configurationDao.LoadOrException();
            if (conf.openedKitchen)
            {
                // サブメニューの開閉を切り替える.
                SwitchSubCommandToggle(SubCommand.Restaurant);

                SubCommandToggle(SubCommand.Restaurant, GlobalMenuManager.Layout.Restaurant);
            }
            else
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                .OpenDialogPopupWindow("確認", "現在、準備中です。配信までお待ちください。");
            }
        }

        /// <summary>
        /// ガチャボタン押下時の処理.
        /// </summary>
        public void OnGachaButtonDown()
        {
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Gacha);
        }

        /// <summary>
        /// フレンドボタン押下時の処理.
        /// </summary>
        public void OnFriendButtonDown()
        {
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Friend);
        }
    
        /// <summary>
        /// サブコマンドトグル.
        /// </summary>
        /// <param name="subCommand">サブコマンド.</param>
        /// <param name="layout">レイアウト.</param>
        private void SubCommandToggle(SubCommand subCommand, GlobalMenuManager.Layout layout)
        {
            // Nothing happens while the footer is hidden, which also keeps the highlighted footer
            // button unchanged.
            var isDisplay = footerController.IsDisplayed;
            if (!isDisplay)
            {
                return;
            }
            
            // When Toggle returns true, the footer highlights the button for the given layout and
            // the backdrop is shown if it is not already.
            if (subCommandController.Toggle(subCommand))
            {
                footerController.SetButtonActive(layout);
                if (!grayPanelController.IsDisplay())
                {
                    grayPanelController.Show();
                }
            }
            else
            {
                // Otherwise the highlight goes back to the current layout's button. The backdrop
                // is hidden only where defaultMenuOn is true, so on Home a second press clears
                // both, while on Gacha the backdrop stays.
                footerController.SetButtonActive(this.layout);
                if (grayPanelController.IsDisplay() && defaultMenuOn)
                {
                    grayPanelController.Hide();
                }
            }
        }

        /// <summary>
        /// サブコマンドのトグル切り替え.
        /// </summary>
        /// <param name="nextCommand">切り替えボタン.</param>
        private void SwitchSubCommandToggle(SubCommand nextCommand)
        {
            // Only the footer state is checked. An unknown subcommand throws only while the footer
            // is displayed.
            if (footerController.IsDisplayed)
            {
                switch (nextCommand)
                {
                    case SubCommand.Quest:
                        // At most one other subcommand is toggled off per call. The checks stop at
                        // the first one found active.
                        if (subCommandController.IsActive(SubCommand.Monster))
                        {
                            subCommandController.Toggle(SubCommand.Monster);
                        }
                        else if (subCommandController.IsActive(SubCommand.Restaurant))
                        {
                            subCommandController.Toggle(SubCommand.Restaurant);
                        }
                        break;
                    case SubCommand.Monster:
                        if (subCommandController.IsActive(SubCommand.Quest))
                        {
                            subCommandController.Toggle(SubCommand.Quest);
                        }
                        else if (subCommandController.IsActive(SubCommand.Restaurant))
                        {
                            subCommandController.Toggle(SubCommand.Restaurant);
                        }
                        break;
                    case SubCommand.Restaurant:
                        if (subCommandController.IsActive(SubCommand.Quest))
                        {
                            subCommandController.Toggle(SubCommand.Quest);
                        }
                        else if (subCommandController.IsActive(SubCommand.Monster))
                        {
                            subCommandController.Toggle(SubCommand.Monster);
                        }
                        break;
                    // Only Quest, Monster and Restaurant are handled. Any other value throws.
                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// グレーパネル下げた時の処理.
        /// </summary>
        public void OnGrayPannelDown()
        {
            // A tap on the backdrop replays the press of the open subcommand's button, closing it
            // through the same path, highlight and backdrop logic included. Monster is checked
            // first, then Quest, then Restaurant.
            if (footerController.IsDisplayed)
            {
                if (subCommandController.IsActive(SubCommand.Monster))
                {
                    OnMonsterButtonDown();
                }
                else if (subCommandController.IsActive(SubCommand.Quest))
                {
                    OnQuestButtonDown();
                }
                else if (subCommandController.IsActive(SubCommand.Restaurant))
                {
                    OnRestaurantButtonDown();
                }
            }
        }

        /// <summary>
        /// ミッションボタン押下時の処理.
        /// </summary>
        public void OnMissionButtonDown()
        {
            // The current time is stored as the point up to which mission news counts as read,
            // before the mission scene loads.
            missionReadService.SetAsNewerRead(DateTime.Now);

            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Mission);
        }

        /// <summary>
        /// お知らせボタン押下時の処理.
        /// </summary>
        public void OnNoticeButtonDown()
        {
            // The new mark is cleared at once instead of waiting for the next
            // AnsyncUpdateNoticeMark.
            noticeReadService.SetAsNewerRead();
            SetNoticeNewMark(false);

            var url = configurationDao.LoadOrException().noticeTopUrl;
            OnNoticeButtonDown(url);
        }

        /// <summary>
        /// お知らせボタン押下時の処理.
        /// </summary>
        public void OnNoticeButtonDown(string url, Action onClose = null)
        {
            // All subcommands are closed before the web view covers the screen. As in
            // OnCloseSubCommand, the backdrop is removed only where defaultMenuOn is true.
            subCommandController.AllHide();
            if (grayPanelController.IsDisplay())
            {
                if (defaultMenuOn)
                {
                    grayPanelController.Toggle();
                }
            }

            // The overlay is opened through the GlobalMenuManager singleton, and Initialize is
            // given the URL right after the window is created.
            var controller = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                             .OpenOverlay<OverlayWebViewWindowController>(overlayWebViewWindowPrefab);
            controller.Initialize(url);
            if (onClose != null)
            {
                controller.onClose += onClose;
            }

            // The notice is marked read as soon as the window opens, not when it closes. The
            // optional onClose is attached only when given.
            noticeReadService.SetAsRead();
        }

        /// <summary>
        /// 購入押下時の処理
        /// </summary>
        public void OnAddMagicalStoneButtonDown()
        {
            // The first callback does nothing. The second returns to the title scene.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPaymentWindow(
                () =>
                {
                },
                () =>
                {
                    // タイトルに戻る
                    ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                });
        }

        /// <summary>
        /// レイアウトのクリア.
        /// </summary>
        public void ClearLayout()
        {
            // SetDisplay hides the backdrop at once, without the fade Hide would play.
            subCommandController.AllHide();
            grayPanelController.SetDisplay(false);
        }

        /// <summary>
        /// レイアウトの変更.
        /// </summary>
        /// <param name="layout">レイアウト</param>
        public void SetLayout(GlobalMenuManager.Layout layout)
        {
            // The previous layout is kept before this.layout is overwritten.
            prevLayout = this.layout;
            this.layout = layout;

            // フッターボタンのアクティブ切替。
            footerController.SetButtonActive(layout);

            // グレーパネルを後ろに、見えない様にしておく。
            grayPanelController.SetDisplay(false);

            // Each branch sets defaultMenuOn, which controls whether closing a subcommand also
            // removes the backdrop. The footer highlight and the immediate backdrop hide above
            // happen before the areas are shown or hidden here.
            switch (this.layout)
            {
                case GlobalMenuManager.Layout.Home:
                    // Home is the only layout that shows all four areas and lets closing a
                    // subcommand remove the backdrop.
                    defaultMenuOn = true;
                    SetDisplayAll(true);
                    break;
                case GlobalMenuManager.Layout.Date:
                    defaultMenuOn = false;
                    SetDisplay(false, false, false, true);
                    break;
                case GlobalMenuManager.Layout.MonsterList:
                    defaultMenuOn = false;
                    SetDisplay(false, false, false, true);
                    break;
                case GlobalMenuManager.Layout.Gacha:
                    defaultMenuOn = false;
                    SetDisplay(false, false, false, true);
                    break;
                case GlobalMenuManager.Layout.Quest:
                    defaultMenuOn = false;
                    SetDisplay(false, false, false, true);
                    break;
                case GlobalMenuManager.Layout.Friend:
                    defaultMenuOn = false;
                    SetDisplay(false, false, false, true);
                    break;
                case GlobalMenuManager.Layout.SerialCode:
                    defaultMenuOn = false;
                    SetDisplay(false, false, false, true);
                    break;
                case GlobalMenuManager.Layout.Notice:
                    defaultMenuOn = false;
                    SetDisplay(false, false, false, true);
                    break;
                case GlobalMenuManager.Layout.ScenarioAlbum:
                    defaultMenuOn = false;
                    SetDisplay(false, false, false, true);
                    break;
                case GlobalMenuManager.Layout.Restaurant:
                    defaultMenuOn = false;
                    SetDisplay(false, false, false, true);
                    break;
                case GlobalMenuManager.Layout.Mission:
                    defaultMenuOn = false;
                    SetDisplay(false, false, false, true);
                    break;
                // None hides every area, the absolute area included.
                case GlobalMenuManager.Layout.None:
                    defaultMenuOn = false;
                    SetDisplayAll(false);
                    break;
                // A layout with no branch throws, so a new layout value needs its own case here
                // and in OnMenuDown.
                default:
                    throw new InvalidOperationException();
            }
        }
    
        /// <summary>
        /// メニューボタン押下時の処理.
        /// </summary>
        public void OnMenuDown()
        {
            // All subcommands are closed first, before the menu areas toggle.
            subCommandController.AllHide();

            // 画面内容によってメインメニューの表示が切り替わるのを許容しない
            switch (layout)
            {
                case GlobalMenuManager.Layout.Home:
                    // untouchPanel blocks input while the slide runs. The toggle callback is the
                    // only thing that hides it again, apart from ClearFooterToggle.
                    untouchPanel.SetActive(true);
                    SwitchAllToggle(()=> { untouchPanel.SetActive(false); });
                    break;
                case GlobalMenuManager.Layout.MonsterList:
                    untouchPanel.SetActive(true);
                    SwitchFooterToggle(()=> { untouchPanel.SetActive(false); });
                    break;
                case GlobalMenuManager.Layout.Gacha:
                    untouchPanel.SetActive(true);
                    SwitchFooterToggle(()=> { untouchPanel.SetActive(false); });
                    break;
                case GlobalMenuManager.Layout.Quest:
                    untouchPanel.SetActive(true);
                    SwitchFooterToggle(()=> { untouchPanel.SetActive(false); });
                    break;
                case GlobalMenuManager.Layout.Date:
                    untouchPanel.SetActive(true);
                    SwitchFooterToggle(()=> { untouchPanel.SetActive(false); });
                    break;
                case GlobalMenuManager.Layout.Friend:
                    untouchPanel.SetActive(true);
                    SwitchFooterToggle(()=> { untouchPanel.SetActive(false); });
                    break;
                case GlobalMenuManager.Layout.SerialCode:
                    untouchPanel.SetActive(true);
                    SwitchFooterToggle(()=> { untouchPanel.SetActive(false); });
                    break;
                case GlobalMenuManager.Layout.Notice:
                    untouchPanel.SetActive(true);
                    SwitchFooterToggle(()=> { untouchPanel.SetActive(false); });
                    break;
                case GlobalMenuManager.Layout.ScenarioAlbum:
                    untouchPanel.SetActive(true);
                    SwitchFooterToggle(()=> { untouchPanel.SetActive(false); });
                    break;
                case GlobalMenuManager.Layout.Restaurant:
                    untouchPanel.SetActive(true);
                    SwitchFooterToggle(()=> { untouchPanel.SetActive(false); });
                    break;
                case GlobalMenuManager.Layout.Mission:
                    untouchPanel.SetActive(true);
                    SwitchFooterToggle(()=> { untouchPanel.SetActive(false); });
                    break;
                // With no layout set, the areas are left alone, but the footer-based subcommand
                // toggle below still runs.
                case GlobalMenuManager.Layout.None:
                    // NOP
                    break;
                // Layouts with no case here throw, even ones SetLayout accepts.
                default:
                    throw new InvalidOperationException();
            }

            // フッターが表示されていて、クエスト／モンスターのボタンがアクティブの場合、
            // サブメニューの表示／非表示に切り替わるように動作する
            if (footerController.IsDisplayed)
            {
                // If the footer is displayed and a subcommand-owning button is highlighted, the
                // matching subcommand is toggled. Quest is refreshed first, as in
                // OnQuestButtonDown.
                if (footerController.IsActiveButton(GlobalMenuManager.Layout.Quest))
                {
                    UpdateCastleQuest();
                    subCommandController.Toggle(SubCommand.Quest);
                }
                else if (footerController.IsActiveButton(GlobalMenuManager.Layout.MonsterList))
                {
                    subCommandController.Toggle(SubCommand.Monster);
                }
                else if (footerController.IsActiveButton(GlobalMenuManager.Layout.Restaurant))
                {
                    subCommandController.Toggle(SubCommand.Restaurant);
                }
            }
        }

        /// <summary>
        /// 全てのトグルのスイッチ切替.
        /// </summary>
        /// <param name="callback">コールバック.</param>
        private void SwitchAllToggle(Action callback)
        {
            // Only the footer toggle gets the callback, so the input lock is released when the
            // footer finishes, regardless of the header and body.
            footerController.Toggle(callback);
            headerController.Toggle();
            bodyController.Toggle();

            // A visible backdrop is always faded out. Otherwise it is shown only if the footer is
            // displayed with a Quest, MonsterList or Restaurant button highlighted.
            if (grayPanelController.IsDisplay())
            {
                grayPanelController.Hide();
            }
            else
            {
                if (footerController.IsDisplayed)
                {
                    if (footerController.IsActiveButton(GlobalMenuManager.Layout.Quest) ||
                        footerController.IsActiveButton(GlobalMenuManager.Layout.MonsterList) ||
                        footerController.IsActiveButton(GlobalMenuManager.Layout.Restaurant))
                    {
                        grayPanelController.Show();
                    }
                }
            }
        }

        /// <summary>
        /// フッターのトグルのスイッチ切替.
        /// </summary>
        /// <param name="callback">コールバック.</param>
        private void SwitchFooterToggle(Action callback)
        {
            // The backdrop is set from the footer state before the toggle: a visible footer is
            // about to hide, so the backdrop fades out; a hidden footer is about to show, so it
            // fades in.
            if (footerController.IsDisplayed)
            {
                grayPanelController.Hide();
            }
            else
            {
                grayPanelController.Show();
            }
            footerController.Toggle(callback);
        }

        /// <summary>
        /// フッターのトグルのスイッチ切替を途中でとめる.
        /// </summary>
        public void ClearFooterToggle()
        {
            // The input lock is cleared here directly rather than through the footer toggle's
            // callback.
            untouchPanel.SetActive(false);
            footerController.StopToggle();
        }

        /// <summary>
        /// 全ての表示設定.
        /// </summary>
        /// <param name="display">表示状態</param>
        private void SetDisplayAll(bool display)
        {
            SetDisplay(display, display, display, display);
        }
    
        /// <summary>
        /// 表示設定.
        /// </summary>
        /// <param name="header">ヘッダーの表示状態</param>
        /// <param name="body">ボディの表示状態</param>
        /// <param name="footer">フッターの表示状態</param>
        /// <param name="absolute">絶対の表示状態</param>
        private void SetDisplay(bool header, bool body, bool footer, bool absolute)
        {
            // The header, body, footer and absolute areas are set in that fixed order.
            // SetDisplayAll passes one value to all four.
            headerController.SetDisplay(header);
            bodyController.SetDisplay(body);
            footerController.SetDisplay(footer);
            absoluteController.SetDisplay(absolute);
        }

        /// <summary>
        /// バックグラウンドリソースダウンロード進捗コントローラを取得する.
        /// </summary>
        /// <returns>バックグラウンドリソースダウンロード進捗コントローラ.</returns>
        public BackgroundResourceDownloadProgressController GetBackgroundResourceDownloadProgressController()
        {
            // Returns the inspector-assigned reference, which is null if none was assigned.
            return backgroundResourceDownloadProgressController;
        }
    }
}
