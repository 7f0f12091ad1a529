/*
 * Shows the user's present box and their received-present history in one overlay window. Start
 * builds the DAOs and the receive service, then Initialize selects the box view and LoadPresents
 * rebuilds the present cells from the local present table. Both receive buttons go through
 * Receive. Receive blocks the back key and hands the service callbacks that show result popups,
 * then play first-get monster effects one at a time, and finally reload the list. The history
 * button fetches history from the server and builds its cells over several frames with a
 * coroutine. isHistoryDisplay and the Android back-key stack together track which of the two views
 * is showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.Common.MonsterGet;
using Object = UnityEngine.Object;

namespace Selririx.Moefan.Controllers.PresentBox
{
    public class PresentBoxController : OverlayWindowContentController
    {
        /// <summary>
        /// Scene references set in the Inspector. presentContent and historyContent are the two
        /// lists that scrollRect.content is switched between.
        /// </summary>
        public ScrollRect scrollRect;
        public GameObject presentContent;
        public GameObject presentCellPrefab;
        public GameObject historyContent;
        public GameObject historyCellPrefab;
        public Button allReceiveButton;
        public Button historyButton;
        public Text labelText;
        public Text nonPresentText;
        public Sprite historyButtonImage;
        public Sprite presentBoxButtonImage;
        public Text description;
        public GameObject boxWindowsGameObject;
        public GameObject monsterGetDirectorPrefab;

        /// <summary>
        /// Header and footer texts that PresentBoxToHistory and HistoryToPresentBox swap in when
        /// the view changes.
        /// </summary>
        readonly string LabelPresentBox = "受け取りBOX";
        readonly string LabelHistory = "受け取り履歴";
        readonly string LimitPresentBox = "受け取りBOXに一度に表示される件数は100件までです";
        readonly string LimitReceive = "受け取り履歴に一度に表示される件数は100件までです";

        /// <summary>
        /// Snapshot from the last LoadPresents, including expired entries. AllReceive filters this
        /// list, so it is only current after a reload.
        /// </summary>
        private List<UserPresent> userPresents;
        private UserPresentDao userPresentDao;
        private MonsterParameterDao monsterParameterDao;
        private PresentReceiveService presentReceiveService;
        private RectTransform contentRectTransform;
        private RectTransform historyContentRectTransform;
        /// <summary>
        /// Becomes true only after every history cell is built, and false again when the box view
        /// returns.
        /// </summary>
        private bool isHistoryDisplay;

        /// <summary>
        /// The service is built before Initialize and LoadPresents run, because LoadPresents reads
        /// userPresentDao. The pushed back-key action makes Android back close the window, and
        /// OnCloseButton pops it.
        /// </summary>
        private void Start()
        {
            userPresentDao = new UserPresentDao();
            monsterParameterDao = new MonsterParameterDao(new ConfigurationDao());
            presentReceiveService = new PresentReceiveService(
                userPresentDao,
                new UserMonsterDao(),
                new AlbumMonsterDao(),
                new UserFoodDao(),
                new CurrencyItemService(
                    new OwnedCurrencyItemDao(),
                    new SellCurrencyItemIdDao()
                ),
                new MissionReadService(
                    new UserMissionConfigService(new UserMissionConfigDao()),
                    new MissionService(new MissionSetLoopDao())
                )
            );

            Initialize();
            LoadPresents();

            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() =>
            {
                Close();
            });
        }

        /// <summary>
        /// Asks the global menu to refresh missions, closes the window, then removes the back-key
        /// action that Start pushed.
        /// </summary>
        public void OnCloseButton()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.AnsyncUpdateMission();
            Close();
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
        }

        /// <summary>
        /// Caches both content RectTransforms before HistoryToPresentBox uses one of them as the
        /// scroll content, so the window always opens on the box view.
        /// </summary>
        private void Initialize()
        {
            contentRectTransform = presentContent.GetComponent<RectTransform>();
            historyContentRectTransform = historyContent.GetComponent<RectTransform>();
            isHistoryDisplay = false;
            HistoryToPresentBox();
        }

        public void AllReceive()
        {
            // Only presents that have not expired are sent, matching the cells LoadPresents shows.
            List<long> ids = userPresents.Filter(v => !IsExpiry(v.expiryTime)).Map(v => StructUtil.Wrap(v.id));
            // When every present has expired, the id list is empty and the service is never
            // called.
            if (ids.IsEmpty()) return;
            Receive(ids, true);
        }

        /// <summary>
        /// Blocks the back key for the whole request. Every path ends in a popup followed by renew,
        /// or in finish, and both of those unblock it again. useSuccessPopup is true for
        /// receive-all and false for a single cell.
        /// </summary>
        private void Receive(List<long> ids, bool useSuccessPopup)
        {
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();

            Action renew = () =>
            {
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
                LoadPresents();
            };

            Action<UserPresentReceiveResult> success = (userPresentReceiveResult) =>
            {
                // Only monsters flagged as first-time gets that are not in the skill-heart
                // categories get the acquisition effect.
                var firstGetUserMonsters = userPresentReceiveResult.receivedUserMonsters.Filter(l => l.isFirst && !l.monster.monster.IsCategorySkillHeartOrAllSkillHeart());
                if (useSuccessPopup)
                {
                    // Counts results by status. For example, five results with three Receive and
                    // two Skip give a popup saying three were received, plus a red line saying two
                    // could not be taken because holdings are full.
                    var statuses = userPresentReceiveResult.results.Map(result => result.GetStatus());
                    var receiveCount = statuses.Filter(status => status == UserPresentReceiveResult.Result.Status.Receive).Count;
                    var skipCount = statuses.Filter(status => status == UserPresentReceiveResult.Result.Status.Skip).Count;
                    string message1 = "{0}件のプレゼントを受け取りました".Formats(receiveCount);
                    string message2 = string.Empty;
                    if (skipCount > 0) {
                        message2 = "<color=red>所持数がいっぱいなので{0}件のプレゼントを受け取れませんでした</color>".Formats(skipCount);
                    }
                    // ポップアップの表示
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("結果", "{0}\n\n{1}".Formats(message1, message2), () =>
                        {
                            // The first-get effects start only after the result popup is
                            // dismissed, and renew runs after the last effect.
                            CheckFirstGetMonster(firstGetUserMonsters, renew);
                        });


                }
                else
                {
                    // A single-cell receive shows no summary popup and goes straight to the
                    // effects and the reload.
                    CheckFirstGetMonster(firstGetUserMonsters, renew);
                }
            };

            // Reports that holdings are full, then unblocks the back key and reloads the list
            // through renew.
            Action failure = () =>
            {
                // ポップアップの表示
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("結果", "所持個数がいっぱいなので受け取れませんでした", renew);
            };

            // Unblocks the back key. When isPresentNotFound is true, the box was showing a stale
            // present, so an alert leads back to the Title scene and false is returned. Otherwise
            // the window closes and true is returned. The boolean is handed back to the service.
            Func<bool, bool> finish = (isPresentNotFound) =>
            {
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
                if (isPresentNotFound)
                {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow("エラー", "受け取り期限切れのプレゼントが表示されていました。\nデータ更新を行うため、受け取りを中止しタイトルに戻ります。", () =>
                        {
                            // タイトルに遷移
                            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                        });

                    return false;
                }
                else
                {
                    // ボックスを閉じる
                    Close();
                    return true;
                }
            };

            // The service decides which of the four callbacks run, and in what order.
            presentReceiveService.Receive(ids, success, failure, finish);
        }

        /// <summary>
        /// Old cells are destroyed before the rebuild, so no present appears twice.
        /// </summary>
        private void LoadPresents()
        {
            foreach (Transform child in presentContent.transform)
            {
                Object.Destroy(child.gameObject);
            }

            userPresents = userPresentDao.SelectAll();
            // The global badge count and the button and empty-text states use the full count,
            // expired entries included. Only the cell loop below skips expired entries.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetPresentCount(userPresents.Count);

            // プレゼントボックスがからの場合は、全て受け取るボタンを非活性にして
            // 「プレゼントはありません」というメッセージを表示させる
            allReceiveButton.interactable = userPresents.Count > 0;
            nonPresentText.enabled = userPresents.Count < 1;

            foreach (var userPresent in userPresents)
            {
                if (IsExpiry(userPresent.expiryTime)) continue;

                GameObject cell = Instantiate(presentCellPrefab);
                var controller = cell.GetComponent<PresentBoxCellController>();
                controller.SetIcon(userPresent.GetItemKind(), userPresent.itemId);
                controller.SetName(userPresent.name);
                controller.SetCount(userPresent.itemCount);
                controller.SetDescription(userPresent.description);
                controller.SetExpiry(userPresent.expiryTime);

                // The closure captures this single id, so each cell's button receives only its own
                // present.
                long presentId = userPresent.id;
                controller.SetOnReceiveClick(() =>
                    {
                        var ids = new List<long>();
                        ids.Add(presentId);
                        Receive(ids, false);
                    }
                );

                presentContent.AppendChild(cell);
            }
        }

        /// <summary>
        /// A null expiry means the present has no deadline and never expires. Otherwise the parsed
        /// time is compared with local now, and a difference of zero or less counts as expired. For
        /// example, a deadline one second ago gives -1000 ms, so the result is true.
        /// </summary>
        private bool IsExpiry(String expiry)
        {
            if (expiry == null) return false;


            var expiryDate = DateTime.Parse(expiry);
            double dateDiff = (expiryDate - DateTime.Now).TotalMilliseconds;
            if (dateDiff > 0)
                return false;
            return true;
        }

        /// <summary>
        /// Acts as a toggle. From history it returns to the box and pops the back-key action pushed
        /// when history opened. From the box it shows the load indicator and requests the history
        /// from the server.
        /// </summary>
        public void OnHistoryButton()
        {
            if (isHistoryDisplay)
            {
                HistoryToPresentBox();
                isHistoryDisplay = false;
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
            }
            else
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();

                var request = new UserPresentReceivedHistoryApiRequest();
                request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<UserPresentReceivedHistory>>(
                    res =>
                    {
                        // Only after the coroutine has built every cell are the flag set, the
                        // back-key action pushed and the indicator hidden.
                        var histories = res.GetApiResponse().Data.entry;
                        PresentBoxToHistory(histories, () =>
                            {
                                isHistoryDisplay = true;
                                // Back goes from history to the box; the toggle button removes
                                // this action when it is used instead.
                                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() =>
                                    {
                                        HistoryToPresentBox();
                                        isHistoryDisplay = false;
                                    }
                                );

                                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
                            }
                        );
                    },
                    r =>
                    {
                        // On an error the indicator is hidden and the view stays on the box,
                        // because isHistoryDisplay was never set.
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
                        return true;
                    });

                request.Send();
            }
        }

        /// <summary>
        /// Headers, buttons and the scroll target switch at once. The two content objects swap
        /// visibility only after LoadHistories finishes, and then onFinish runs.
        /// </summary>
        private void PresentBoxToHistory(List<UserPresentReceivedHistory> histories, Action onFinish)
        {
            // 全て受け取るボタンを非表示にする
            // 「プレゼントはありません」メッセージを非表示にする
            // ボタン画像を切り替える
            // 表示項目、スクロール位置を変更する
            description.text = LimitReceive;
            allReceiveButton.gameObject.SetActive(false);
            nonPresentText.gameObject.SetActive(false);
            historyButton.image.overrideSprite = presentBoxButtonImage;
            labelText.text = LabelHistory;
            scrollRect.content = historyContentRectTransform;
            // A normalized position of 1 puts the scroll view at its top.
            scrollRect.verticalNormalizedPosition = 1;
            LoadHistories(histories, () =>
                {
                    presentContent.SetActive(false);
                    historyContent.SetActive(true);
                    onFinish();
                }
            );
        }

        /// <summary>
        /// Reactivates nonPresentText's object. Whether the empty message actually shows still
        /// depends on the enabled flag that LoadPresents set.
        /// </summary>
        private void HistoryToPresentBox()
        {
            // 全て受け取るボタンを表示する
            // ボタン画像を切り替える
            // 表示項目、スクロール位置を変更する
            description.text = LimitPresentBox;
            allReceiveButton.gameObject.SetActive(true);
            nonPresentText.gameObject.SetActive(true);
            historyButton.image.overrideSprite = historyButtonImage;
            labelText.text = LabelPresentBox;
            scrollRect.content = contentRectTransform;
            scrollRect.verticalNormalizedPosition = 1;
            presentContent.SetActive(true);
            historyContent.SetActive(false);
        }

        private void LoadHistories(List<UserPresentReceivedHistory> histories, Action onFinish)
        {
            StartCoroutine(LoadHistoriesCoroutine(histories, onFinish));
        }

        /// <summary>
        /// Clears the old history cells, then adds one cell per frame through yield return null,
        /// which keeps a long history from stalling a single frame. Entries of kind STAMP are
        /// skipped. onFinish runs once the whole list is done.
        /// </summary>
        private IEnumerator LoadHistoriesCoroutine(List<UserPresentReceivedHistory> histories, Action onFinish)
        {
            foreach (Transform t in historyContent.transform)
            {
                Object.Destroy(t.gameObject);
            }

            foreach (var history in histories)
            {
                if (history.itemKind == "STAMP")
                    continue;

                var cellObject = Instantiate(historyCellPrefab);
                var cellController = cellObject.GetComponent<PresentHistoryCellController>();
                cellController.SetIcon(Item.GetKind(history.itemKind), history.itemId);
                cellController.SetName(history.name);

                // 名前とアイテムにギャップが出ないように成型する
                String labelName = history.name ?? "";
                cellController.SetName(labelName);


                // 名前とアイテムにギャップが出ないように成型する
                String labelText = history.itemKind ?? "";

                cellController.SetCount(history.itemCount);
                String labelDescription1 = history.description ?? "";
                // Builds a three-line text: the name, then the kind joined directly to the count,
                // then the message. Null name, kind or message become empty strings.
                String labelDescription = "名前：" + labelName + "\n" + "アイテム：" + labelText + "個数" + history.itemCount + "\n" + "メッセージ：" + labelDescription1 + "\n";
                cellController.SetDescription(labelDescription);
                cellController.SetReceived(history.receivedTime);
                historyContent.AppendChild(cellObject);
                yield return null;
            }

            onFinish();
        }

        /// <summary>
        /// Plays one effect at a time and recurses from that effect's callback. The next call drops
        /// every entry with the same monster id, so each species plays once. For example, [A id 10,
        /// B id 10, C id 20] plays A, filters out B, plays C, then calls callback.
        /// </summary>
        private void CheckFirstGetMonster(List<GotUserMonster> firstGetUserMonsters, Action callback)
        {
            var option = firstGetUserMonsters.FirstOption();
            if (option.IsDefined())
            {
                // 初回入手したモンスターが存在している場合、ボックスを閉じて
                // モンスター獲得演出(モンスター演出専用)を再生
                var userMonster = option.Get();
                ShowFirstGetEffect(userMonster.monster, () =>
                {
                    firstGetUserMonsters.Remove(userMonster);

                    // 再帰的に呼び出し
                    var newFirstGetUserMonsters = firstGetUserMonsters.Filter(l => (l.monster.monster.id!=userMonster.monster.monster.id));
                    CheckFirstGetMonster(newFirstGetUserMonsters, callback);
                });
            }
            else
            {
                // 無ければコールバック
                callback();
            }
        }

        /// <summary>
        /// 初入手したモンスター獲得演出(モンスター演出専用)を表示する
        /// </summary>
        /// <param name="userMonster">表示するモンスター</param>
        /// <param name="callback">演出再生がおわった後のコールバック</param>
        private void ShowFirstGetEffect(UserMonster userMonster, Action callback)
        {
            // ボックスを消す
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.3f,
                () =>
                {
                    // Hidden only after the 0.3 second fade, so the box disappears behind the
                    // fade.
                    Hide();

                    // 演出用オブジェクト生成
                    var getDirectorObject = Instantiate(monsterGetDirectorPrefab);
                    var getDirectorController = getDirectorObject.GetComponent<MonsterGetDirectionController>();
                    // Looks up the parameters for this monster and wraps them together with it for
                    // the director.
                    var monsterParameter = monsterParameterDao.FindBy(userMonster).GetOrException(null);
                    var wrappedUserMonster = new WrappedUserMonster(userMonster, monsterParameter);
                    getDirectorController.Initialize(wrappedUserMonster, true, false);

                    // 演出再生
                    getDirectorController.Render(() =>
                    {
                        // 演出用オブジェクト削除
                        Object.Destroy(getDirectorObject);

                        // ボックス表示
                        Show();
                        // Show runs before callback, so the next effect, or the reload in renew,
                        // starts with the box visible again.
                        callback();
                    });
                }
                );
        }

        /// <summary>
        /// Restores the Home menu layout, the background and the box window that Hide cleared for
        /// the effect.
        /// </summary>
        private void Show()
        {
            ApplicationSelririxMonoBehaviour<Managers.GlobalMenuManager>.Instance.SetLayout(Managers.GlobalMenuManager.Layout.Home);
            BackgroundOn();
            boxWindowsGameObject.SetActive(true);
        }

        private void Hide()
        {
            ApplicationSelririxMonoBehaviour<Managers.GlobalMenuManager>.Instance.SetLayout(Managers.GlobalMenuManager.Layout.None);
            BackgroundOff();
            boxWindowsGameObject.SetActive(false);
        }
    }
}
