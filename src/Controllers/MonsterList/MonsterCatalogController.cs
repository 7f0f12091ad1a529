/*
 * Runs the monster catalog screen, which switches one embedded user-monster list between browsing,
 * a sell mode and a leader-selection mode. Start builds the list from a prefab and routes every
 * cell tap to OnCellTap, then settles in List mode. From then on catalogMode decides what a tap or
 * a return does. The sell and leader modes hand the shared list controller to a sub-controller,
 * whose finish callback resets the list; the reload-complete callback in Start then re-enters sell
 * mode or asks the active sub-controller to restore its view. listMode is kept separately and
 * picks the Normal or Stock filter and which of the three buttons are enabled.
 */
namespace Selririx.Moefan.Controllers.MonsterList
{
    using Selririx.Framework;
    using Selririx.Moefan.Controllers.Common;
    using Selririx.Moefan.Controllers.Common.MonsterCell;
    using Selririx.Moefan.Controllers.Common.Overlay;
    using Selririx.Moefan.Controllers.Tutorial.MonsterList1;
    using Selririx.Moefan.Data;
    using Selririx.Moefan.Data.Api;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Views.UI.PopupWindow;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// モンスター一覧画面制御
    /// </summary>
    public class MonsterCatalogController : SelririxMonoBehaviour
    {
        /// <summary>
        /// 一覧画面モード
        /// </summary>
        private enum CatalogMode
        {
            List, // 一覧
            Sell, // 売却モード
            SelectLeaderMonster, // 推しモンスター選択モード
        }

        /// <summary>
        /// 一覧モード
        /// </summary>
        private enum ListMode
        {
            Normal, // ノーマル
            Stock, // ストック
        }

        #region UIコントローラ
        /// <summary>ユーザーモンスター一覧のプレハブ</summary>
        public GameObject userMonsterListPrefab;

        /// <summary>一覧を表示するオブジェクト</summary>
        public GameObject monsterListObject;

        /// <summary>戻るボタン</summary>
        public Button returnButton;

        /// <summary>UI制御（一覧）</summary>
        public GameObject normalModeUI;

        /// <summary>売却UIコントローラ</summary>
        public MonsterCatalogSellController monsterCatalogSellController;

        /// <summary>推しモンスター選択UIコントローラ</summary>
        public MonsterCatalogSelectLeaderController monsterCatalogSelectLeaderController;

        /// <summary>タイトルテキスト</summary>
        public Text titleText;

        /// <summary>補足テキスト</summary>
        public Text descriptionText;

        /// <summary>チュートリアルコントローラ</summary>
        public TutorialMonsterListController tutorialMonsterListController;

        /// <summary>表示名テキスト</summary>
        public string monsterListTitle = "キャラ一覧";

        /// <summary>補足テキスト</summary>
        public string monsterListDescription = "選択すると所持しているモン娘の情報が見れます。";

        /// <summary>表示名テキスト</summary>
        public string monsterSellTitle = "売却";

        /// <summary>補足テキスト</summary>
        public string monsterSellDescription = "売却するモンスターを選択してください。";

        /// <summary>表示名テキスト</summary>
        public string monsterChangeLeaderTitle = "推し娘変更";

        /// <summary>補足テキスト</summary>
        public string monsterChangeLeaderDescription = "推し娘にするモンスターを選択してください。";

        /// <summary>Normalモードに変更</summary>
        public Button changeListModeToNormalButton;

        /// <summary>Stockモードに変更</summary>
        public Button changeListModeToStockButton;

        /// <summary>推し娘変更ボタン</summary>
        public Button oshimusuButton;
        #endregion


        /// <summary>カタログのモード</summary>
        private CatalogMode catalogMode = CatalogMode.List;

        /// <summary>一覧のモード</summary>
        private ListMode listMode = ListMode.Normal;

        /// <summary>ユーザーモンスター一覧コントローラ</summary>
        private UserMonsterListController userMonsterListController;

        #region 初期化,終了
        /// <summary>
        /// 開始処理
        /// </summary>
        private void Start()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.MonsterList);
            // Registers ExecReturn on the Android back key so that the key behaves like the return
            // button, whose result depends on catalogMode at the time it is pressed.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(ExecReturn);

            // ユーザーモンスター一覧生成して、monsterListObjectに追加
            var o = Instantiate(userMonsterListPrefab);
            // Passing false keeps the prefab's local layout under the container instead of
            // preserving its world position.
            o.transform.SetParent(monsterListObject.transform, false);
            // Every later method dereferences this field, so the prefab must carry a
            // UserMonsterListController, and nothing here works before Start has run.
            userMonsterListController = o.GetComponent<UserMonsterListController>();

            // 保護・お気に入り設定オン
            userMonsterListController.MarkableProtect = true;
            userMonsterListController.MarkableFavorite = true;

            // 詳細ボタン押下可能にする
            userMonsterListController.DetailOperableEnable = true;

            // リスト生成
            userMonsterListController.Initialize(
                UserMonsterListController.FilterMode.Normal,
                () =>
                {
                },
                // リロード完了した時に、売却モードにしていたら、売却画面表示
                () =>
                {
                    // Runs after every reload of the list. The sell flow's finish callback saves
                    // Sell under this key before resetting the list, so after a sale the reload
                    // lands back in sell mode. Trace: finish, then Save(Sell), then Reset, then
                    // reload, then this reads Sell, then OnChangeSellMode shows the sell UI again.
                    var initMode = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<OverMaxMonsterStockWindowController.InitMode>(MemoryStorageManager.StorageKey.MonsterListInitMode);

                    // InitModeがSellだった
                    if (initMode.IsDefined() && initMode.Get() == OverMaxMonsterStockWindowController.InitMode.Sell)
                    {
                        // 売却モードに移行
                        OnChangeSellMode();
                    }

                    // When the sorted flag is present and true, the list's cells have been
                    // rebuilt, so whichever sub-mode is active reapplies its per-cell state to the
                    // new cells.
                    var sorted = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<bool>(MemoryStorageManager.StorageKey.MonsterListSorted);

                    if (sorted.IsDefined() && sorted.Get())
                    {
                        //一覧の再構築終了
                        if (catalogMode == CatalogMode.Sell)
                        {
                            monsterCatalogSellController.RestoreView();
                        }
                        else if (catalogMode == CatalogMode.SelectLeaderMonster)
                        {
                            monsterCatalogSelectLeaderController.RestoreView();
                        }
                    }
                },
                // セルタップ時指定
                OnCellTap
            );
            // カタログを一覧モードにリセット
            ResetCatalogMode();

            // 初期リストモード指定
            ChangeListModeTo(ListMode.Normal);

            // チュートリアル中だったら
            if (tutorialMonsterListController.IsTutorial())
            {
                // The tutorial receives this controller so it can drive the screen; GetCells is
                // the member it can use to reach the cells.
                tutorialMonsterListController.StartTutorial(this);
            }
        }
        #endregion

        #region UI操作
        /// <summary>
        /// リストのモードを変更
        /// </summary>
        /// <param name="listMode">リストのモード</param>
        /// <param name="reRender">リストの再描画</param>
        private void ChangeListModeTo(ListMode listMode, bool reRender = false)
        {
            // The field is assigned before the checks, so ChangeListModeUIActive(true) can pass
            // the stored mode back in to restore the button states.
            this.listMode = listMode;
            // Normalモード
            if (this.listMode == ListMode.Normal)
            {
                // Normalボタンを非活性化
                changeListModeToNormalButton.interactable = false;
                changeListModeToStockButton.interactable = true;
                // The leader-change button is enabled only in Normal, so leader selection can
                // start only from the Normal list.
                oshimusuButton.interactable = true;

                // リストの再描画
                if (reRender)
                {
                    // Start calls this with reRender false because Initialize already built the
                    // list with the Normal filter; refiltering happens only on a button press.
                    userMonsterListController.ChangeFilterMode(UserMonsterListController.FilterMode.Normal);
                }
            }
            // ストックモード
            else if (this.listMode == ListMode.Stock)
            {
                // Stockボタンを非活性化
                changeListModeToStockButton.interactable = false;
                changeListModeToNormalButton.interactable = true;
                // In Stock mode the leader-change button is disabled, and both mode buttons swap
                // states so only the other mode can be chosen.
                oshimusuButton.interactable = false;

                // リストの再描画
                if (reRender)
                {
                    userMonsterListController.ChangeFilterMode(UserMonsterListController.FilterMode.Stock);
                }
            }
        }

        /// <summary>
        /// リストのUIをアクティブ
        /// </summary>
        /// <param name="active">アクティブ</param>
        private void ChangeListModeUIActive(bool active)
        {
            // アクティブ状態
            if (active)
            {
                // Reapplies the stored listMode without reRender, which re-enables the right
                // buttons without refiltering the list.
                ChangeListModeTo(listMode);
            }
            else
            {
                // Only the two filter buttons are disabled here; the leader-change button is left
                // in whatever state it had.
                changeListModeToNormalButton.interactable = false;
                changeListModeToStockButton.interactable = false;
            }
        }

        /// <summary>
        /// 押下処理：リストのモードをノーマルに変更
        /// </summary>
        public void OnChangeListModeToNormal()
        {
            // reRender is true, so the list is refiltered as well as the buttons being updated.
            ChangeListModeTo(ListMode.Normal, true);
        }

        /// <summary>
        /// 押下処理：リストのモードをストックに変更
        /// </summary>
        public void OnChangeListModeToStock()
        {
            ChangeListModeTo(ListMode.Stock, true);
        }

        /// <summary>
        /// 押下処理：売却モードへ変更
        /// </summary>
        public void OnChangeSellMode()
        {
            // ChangeUI sets catalogMode first, so cell taps are routed to the sell controller from
            // this point on.
            ChangeUI(CatalogMode.Sell);

            // 一覧のセルをタップ可能にしない
            if (userMonsterListController.AllCellsLoaded)
            {
                // Cells are touched only once all of them are loaded. Disabling detail here keeps
                // a tap from opening the detail view while selecting.
                userMonsterListController.Cells.ForEach(l =>
                {
                    l.DetailOperableEnable = false;
                });
            }

            ResetSellModeUI();
            // Pushes a second back-key entry above the one from Start. The sub-mode's finish
            // callback and OnExecReturn each remove the first entry to keep the stack in step with
            // the modes.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(this.ExecReturn);
        }

        /// <summary>
        /// 売却モードUIリセット
        /// </summary>
        private void ResetSellModeUI()
        {
            monsterCatalogSellController.Show(userMonsterListController, () =>
            {
                // The init mode is saved before Reset, because the reload that Reset triggers
                // reads it in the Start callback to return to sell mode.
                ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<OverMaxMonsterStockWindowController.InitMode>(MemoryStorageManager.StorageKey.MonsterListInitMode, OverMaxMonsterStockWindowController.InitMode.Sell);

                userMonsterListController.Reset();
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
            });
        }

        /// <summary>
        /// 押下処理：推しモンスター選択モードへ変更
        /// </summary>
        public void OnChangeSelectLeaderMonsterMode()
        {
            // Follows the same pattern as sell mode, but the finish callback below saves no init
            // mode, so after the reload the screen stays in List mode.
            ChangeUI(CatalogMode.SelectLeaderMonster);

            // 一覧のセルをタップ可能にしない
            if (userMonsterListController.AllCellsLoaded)
            {
                userMonsterListController.Cells.ForEach(l =>
                {
                    l.DetailOperableEnable = false;
                });
            }

            monsterCatalogSelectLeaderController.Show(userMonsterListController, () =>
            {
                // ResetCatalogMode runs while catalogMode is still SelectLeaderMonster, so it
                // hides the leader controller, which also drops that controller's list reference,
                // before the list is reset.
                ResetCatalogMode();
                userMonsterListController.Reset();
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
            });
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(this.ExecReturn);
        }

        /// <summary>
        /// 押下処理：セルのタップ
        /// </summary>
        /// <param name="cellController">モンスターセルコントローラ</param>
        public void OnCellTap(UserMonsterCellController cellController)
        {
            // モードによって挙動を変える
            switch (catalogMode)
            {
                // In List mode a tap opens the monster's detail; in the other modes it is passed
                // to the active sub-controller.
                case CatalogMode.List:
                    // モンスターの詳細表示
                    cellController.ShowDetail();
                    break;
                case CatalogMode.SelectLeaderMonster:
                    // 推しモンスター変更制御
                    monsterCatalogSelectLeaderController.OnCellTap(cellController);
                    break;
                case CatalogMode.Sell:
                    // 売却の制御
                    monsterCatalogSellController.OnCellTap(cellController);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 押下処理：戻るボタン
        /// </summary>
        public void OnExecReturn()
        {
            // The on-screen button removes the top back-key entry itself before running the same
            // logic that the back key triggers.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
            ExecReturn();
        }

        /// <summary>
        /// 戻る処理
        /// </summary>
        private void ExecReturn()
        {
            switch (catalogMode)
            {
                case CatalogMode.List:
                    // Only List mode leaves the screen, going to Home; the sell and leader modes
                    // fall back to List instead.
                    ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Home);
                    break;
                case CatalogMode.SelectLeaderMonster:
                    ResetCatalogMode();
                    break;
                case CatalogMode.Sell:
                    ResetCatalogMode();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// UI制御
        /// </summary>
        /// <param name="mode">モード</param>
        private void ChangeUI(CatalogMode mode)
        {
            catalogMode = mode;
            normalModeUI.SetActive(false);
            // The filter buttons are disabled while a sub-mode is open, so the filter cannot
            // change under a selection.
            ChangeListModeUIActive(false);
            SetTextByMode();
        }

        /// <summary>
        /// カタログモードのリセット
        /// </summary>
        private void ResetCatalogMode()
        {
            // 売却モードのUIを隠す
            if (catalogMode == CatalogMode.Sell)
            {
                // The sub-controllers are hidden before catalogMode is overwritten, because these
                // checks read the mode being left.
                monsterCatalogSellController.Hide();
            }
            // 推しモンスター変更モードのUIを隠す
            if (catalogMode == CatalogMode.SelectLeaderMonster)
            {
                monsterCatalogSelectLeaderController.Hide();
            }

            catalogMode = CatalogMode.List;
            normalModeUI.gameObject.SetActive(true);

            // 一覧のセルをタップ可能にする
            if (userMonsterListController.AllCellsLoaded)
            {
                // Detail taps are restored only when all cells are loaded, mirroring the guard
                // used when the sub-modes are entered.
                userMonsterListController.Cells.ForEach(l =>
                {
                    l.DetailOperableEnable = true;
                });
            }

            // Brings the filter buttons back to match the stored listMode.
            ChangeListModeUIActive(true);

            SetTextByMode();
        }

        /// <summary>
        /// 表示テキストをモードによって変更
        /// </summary>
        private void SetTextByMode()
        {
            // The title and description come from the public string fields, so they can be changed
            // in the inspector; any mode other than Sell or SelectLeaderMonster gets the list
            // texts.
            if (catalogMode == CatalogMode.Sell)
            {
                titleText.text = monsterSellTitle;
                descriptionText.text = monsterSellDescription;
            }
            else if (catalogMode == CatalogMode.SelectLeaderMonster)
            {
                titleText.text = monsterChangeLeaderTitle;
                descriptionText.text = monsterChangeLeaderDescription;
            }
            else
            {
                titleText.text = monsterListTitle;
                descriptionText.text = monsterListDescription;
            }
        }

        /// <summary>
        /// セル一覧を取得
        /// </summary>
        /// <returns>ユーザーモンスターセルコントローラ一覧</returns>
        public List<UserMonsterCellController> GetCells()
        {
            // Returns the list controller's live cell list rather than a copy.
            return userMonsterListController.Cells;
        }
        #endregion
    }
}
