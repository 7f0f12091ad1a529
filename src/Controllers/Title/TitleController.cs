/*
 * Runs the title screen: Start builds the data-access objects and services, fades in, makes sure
 * the default font is on disk, then plays the intro tweens and a title-call voice. A private phase
 * value gates taps. A tap is ignored during the intro, while in ApplyNext it opens account
 * creation or logs in, and after that first accepted tap further taps are ignored. After login, or
 * after a takeover from the configuration overlay, the flow is: database download, banner resource
 * download, then resource version check. It then checks for an unplayed date result and an
 * uncommitted quest transaction, which decide the next scene. Scene changes go through GoTo, which
 * stops the button tweens, plays the tap sound and fades out while the next scene loads
 * asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Moefan.Controllers.Boot;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Services;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Views.UI;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Data.Api;


namespace Selririx.Moefan.Controllers.Title
{
    public class TitleController : SelririxMonoBehaviour {
    
        #region member variables

        /// <summary>
        /// Starts at BeginAnimation, the enum's first value, so taps are ignored until the intro
        /// tweens finish and BeginningAnimationEnded moves it to ApplyNext.
        /// </summary>
        private TitlePhase phase;

        public BasicTweenPlayer titleTweenPlayer;
        public BasicTweenPlayer character1TweenPlayer;
        public BasicTweenPlayer character2TweenPlayer;
        public BasicTweenPlayer configurationButtonTweenPlayer;
        public BasicTweenPlayer applicationVersionTweenPlayer;
        public ParticleSystem logoParticle;
        public GameObject startButtonObject;
        public GameObject configurationButtonObject;
        public GameObject buttonParentObject;
        public GameObject popupWindowAccountCreatePrefab;
        public GameObject agreementWindowPrefab;
        public Text applicationVersionText;
        public AudioClip defaultAudioClip;
        public GameObject configurationOverlayPrefab;
        /// <summary>
        /// These tweens are played with the "SpeedNormal" clip once the intro ends, and are
        /// switched to "SpeedFast" when the fade-out to the next scene begins.
        /// </summary>
        public List<BasicTweenPlayer> pushButtonTweenPlayers;
        /// <summary>
        /// Seconds StartFadeOut waits after starting the asynchronous scene load before the
        /// one-second black fade begins; with the default of 1, a scene change takes at least about
        /// two seconds.
        /// </summary>
        public float flashSecond = 1f;
        public Image character1Image;
        public Image character2Image;
        public Sprite collaboCharacter1Sprite;
        public Sprite collaboCharacter2Sprite;
        public Image collaboLogoImage;
        /// <summary>
        /// Set only by ReplaceTitle. It is read when the title tween finishes, to decide whether
        /// the collaboration logo is shown.
        /// </summary>
        private bool isReplacedTitle;

        private GameObject buttonObject;

        /// <summary>
        /// The services below are built in Start and are used by the tap, login and transition
        /// code. OnMouseDown therefore depends on Start having run.
        /// </summary>
        private DatabaseDownloadService databaseDownloadService;
        private DateTransactionService dateTransactionService;
        private QuestTransactionService questTransactionService;
        private BannerDownloadService bannerDownloadService;
        private AccountService accountSerivce;
        private TitleReplaceInformationDao titleReplaceInformationDao;

        private AccountDao accountDao;
        private Button configurationButton;

        #endregion

        #region Overrideds

        /// <summary>
        /// PaymentManager is created here, before Start, so its Instance is available when
        /// CheckQuestTransaction later calls Restore.
        /// </summary>
        void Awake ()
        {
            ApplicationSelririxMonoBehaviour<PaymentManager>.CreateInstance();
        }

        void Start () {
            configurationButton = configurationButtonObject.GetComponent<Button> ();

            // Several of these objects, such as monsterDao, configurationDao, present and
            // missionReadService, are passed into more than one service, so those services share
            // the same instances.
            var configurationDao = new ConfigurationDao ();
            var monsterDao = new UserMonsterDao ();
            var parameterDao = new MonsterParameterDao (configurationDao);
            var recipeDao = new MonsterRecipeDao ();
            var areaDao = new AreaDao ();
            var questDao = new QuestDao ();
            var finishResultDao = new DateFinishResultDao ();
            var userAreaKeyDao = new UserAreaKeyDao ();
            var banerDao = new BannerDao ();
            var albumMonsterDao = new AlbumMonsterDao ();
            var userFoodDao = new UserFoodDao ();
            var backupAccountDao = new BackupAccountDao ();
            var currencyItemService = new CurrencyItemService (new OwnedCurrencyItemDao (), new SellCurrencyItemIdDao ());
            var userMissionConfigService = new UserMissionConfigService(new UserMissionConfigDao());
            var missionReadService = new MissionReadService(userMissionConfigService, new MissionService(new MissionSetLoopDao()));
            var present = new PresentReceiveService (
                              new UserPresentDao (), monsterDao, albumMonsterDao, userFoodDao, currencyItemService, missionReadService
                          );
            var questService = new QuestService (areaDao, questDao, new ClearedQuestDao (), new PlayedQuestDao (), userAreaKeyDao, new UserUnlockAreaDao (), new AreaCategoryMessageDao (), new QuestContinueLockDao ());
            var friendService = new FriendService (new UserFriendDao (), new UserRecommendFriendDao (), new UserFriendSentPetitionDao (), new UserFriendReceivedPetitionDao (), missionReadService);

            this.accountDao = new AccountDao ();
            this.bannerDownloadService = new BannerDownloadService (banerDao);
            databaseDownloadService = new DatabaseDownloadService (
                parameterDao, recipeDao, monsterDao, new AlbumInfoDao (), new AlbumMonsterDao (), present, questService, friendService, banerDao, configurationDao, new FoodAbilityDao (), currencyItemService, new UserRaceCollectionDao (), new CookingRecipeDao (), new KitchenLevelDao (), new FoodDao (), missionReadService, new UserMissionConfigService(new UserMissionConfigDao ())
            );
            dateTransactionService = new DateTransactionService (finishResultDao);
            accountSerivce = new AccountService (accountDao, new TutorialReportStatusDao (), backupAccountDao, new UserMissionConfigDao ());
            questTransactionService = new QuestTransactionService (new QuestTransactionDao (), new QuestStartRequestDao (), questDao, areaDao, monsterDao, userAreaKeyDao, configurationDao, albumMonsterDao, present, new CastleQuestInfoDao (), userFoodDao, missionReadService);
            titleReplaceInformationDao = new TitleReplaceInformationDao ();

            // Appends to whatever text the label already holds, so the label's preset text acts as
            // a prefix to the version string.
            applicationVersionText.text += GlobalSetting.ApplicationVersion;
            isReplacedTitle = false;

            // バックグラウンドリソースダウンロード停止（遷移完了待機ダウンロード停止）
            ApplicationSelririxMonoBehaviour<TutorialBackgroundResourceDownloadManager>.Instance.StopDownload (null);

            // The order here is fixed: a one-second fade from white, then the font check, and only
            // then the intro. Text set up by the font download is therefore ready before anything
            // animates.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn (1f, Color.white, () => {

                DefaultFontCheck(() => {
                    phase = TitlePhase.BeginAnimation;
                    // The tweens are nested. Only after the title tween and then the
                    // configuration-button tween both finish does BeginningAnimationEnded allow
                    // taps.
                    titleTweenPlayer.Play(() => {
                        configurationButtonTweenPlayer.Play(() => {
                            BeginningAnimationEnded();
                        });
                        applicationVersionTweenPlayer.Play();
                        // The flag is read when the title tween ends, not when Start runs, so a
                        // ReplaceTitle call made during the intro still shows the logo.
                        if(isReplacedTitle){
                            collaboLogoImage.gameObject.SetActive(true);
                        }
                    });

                    logoParticle.Play();
                    character1TweenPlayer.Play();
                    character2TweenPlayer.Play();

                    // TapjoyPlacementの初期化
                    TapjoyPlacementManager.Instance.PreLoad();

                    // TitleでBackKeyでの動作を設定
                    AndroidBackKeyManager.Instance.SetApplicationExitAction();

                    // The title call runs as a coroutine alongside the intro tweens, not after
                    // them.
                    TitleCall();

                    // titleのbgmを再生
                    AudioManager.PlayForBGMByBGMKey(BGMKey.Title);
                });
            });
        }
        /// <summary>
        /// Switches to the collaboration layout. It swaps character2's sprite, hides character1,
        /// enlarges and repositions character2, and moves the start button and logo. It then sets
        /// the flag so the collaboration logo appears once the title tween ends.
        /// </summary>
        private void ReplaceTitle()
        {
            character2Image.sprite = collaboCharacter2Sprite;
            character1Image.enabled = false;
            character2Image.rectTransform.sizeDelta = new Vector2(2500f, 2500f);
            character2Image.rectTransform.anchoredPosition = new Vector2(-11f, -770f);

            var tapButton = startButtonObject.GetComponent<RectTransform>();
            tapButton.anchoredPosition = new Vector2(0f, 526f);

            var logo = titleTweenPlayer.GetComponent<RectTransform>();
            logo.anchoredPosition = new Vector2(0f, 313f);
            isReplacedTitle = true;
        }
        /// <summary>
        /// Uses the authenticated request when a local account exists and the unauthenticated one
        /// otherwise; both share one handler. On success the entry is saved and the title is
        /// replaced. On failure any stored entry is deleted. The callback runs in both cases, so
        /// the caller's flow continues either way.
        /// </summary>
        private void TitleReplaceCheck(Action callback)
        {
            Option<Account> accountOption = accountDao.Load();
            var handler = new PlainApiRequestHandler<ApiDataSimple<TitleReplaceInformation>>(
                (ApiRequest<ApiDataSimple<TitleReplaceInformation>> res)=>{
                    this.titleReplaceInformationDao.Save(res.GetApiResponse().Data.entry);
                    ReplaceTitle();
                    callback();
                },
                (ApiRequest<ApiDataSimple<TitleReplaceInformation>> res)=>{
                    if(this.titleReplaceInformationDao.Exists()){
                        this.titleReplaceInformationDao.Delete();
                    }
                    callback();
                }
            );
            if (accountOption.IsDefined())
     		{
                var apiRequest = new TitleReplaceInformationsApiRequest(); 
     			apiRequest.ApiRequestHandler = handler;
                apiRequest.Send();
     		}
     		else
     		{
                var apiRequest = new TitleReplaceInformationsWithOutAuthApiRequest(); 
     			apiRequest.ApiRequestHandler = handler;
                apiRequest.Send();
     		}
        }
        /// <summary>
        /// If the font loads from the local file, the callback runs at once. Otherwise the font
        /// bytes are downloaded behind a loading indicator and saved to RootDirectory +
        /// "/Fonts/default.unity3d", creating the directory first if needed. The font is loaded
        /// again from that file and every text injector is reloaded. The callback runs from the
        /// success handler shown here.
        /// </summary>
        private void DefaultFontCheck(Action callback) {
            var directory = ResourceDownloadService.RootDirectory + "/Fonts";
            var filePath = directory + "/default.unity3d";

            // ファイルが存在していれば
            var defaultFontData = DownloadableTextInjector.LoadDefaultFontFromFile();
            if (defaultFontData != null) {
                callback();
                return;
            }

            var apiRequest = new DownloadDefaultFontApiRequest();
            apiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<byte[]>(rr =>
    		{
                var res = rr.GetApiResponse();
      			var fontData = res.Data;

                if (!ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.ExistsDirectory(directory))
                {
                    ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.CreateDirectory(directory);
                }

                ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Save(filePath, fontData);

                // Loads the font from the file just written, before the injectors below reload.
                DownloadableTextInjector.LoadDefaultFontFromFile();

                // FindObjectsOfTypeAll also returns inactive objects, so text on hidden UI is
                // reloaded with the new font too.
                var injectors = Resources.FindObjectsOfTypeAll<DownloadableTextInjector>();
                foreach (var i in injectors) {
                    i.Load();
                }

                callback();
    		});

            apiRequest.Send();
        }

        private void TitleCall() {
            StartCoroutine(TitleCallCoroutine());
        }

        /// <summary>
        /// The pending voice stored in memory storage takes priority; otherwise a random title call
        /// is chosen.
        /// </summary>
        private IEnumerator TitleCallCoroutine() {
            // タップできる刑に入るまでタイムラグがあるため少し待つ
            yield return new WaitForSeconds(0.8f);

            TitleCallVoice voice = null;

            // バナー表示でExtrasを押されていた場合、ピックアップキャラのコールが入る
            Option<TitleCallVoice> maybeVoiceInfo = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<TitleCallVoice>(MemoryStorageManager.StorageKey.TitleCallVoiceId);

            if (maybeVoiceInfo.IsDefined()) {
                voice = maybeVoiceInfo.Get();

            } else {
                // Whether download resources exist is passed to the random pick; isInEvent is
                // always false in this call.
                bool hasResource = accountSerivce.ExistDownloadResource ();
                bool isInEvent = false;
                voice = TitleCallVoice.GetRandomTitleCall(hasResource, isInEvent);
            }

            // A default voice plays the clip set on this component. Any other voice is read from
            // MonsterResourceManager by monster id, voice id and NPC flag.
            if (voice.IsDefault()) {
                AudioManager.PlayForVoice(defaultAudioClip);

            } else {
                AudioClip voiceData = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice(voice.monsterId, voice.titleCallVoiceId, voice.isNPC);
                AudioManager.PlayForVoice(voiceData);
            }
        }

        /// <summary>
        /// The overlay's takeover callback goes straight to OnLoginAfter without calling Login,
        /// then continues with the database download and scene selection.
        /// </summary>
        public void OnConfigurationButton ()
        {
            var controller = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<ConfigurationController> (configurationOverlayPrefab);

            controller.TakeOverCallback = () => {
                OnLoginAfter();
            };
        }

        /// <summary>
        /// Only the configuration button is toggled. Login disables it so the overlay can't be
        /// opened mid-login, and a failed login enables it again.
        /// </summary>
        private void SetInteractTitleSubButton (bool interactable)
        {
            configurationButton.interactable = interactable;
        }

        #endregion
        #region Protected Functions
        #endregion

        #region Public Functions

        /// <summary>
        /// Unity calls this when this object's collider is clicked. FadeOut has no case, so every
        /// tap after the first accepted one falls through and does nothing.
        /// </summary>
        public void OnMouseDown ()
        {
            switch (this.phase) {
                case TitlePhase.BeginAnimation:
                    // DO NOTHING
                    break;

                case TitlePhase.ApplyNext:
                    // The phase is set before CreateAccount or Login starts, so a second tap while
                    // either is in progress is ignored.
                    phase = TitlePhase.FadeOut;

                    // AccountデータかBackupアカウント両方がなければ、アカウント作成コントローラーへ
                    if (!accountSerivce.Exists() && !accountSerivce.ExistsBackup()) {
                        CreateAccount();
                        break;
                    }

                    SetInteractTitleSubButton (false);
                    Login ();
                    break;
            }
        }

        #endregion
        #region Private Functions

        /// <summary>
        /// Opens the registration popup with a fresh instance of the account-create content. The
        /// agreement button hides the popup while the agreement window is open and shows it again
        /// when that window closes. OK validates the trimmed nickname locally, then the agreement
        /// toggle, and only then asks the service to create the account.
        /// </summary>
        private void CreateAccount() {
            PopupWindowView popupWindowView = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
            GameObject popupWindowAccount = Instantiate(popupWindowAccountCreatePrefab);
            popupWindowView.Initialize("ユーザー登録", controller => {
                return popupWindowAccount;
            });

            PopupWindowAccountCreateView popupWindowAccountCreateView = popupWindowAccount.GetComponent<PopupWindowAccountCreateView>();
            popupWindowAccountCreateView.onAgreementButton = () => {
                popupWindowView.gameObject.SetActive(false);
                
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAgreementWindow(() => {
                    popupWindowView.gameObject.SetActive(true);
                });
            };

            popupWindowView.AddAction(new PopupWindowAction (PopupWindowActionType.OK, (controller, contentChild) => {
                var popupWindowAccountCreateController = contentChild.GetComponent<PopupWindowAccountCreateView>();

                // ニックネームの文字数
                var nickname = User.TrimForNickname(popupWindowAccountCreateController.GetNickName());
                var isAgreeToggle = popupWindowAccountCreateController.IsToggleOn();

                // Errors are cleared before each check, so only the errors from this press are
                // displayed.
                popupWindowAccountCreateController.ResetError();

                var errorCode = this.accountSerivce.ValidateNickname(nickname);
                if (errorCode == AccountService.AccountError.None) {
                    if (!isAgreeToggle) {
                        // 利用規約の同意なし
                        popupWindowAccountCreateController.AddError(AccountService.AccountError.NoAgreement);
                    } else {
                        this.accountSerivce.CreateAccount(nickname,
                        () => {
                            // Removes the back-key action pushed by SetBackKeyForPopUp before the
                            // popup closes and login begins.
                            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();

                            controller.Dismiss();
                            Login ();
                        },
                        fail => {
                            // 発生したエラーのみ表示
                            if (fail == AccountService.AccountError.NGWord) {
                                popupWindowAccountCreateController.AddError(AccountService.AccountError.NGWord);
                            } else if (fail == AccountService.AccountError.EmptyNickname) {
                                popupWindowAccountCreateController.AddError(AccountService.AccountError.EmptyNickname);
                            } else if (fail == AccountService.AccountError.LengthShortage) {
                                popupWindowAccountCreateController.AddError(AccountService.AccountError.LengthShortage);
                            } else if (fail == AccountService.AccountError.LengthOver) {
                                popupWindowAccountCreateController.AddError(AccountService.AccountError.LengthOver);
                            } else {
                                popupWindowAccountCreateController.AddError(AccountService.AccountError.Error);
                            }
                        });
                    }
                } else {
                    // 発生したエラーのみ表示
                    popupWindowAccountCreateController.AddError(errorCode);
                }
            }));

            // Cancel removes the popup's back-key action and restores ApplyNext, so tapping the
            // title opens the popup again.
            popupWindowView.AddAction(new PopupWindowAction (PopupWindowActionType.Cancel, (controller, contentChild) => {
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
                phase = TitlePhase.ApplyNext;
                controller.Dismiss();
            }));

            popupWindowView.Show(true);

            // The back key does the same as Cancel: it dismisses the popup and restores ApplyNext.
            SetBackKeyForPopUp(popupWindowView);
        }

        private void SetBackKeyForPopUp(PopupWindowView popupWindowView){
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => {
                phase = TitlePhase.ApplyNext;
                popupWindowView.Dismiss();
            });
        }

        /// <summary>
        /// The elapsed time is measured with realtimeSinceStartup only for the log. All back-key
        /// actions are cleared first. On failure the configuration button is enabled again and the
        /// phase returns to ApplyNext, so the player can tap to retry.
        /// </summary>
        private void Login ()
        {
            float timer = Time.realtimeSinceStartup;
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.ClearBackKeyActions();

            accountSerivce.Login (
                () => {
                    Debug.Log("login: " + (Time.realtimeSinceStartup-timer));
                    OnLoginAfter();
                },
                () => {
                    SetInteractTitleSubButton (true);
                    this.phase = TitlePhase.ApplyNext;
                }
            );
        }

        /// <summary>
        /// Setting FadeOut here matters for the configuration-overlay path, where the phase may
        /// still be ApplyNext.
        /// </summary>
        private void OnLoginAfter() {
            phase = TitlePhase.FadeOut;

            SceneSelririxMonoBehaviour<ApplicationConfigManager>.Instance.ApplyFrameRate();

            DatabaseDownload ();
        }

        /// <summary>
        /// Stops the button tweens and plays the tap sound. BGM keeps playing only when the target
        /// is ResourceDownload. Then it fades out and loads the scene through StartFadeOut.
        /// </summary>
        private void GoTo(SceneNames sceneName) {

            StopProgressAnimation();

            // ゲームスタートへはBGMを停止しない
            if( sceneName !=  SceneNames.ResourceDownload){
                AudioManager.Stop ();
            }

            AudioManager.PlayForSE (SEKey.TitleStartTap);

            // フェードアウト演出後に遷移
            StartCoroutine(StartFadeOut(sceneName));
        }

        /// <summary>
        /// The chain runs in this order: ProcessDownload, then nextStep, then the banner downloads,
        /// then onSuccess and the resource version check. The version check either names a scene
        /// directly or reports whether a download plan exists. With a plan it goes to
        /// ResourceDownload; without one it goes to the date check. A database failure shows an
        /// alert and then reloads the Title scene.
        /// </summary>
        private void DatabaseDownload ()
        {
            Action onSuccess = () =>
                SceneSelririxMonoBehaviour<ResourceDownloadManager>.Instance.ResourceVersionCheck(nextSceneName => {
                    GoTo(nextSceneName);
                }, foundPlan => {
                    if (foundPlan) {
                        GoTo(SceneNames.ResourceDownload);
                    } else {
                        CheckDateTransaction ();
                    }
                }
                                                        );

            Action nextStep = () => {

                // Kpi UserId初期化
                KPIManager.Instance.SetUserId(UserDataManager.Instance.CurrentUser.id);

                // バナーのリソースマスタを取得
                var banners = bannerDownloadService.SelectDataAll ();

                // 不要なリソースを削除
                bannerDownloadService.PurgeBannerResources (banners);

                // backgroundで実行
                // 新規のリソースをダウンロード
                var newResources = banners.FilterNot(banner => bannerDownloadService.HasResource(banner.id, banner.GetCategory(), banner.hash));
                // onSuccess is handed to the download coroutine, so the version check runs only
                // after the banner downloads complete.
                this.StartCoroutine(bannerDownloadService.DownloadResources(newResources, null, null, onSuccess, true));
            };

            // DBをダウンロードする
            databaseDownloadService.ProcessDownload (this, nextStep, () => ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow("エラー", "予期せぬエラーが発生しました", () =>
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Title)
                                                                             ));
        }

        /// <summary>
        /// An unplayed date result sends the player to DateTalk; otherwise the quest transaction
        /// check runs.
        /// </summary>
        private void CheckDateTransaction ()
        {
            dateTransactionService.CheckUnplayedResult (
                e => GoTo (SceneNames.DateTalk),
                () => CheckQuestTransaction ()
            );
        }

        /// <summary>
        /// With no uncommitted transaction, the flow goes to GameStart. With one and an unfinished
        /// tutorial, it goes straight to the battle. With one and a finished tutorial, a purchase
        /// restore runs first.
        /// </summary>
        private void CheckQuestTransaction ()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator ();

            questTransactionService.CheckUncommitTransaction (transaction => {
                // チュートリアルクリア済みのみ購入履歴を調査する(チュートリアル後のクエスト進捗を未クリアに戻して、チュートリアルボスから)
                if (ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.IsFinishTutorial()) {
                    Action failedAction = () => {
                        // 現在クエスト未クリアの場合に復元確認
                        ConfirmQuestResume (transaction);
                        Debug.Log ("CheckQuestTransaction without Tutorial");
                    };
                    Action errorAction = () => {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", "復元処理に失敗しました。", () => {
                            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Reload();
                        });
                    };
                    // failedAction is passed for both the first and second callbacks, so either
                    // outcome leads to the resume prompt. Only the error callback shows the
                    // failure dialog and reloads the scene.
                    ApplicationSelririxMonoBehaviour<PaymentManager>.Instance.Restore(failedAction, failedAction, errorAction);
                }
                else {
                    // チュートリアル未クリアの場合はストーリーへ
                    GoToQuest(transaction);
                    Debug.Log ("CheckQuestTransaction with Tutorial");
                }
            }, () => GoTo (SceneNames.GameStart));
        }

        /// <summary>
        /// Stores the transaction in memory storage under the QuestTransaction key, then loads the
        /// Battle scene with progress.
        /// </summary>
        private void GoToQuest (QuestTransaction questTransaction)
        {
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<QuestTransaction> (MemoryStorageManager.StorageKey.QuestTransaction, questTransaction);
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.LoadWithProgress (SceneNames.Battle);
        }

        /// <summary>
        /// Yes resumes the stored quest. No abandons the transaction and, once that completes, goes
        /// to GameStart.
        /// </summary>
        private void ConfirmQuestResume (QuestTransaction questTransaction)
        {
            PopupWindowView popupWindowView = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow ();
            popupWindowView.Initialize ("確認", "進行途中のクエストが存在します。\n復元しますか？", PopupWindowStyle.Normal);
            popupWindowView.AddAction (new PopupWindowAction (PopupWindowActionType.Yes, (controller, contentChild) => {
                popupWindowView.Dismiss ();
                GoToQuest (questTransaction);
            }));

            popupWindowView.AddAction (new PopupWindowAction (PopupWindowActionType.No, (controller, contentChild) => {
                popupWindowView.Dismiss ();
                questTransactionService.Abandon (questTransaction, () => GoTo (SceneNames.GameStart));
            }));

            popupWindowView.Show (true);
        }

        /// <summary>
        /// From here a tap on the title is accepted.
        /// </summary>
        private void BeginningAnimationEnded ()
        {
            phase = TitlePhase.ApplyNext;

            // プレイヤーのタップに合わせて何かが動いているような演出
            StartProgressAnimation ();
        }

        private void StartProgressAnimation ()
        {
            // TapIconをアクティブにする
            startButtonObject.SetActive (true);

            // 設定ボタンをアクティブにする
            configurationButtonObject.SetActive (true);

            pushButtonTweenPlayers.ForEach (p => p.Play ("SpeedNormal"));
        }

        private void StopProgressAnimation ()
        {
            pushButtonTweenPlayers.ForEach (p => p.StopCurrent ());
        }

        /// <summary>
        /// StopProgressAnimation runs before the fast clip so the normal-speed tweens don't keep
        /// running alongside it.
        /// </summary>
        private IEnumerator StartFadeOut (SceneNames nextSceneName)
        {
            StopProgressAnimation ();

            pushButtonTweenPlayers.ForEach (p => p.Play ("SpeedFast"));

            bool fadeOutEnded = false;

            // シーンロード、フェードアウト演出
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.LoadAsync (nextSceneName, progress => fadeOutEnded);
            yield return new WaitForSeconds (flashSecond);

            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut (1f, Color.black, () => {
                fadeOutEnded = true;
            });
        }

        /// <summary>
        /// The member order matters: BeginAnimation is first, so it is the default value the phase
        /// field starts with.
        /// </summary>
        enum TitlePhase
        {
            BeginAnimation,  // 開始演出中
            ApplyNext, // 次へ進む指示を操作するフェーズ
            FadeOut  // フェードアウト演出
        }

        #endregion
    }
}
