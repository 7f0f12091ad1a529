/*
 * Shows the outcome of a gacha draw and, for the tutorial gacha, lets the player keep that outcome
 * or draw again. Start reads the drawn gacha and its result from MemoryStorageManager, trying the
 * normal result key first and then the tutorial key, and sends the player back to the gacha scene
 * if either is missing. Initialize stores the services and result and sets up the monsters
 * controller and buttons. A chain of callbacks then runs the screen fade, the monster fade-in and
 * the opening animation, and only at the end does step become Finish and the buttons become
 * clickable. The click handlers act only while step is Finish.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Tutorial.Gacha1Result;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.GachaResult
{
    using Gacha = Selririx.Moefan.Models.Entities.Gacha;
    /// <summary>
    /// ガチャ結果絵画コントローラー
    /// </summary>
    public class GachaResultStageController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Set up in Initialize; its FadeIn and Open callbacks drive the intro chain that ends in
        /// OnOpenFinish.
        /// </summary>
        [SerializeField]
        public GachaResultMonstersController monstersController; // モンスターコントローラー

        /// <summary>
        /// Shown and wired only for normal results; hidden for tutorial results.
        /// </summary>
        [SerializeField]
        public Button nextButton; // 次へボタン

        /// <summary>
        /// Shown and wired only for tutorial results, next to retryButton.
        /// </summary>
        [SerializeField]
        public Button commitButton; // 決定ボタン

        [SerializeField]
        public Button retryButton; // リトライボタン

        /// <summary>
        /// ProcessFinish asks this controller whether the tutorial is running, to choose between
        /// its explanation and leaving the scene.
        /// </summary>
        [SerializeField]
        public TutorialGachaResultController tutorialGachaResultController; // チュートリアルガチャ結果コントローラー

        /// <summary>
        /// 現在の処理ステップ
        /// </summary>
        private Step step;

        /// <summary>
        /// アプリケーション設定
        /// </summary>
        private Configuration configuration;

        /// <summary>
        /// 抽選サービス
        /// </summary>
        private LotteryService lotteryService;

        /// <summary>
        /// チュートリアルガチャの結果であるかどうか
        /// </summary>
        private bool isTutorialResult;

        /// <summary>
        /// ガチャ結果
        /// </summary>
        private GachaDrawResult result;

        /// <summary>
        /// ガチャ設定
        /// </summary>
        private Gacha gacha;

        /// <summary>
        /// プレゼント受取サービス
        /// </summary>
        private PresentReceiveService presentReceiveService;

        /// <summary>
        /// アルバムモンスターダオ
        /// </summary>
        private AlbumMonsterDao albumMonsterDao;

        /// <summary>
        /// 初期化
        /// </summary>
        private void Awake()
        {
            // Stays Awake until Initialize runs, and reaches Finish only after the intro; Next,
            // Commit and Retry ignore clicks before Finish.
            step = Step.Awake;
        }
        /// <summary>
        /// Reads the stored draw data, builds the services, then starts the intro chain; returning
        /// early skips Initialize, so the buttons get no listeners.
        /// </summary>
        private void Start()
        {
            // ガチャデータ取得
            Option<Gacha> gachaOption = MemoryStorageManager.Instance.PopLoad<Gacha>(MemoryStorageManager.StorageKey.DrawingGacha);
            // 抽選結果が展開されていない場合はガチャページへ戻る（連戦防止）
            if (!gachaOption.IsDefined())
            {
                // Without gacha data there is nothing to show, so the player goes back to the
                // gacha scene before any service is built.
                SceneManager.Instance.Load(SceneNames.Gacha);
                return;
            }

            // ガチャ結果取得
            Option<GachaDrawResult> resultOption = MemoryStorageManager.Instance.PopLoad<GachaDrawResult>(MemoryStorageManager.StorageKey.GachaDrawResult);
            // The tutorial key is read only when the normal key holds nothing, so isTutorialResult
            // is true exactly when the tutorial key supplied the result.
            isTutorialResult = false;
            if (!resultOption.IsDefined())
            {
                // ガチャ結果が展開されていない場合
                // チュートリアルガチャ結果取得
                resultOption = MemoryStorageManager.Instance.PopLoad<GachaDrawResult>(MemoryStorageManager.StorageKey.TutorialGachaDrawResult);
                // チュートリアルガチャ結果
                isTutorialResult = true;
                // チュートリアルガチャ結果が展開されていない場合はガチャページへ戻る（連戦防止）
                if (!resultOption.IsDefined())
                {
                    SceneManager.Instance.Load(SceneNames.Gacha);
                    return;
                }
            }

            // Kept in a field because SaveTutorialGachaDrawResult later reads and saves the album
            // through it.
            albumMonsterDao = new AlbumMonsterDao();
            ConfigurationDao configurationDao = new ConfigurationDao();
            LotteryService lotteryService = new LotteryService();
            // Only ReserveUpdate is called on this service here, after a tutorial commit succeeds.
            PresentReceiveService presentReceiveService = new PresentReceiveService(
                new UserPresentDao(),
                new UserMonsterDao(),
                new AlbumMonsterDao(),
                new UserFoodDao(),
                new CurrencyItemService(
                    new OwnedCurrencyItemDao(),
                    new SellCurrencyItemIdDao()
                ),
                new MissionReadService(
                    new UserMissionConfigService(
                        new UserMissionConfigDao()
                    ),
                    new MissionService(new MissionSetLoopDao())
                )
            );
            // The same configuration object goes both to the field and to the monsters controller.
            Configuration configuration = configurationDao.LoadOrException();

            // 初期化
            Initialize(
                presentReceiveService,
                lotteryService,
                configurationDao,
                configuration,
                resultOption.GetOrException(),  // ガチャ結果
                gachaOption.GetOrException()    // ガチャ設定
            );

            // フェードイン
            GlobalMenuManager.Instance.FadeIn(1.0f, () =>
            {
                // カード表示
                MonstersFadeIn(() =>
                {
                    // 背景演出
                    monstersController.Open(() =>
                    {
                        // Reached only after the 1.0 second screen fade, the monster fade-in plus
                        // its 0.8 second pause, and the opening animation have each called back.
                        OnOpenFinish();
                    });
                });
            });
        }
        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize(
            PresentReceiveService presentReceiveService,
            LotteryService lotteryService,
            ConfigurationDao configurationDao,
            Configuration configuration,
            GachaDrawResult result,
            Gacha gacha
        )
        {
            // Start declares locals with these names, so these assignments are what make the
            // services visible to the later click and response handlers.
            this.presentReceiveService = presentReceiveService;
            this.lotteryService = lotteryService;
            this.configuration = configuration;

            this.result = result;
            this.gacha = gacha;

            // モンスターコントローラー初期化
            monstersController.Initialize(lotteryService, configurationDao, configuration, result);

            // ステップ更新
            step = Step.Initialized;

            // ボタン初期化
            InitializeButtons();
        }

        /// <summary>
        /// ボタン初期化
        /// </summary>
        private void InitializeButtons()
        {
            // All three start disabled so nothing can be clicked during the intro; OnOpenFinish
            // enables only the ones shown below.
            nextButton.interactable = false;
            commitButton.interactable = false;
            retryButton.interactable = false;

            // Tutorial results get Commit and Retry and hide Next; normal results get Next and
            // hide the other two.
            if (isTutorialResult)
            {
                nextButton.gameObject.SetActive(false);
                commitButton.onClick.AddListener(() => Commit());
                retryButton.onClick.AddListener(() => Retry());
            }
            else
            {
                // ステージ要素を非表示に（ボタンとキャラのマーカーがかぶるので決定と再挑戦ボタンを非表示にする）
                commitButton.gameObject.SetActive(false);
                retryButton.gameObject.SetActive(false);

                nextButton.onClick.AddListener(() => Next());
            }
        }

        /// <summary>
        /// 開始の演出終了
        /// </summary>
        private void OnOpenFinish()
        {
            // ステップ更新
            step = Step.Finish;

            // Enables the same buttons InitializeButtons left visible for this kind of result.
            if (isTutorialResult)
            {
                commitButton.interactable = true;
                retryButton.interactable = true;

            } else
            {
                nextButton.interactable = true;
            }
        }

        /// <summary>
        /// モンスターのフェードイン（コルーチン）
        /// </summary>
        private void MonstersFadeIn(Action callback)
        {
            // Runs the wait as a coroutine so the callback fires after the fade and pause without
            // blocking the frame.
            StartCoroutine(MonstersFadeInCoroutine(callback));
        }
        /// <summary>
        /// モンスターのフェードイン（メインルーチン）
        /// </summary>
        private IEnumerator MonstersFadeInCoroutine(Action callback)
        {
            // The flag is cleared by the fade callback; if that callback runs at once, the loop is
            // skipped and only the 0.8 second pause remains.
            bool wait = true;
            monstersController.FadeIn(() =>
            {
                // 終わったら待機終了
                wait = false;
            });
            while (wait)
            {
                yield return new WaitForEndOfFrame();
            }
            // A fixed pause between the end of the monster fade-in and the opening animation.
            yield return new WaitForSeconds(0.8f);
            callback();
        }

        /// <summary>
        /// 次へクリックイベント
        /// </summary>
        private void Next()
        {
            // Clicks in any other step fall through the switch and do nothing.
            switch (step)
            {
                case Step.Finish:
                    ProcessFinish();
                    break;
            }
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        private void ProcessFinish()
        {
            // Reached from Next and from a successful tutorial commit; during the tutorial it
            // hands off to the explanation, otherwise it fades to black for 0.5 seconds and loads
            // the gacha list.
            if(tutorialGachaResultController.IsTutorial())
            {
                tutorialGachaResultController.StartExplainTutorial();
            }
            else
            {
                // フェードアウト処理開始
                GlobalMenuManager.Instance.FadeOut(0.5f, Color.black, () =>
                {
                    // ガチャ一覧画面へ遷移
                    SceneManager.Instance.Load(SceneNames.Gacha);
                });
            }
        }

        /// <summary>
        /// チュートリアル決定クリックイベント
        /// </summary>
        private void Commit()
        {
            switch (step)
            {
                case Step.Finish:
                    // Confirming sends the commit with a new token; cancelling does nothing and
                    // leaves the buttons usable.
                    GlobalMenuManager.Instance.OpenConfirmPopupWindow("確認", "これで決定してよろしいですか？",
                        () =>
                        {
                            // A retryCount of 1 allows one retry: the first failure offers a retry
                            // with 0 left, and a second failure returns true without another
                            // offer.
                            RequestTutorialGachaCommit(gacha, result, GenerateRequestToken(), 1);
                        },
                        () =>
                        {
                        },
                        false
                    );
                    break;
            }
        }

        /// <summary>
        /// チュートリアルリトライクリックイベント
        /// </summary>
        private void Retry()
        {
            switch (step)
            {
                case Step.Finish:
                    RequestTutorialGachaDraw(gacha, GenerateRequestToken());
                    break;
            }
        }

        /// <summary>
        /// チュートリアルガチャコミット申請
        /// </summary>
        private void RequestTutorialGachaCommit(Gacha gacha, GachaDrawResult result, string token, int retryCount)
        {
            // Collects the species id of each obtained monster, in result order, for the commit
            // request.
            List<long> monsterIds = new List<long>();
            foreach (GotUserMonster gotUserMonster in result.gotUserMonsters)
            {
                monsterIds.Add(gotUserMonster.monster.monster.id);
            }

            TutorialGachaCommitApiRequest apiRequest = new TutorialGachaCommitApiRequest(gacha.id, monsterIds, token);

            // On success the result is saved locally first, then the draw is tracked and the
            // finish step runs.
            apiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<GachaDrawResult>>(r =>
            {
                // レスポンスボディ取得
                GachaDrawResult gachaDrawResult = r.GetApiResponse().Data.entry;

                // チュートリアルガチャ結果を保存
                SaveTutorialGachaDrawResult(gachaDrawResult);

                KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.GachaDrew, gacha.id);

                // 終了処理
                ProcessFinish();
            }, r =>
            {
                // レスポンスボディ取得
                String error = r.GetApiResponse().Error;

                // A not-found error sends the player to the title screen through a dialog instead
                // of taking part in the retry count.
                if (error.IsDefined() && error == GachaDrawApiRequest.ErrorCodeNotFound)
                {
                    String title = "確認";
                    String message = GachaDrawApiRequest.ErrorWordNotFound;
                    OpenDialogPopupWindowToGoToTitle(title, message);
                    return false;
                }
                else
                {
                    // リトライ回数が残っている場合はダイアログ表示
                    if (retryCount > 0)
                    {
                        String title = "確認";
                        String message = "通信エラーが発生しました。\nリトライします。";
                        GlobalMenuManager.Instance.OpenDialogPopupWindow(title, message, () =>
                        {
                            // The retry reuses the same token, so every attempt for one confirmed
                            // commit carries one token; only a new confirmation makes a new one.
                            RequestTutorialGachaCommit(gacha, result, token, retryCount - 1);
                        });
                        return false;
                    }
                    return true;
                }
            });
            // Set after the handler is assigned because the flag lives on the handler object.
            apiRequest.ApiRequestHandler.UseRetry = true;
            apiRequest.Send();
        }
        /// <summary>
        /// チュートリアルガチャ抽選申請
        /// </summary>
        private void RequestTutorialGachaDraw(Gacha gacha, string token)
        {
            // Fills ownedAmount from the wallet before building the request: Stone payment uses
            // the wallet total, PaidStoneOnce uses only the stone field, and other methods keep
            // the value already on the gacha.
            if (gacha.tradePatternType.GetMethod() == GachaTradePatternType.Method.Stone)
            {
                gacha.tradePatternType.ownedAmount = UserDataManager.Instance.CurrentUser.wallet.GetTotal();
            }
            else if (gacha.tradePatternType.GetMethod() == GachaTradePatternType.Method.PaidStoneOnce)
            {
                gacha.tradePatternType.ownedAmount = UserDataManager.Instance.CurrentUser.wallet.stone;
            }

            // Sends the gacha id, payment method, owned amount, real cost from the gacha and the
            // token.
            TutorialGachaDrawApiRequest apiRequest = new TutorialGachaDrawApiRequest(
                gacha.id,
                gacha.tradePatternType.GetMethod(),
                gacha.tradePatternType.ownedAmount,
                gacha.GetTradePatternTypeRealCost(),
                token
            );

            // On success the gacha and new result are stored under the same keys Start reads, then
            // the screen fades for 0.5 seconds and the draw animation scene loads.
            apiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<GachaDrawResult>>(r =>
            {
                // レスポンスボディ取得
                GachaDrawResult gachaDrawResult = r.GetApiResponse().Data.entry;

                // チュートリアルガチャ結果
                MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.DrawingGacha, gacha);

                // チュートリアルガチャ結果
                MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.TutorialGachaDrawResult, gachaDrawResult);

                // フェードアウト処理開始
                GlobalMenuManager.Instance.FadeOut(0.5f, Color.black, () =>
                {
                    // ガチャ演出画面へ遷移
                    SceneManager.Instance.Load(SceneNames.GachaDirector);
                });
            }, r =>
            {
                // レスポンスボディ取得
                String error = r.GetApiResponse().Error;

                // This request has no retry counter of its own; any error other than not-found
                // returns true.
                if (error.IsDefined() && error == GachaDrawApiRequest.ErrorCodeNotFound)
                {
                    String title = "確認";
                    String message = GachaDrawApiRequest.ErrorWordNotFound;
                    OpenDialogPopupWindowToGoToTitle(title, message);
                    return false;
                }
                return true;
            });
            apiRequest.ApiRequestHandler.UseRetry = true;
            apiRequest.Send();
        }
        /// <summary>
        /// チュートリアルガチャ結果保存
        /// </summary>
        private void SaveTutorialGachaDrawResult(GachaDrawResult gachaDrawResult)
        {
            // ユーザーデータリニューアル
            UserDataManager.Instance.Renew(gachaDrawResult.user);

            // With no obtained monsters, the monster and album updates are skipped, but the user
            // data renewal above and the present update below still run.
            if (gachaDrawResult.gotUserMonsters.Count > 0)
            {
                // ユーザーモンスター追加
                UserMonsterDao userMonsterDao = new UserMonsterDao();
                // Only monsters not routed to the present box are added to the local monster list.
                userMonsterDao.AppendUserMonster(gachaDrawResult.gotUserMonsters.Filter(l => !l.isInPresentBox).Map(l => l.monster));
                // 図鑑更新先取得
                List<AlbumMonster> albumMonsters = albumMonsterDao.SelectAll();
                // 図鑑モンスターリニューアル（所持状態）
                gachaDrawResult.gotUserMonsters.ForEach(l =>
                {
                    // Album entries are matched by monster id; obtained monsters with no album
                    // entry are skipped, and present-box monsters are marked owned too.
                    Option<AlbumMonster> albumMonsterOpt = albumMonsters.FindOption(a =>
                    {
                        return a.monster.id == l.monster.monster.id;
                    });
                    if (albumMonsterOpt.IsDefined())
                    {
                        albumMonsterOpt.Get().isOwned = true;
                    }
                });
                // 図鑑更新
                albumMonsterDao.Save(albumMonsters);
            }

            // プレゼント受取通信予約
            presentReceiveService.ReserveUpdate();
        }

        /// <summary>
        /// The dialog's single callback loads the title scene, so dismissing it always leaves this
        /// screen.
        /// </summary>
        private void OpenDialogPopupWindowToGoToTitle(string title, string message)
        {
            GlobalMenuManager.Instance.OpenDialogPopupWindow(title, message,
                () =>
                {
                    SceneManager.Instance.Load(SceneNames.Title);
                });
        }

        /// <summary>
        /// リクエストのトークンを生成する
        /// </summary>
        private string GenerateRequestToken()
        {
            // Formats a new GUID as 32 hex digits with no hyphens and hashes it with
            // ToMD5HexDigest, so each click of Commit or Retry gets its own token.
            return Guid.NewGuid().ToString("N").ToMD5HexDigest();
        }

        /// <summary>
        /// ステップ
        /// </summary>
        private enum Step
        {
            /// <summary>
            /// Initialized is set in Initialize, but none of the click handlers act on it; only
            /// Finish enables them.
            /// </summary>
            Awake,                              // 初期化前
            Initialized,                        // 初期化完了
            Finish                              // 吹き出し表示・次へボタン有効
        }
    }
}
