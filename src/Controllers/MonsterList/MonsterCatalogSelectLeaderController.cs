/*
 * Handles leader selection over cells that belong to the catalog's list controller. Show marks
 * ineligible cells unselectable and clears all marks. OnCellTap keeps at most one cell selected
 * and records its monster, and OnSettingExec sends the leader change for that monster. On success
 * the user data is renewed and the cell's marks are redrawn, then OnFinish either calls back at
 * once, while the tutorial is unfinished, or shows a confirmation popup whose OK button hides this
 * controller and calls back. Show must run before the other methods, which use the list reference
 * that Hide clears.
 */
namespace Selririx.Moefan.Controllers.MonsterList
{
    using Selririx.Framework;
    using Selririx.Moefan.Controllers.Common;
    using Selririx.Moefan.Controllers.Common.MonsterCell;
    using Selririx.Moefan.Data;
    using Selririx.Moefan.Data.Api;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Views.UI.PopupWindow;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 推しモンスター選択プレハブ制御
    /// </summary>
    public class MonsterCatalogSelectLeaderController : SelririxMonoBehaviour
    {
        /// <summary>変更を実行するボタン</summary>
        public Button execButton;

        /// <summary>モンスターセル一覧</summary>
        private UserMonsterListController userMonsterListController;

        /// <summary>選択しているモンスター</summary>
        private WrappedUserMonster selectedMonster = null;

        /// <summary>変更実行時のコールバック</summary>
        private Action onFinish;

        /// <summary>ポップアップウィンドウプレハブ</summary>
        public GameObject popupWindowChangeLeaderPrefab;

        /// <summary>
        /// Reapplies Show's cell rules to rebuilt cells, then re-marks the stored selection by
        /// matching the UserMonster id, since the cell objects may be new.
        /// </summary>
        public void RestoreView()
        {
            userMonsterListController.Cells.ForEach(l =>
            {
                // 選択できないモンスターセルは非活性化
                if (!CanSelectLeaderMonter(l.WrappedUserMonster))
                {
                    // Ineligible cells are only disabled here, never re-enabled; Hide makes every
                    // cell selectable again.
                    l.SelectEnable = false;
                }
                l.Selected = false;
                l.Checked = false;
            });

            // 選択済みのモンスターがいたら、セルの選択状態を変更
            if (selectedMonster != null)
            {
                userMonsterListController.Cells.ForEach(l =>
                    {
                        if (l.WrappedUserMonster.UserMonster.id == selectedMonster.UserMonster.id)
                        {
                            l.Selected = true;
                            l.Checked = true;
                        }
                    });
            }
        }

        /// <summary>
        /// 表示
        /// </summary>
        /// <param name="userMonsterListController">モンスター一覧コントローラ</param>
        /// <param name="onFinish">終了時コールバック</param>
        public void Show(UserMonsterListController userMonsterListController, Action onFinish)
        {
            gameObject.SetActive(true);
            this.userMonsterListController = userMonsterListController;
            this.onFinish = onFinish;

            // 実行ボタンを非活性化
            execButton.interactable = false;
   
            this.userMonsterListController.Cells.ForEach(l =>
            {
                // 選択できないモンスターセルは非活性化
                if (!CanSelectLeaderMonter(l.WrappedUserMonster))
                {
                    l.SelectEnable = false;
                }
                l.Selected = false;
                l.Checked = false;

            });
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void Hide()
        {
            // The null guard lets Hide run twice. Pressing OK calls Hide, and then onFinish
            // reaches the catalog's ResetCatalogMode, which calls Hide again with the reference
            // already cleared.
            if (userMonsterListController != null)
            {
                userMonsterListController.Cells.ForEach(l =>
                {
                    l.SelectEnable = true;
                    l.Selected = false;
                    l.Checked = false;

                });
            }

            userMonsterListController = null;
            // Clearing the selection means that a later Show starts with nothing chosen.
            selectedMonster = null;
            execButton.interactable = false;
            gameObject.SetActive(false);

        }

        /// <summary>
        /// 押下時のコールバック（人物のセルをタップ時）
        /// </summary>
        /// <param name="cellController">モンスターセルコントローラ</param>
        public void OnCellTap(UserMonsterCellController cellController)
        {
            //対象モンスターは人間でないとき、もしくは既に推し娘のとき
            if (!CanSelectLeaderMonter(cellController.WrappedUserMonster)) 
            {
                return;
            }

            //選択しているモンスターと同じとき
            if ( selectedMonster != null && selectedMonster.UserMonster.id == cellController.WrappedUserMonster.UserMonster.id)
            {
                // Tapping the monster that is already selected does nothing, so a selection cannot
                // be toggled off, only moved to another cell.
                return;
            }

            if ( selectedMonster == null )
	        {
                //選択しているものがなかったら、現在のモンスターを選択状態に変更
                cellController.Selected = true;
                cellController.Checked = true;
            }
            else 
	        {
                //前に選択していたモンスターの選択状態を解除
                var beforCell = userMonsterListController.Cells.Find(
                    l => l.WrappedUserMonster.UserMonster.id == selectedMonster.UserMonster.id
                );

                // Find returns null if no cell with the previous id exists, for example after a
                // rebuild; in that case only the new cell is marked.
                if ( beforCell != null )
                {
                    beforCell.Selected = false;
                    beforCell.Checked = false;
                }

                //現在のモンスターを選択状態に変更
                cellController.Selected = true;
                cellController.Checked = true;
            }

            // 選択しているモンスターを更新
            selectedMonster = cellController.WrappedUserMonster;
            // Enables the exec button now that selectedMonster is set.
            UpdateView();
        }

        /// <summary>
        /// 見た目を更新
        /// </summary>
        private void UpdateView()
        {
            // 選択しているモンスターがいたら、実行ボタンを活性化
            execButton.interactable = selectedMonster != null;
        }

        /// <summary>
        /// 推しモンスターにできるか
        /// </summary>
        /// <param name="wrappedUserMonster">チェックするユーザーモンスター</param>
        private bool CanSelectLeaderMonter(WrappedUserMonster wrappedUserMonster)
        {
            // カテゴリが人間だったらチェックを付ける
            return wrappedUserMonster.Monster.GetCategory() == Monster.Category.Normal
                   && !(ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.isLeaderMonster(wrappedUserMonster.UserMonster.id));//推し娘でもない
        }

        /// <summary>
        /// 実行ボタン押下時のコールバック
        /// </summary>
        public void OnSettingExec()
        {
            if (selectedMonster == null)
            {
                // Guards the exec button in case it is pressed with no selection.
                return;
            }

            // Sends the selected id with the leader flag set and passes the current protection
            // value back unchanged, so only the leader setting changes.
            var request = new MonsterChangeSettingApiRequest(
                selectedMonster.UserMonster.id, // ユーザーモンスターID
                true, // 推しモンスター変更
                selectedMonster.UserMonster.protection //保護状態変更はなし
            );
            // Everything below runs only when the request succeeds; the loading-indicator handler
            // wraps the request.
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<User>>(
                (r) =>
                {
                    // ユーザーデータ更新
                    ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(r.GetApiResponse().Data.entry);

                    // お気に入りと保護の表示を変更
                    var cell = userMonsterListController.Cells.Find(
                        l => l.WrappedUserMonster.UserMonster.id == selectedMonster.UserMonster.id
                    );
                    // The cell is looked up again by id, and its marks are redrawn only if the
                    // list shows protect or favorite marks.
                    if (cell != null)
                    {
                        // お気に入りがマークされるか、保護がマークされるかだったら
                        if (cell.MarkableProtect || cell.MarkableFavorite)
                        {
                            // マークを更新
                            cell.UpdateMark();
                        }
                    }

                    // OnFinish runs after the user data has been renewed, so the tutorial check
                    // and the popup see the new leader.
                    OnFinish();
                }, null, null);
            request.Send();
        }

        /// <summary>
        /// 終了時処理
        /// </summary>
        private void OnFinish()
        {
            // チュートリアルが終わっているか
            if ( !ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.IsFinishTutorial())
	        {
                // While the tutorial is unfinished, no popup is shown and this controller does not
                // hide itself; the catalog's callback resets the mode, which hides it.
                if (onFinish != null)
                {
                    // 終了時コールバック処理実行
                    onFinish();
                }
           
                return;
            }
         
             // The back key is blocked while the popup is open and unblocked only by the OK action
             // below.
             ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();

            var popup = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
            
            // ポップアップウィンドウ初期化
            popup.Initialize("確認" , (p) =>
                {
                    // The content factory reads selectedMonster when the popup builds its content,
                    // before the OK action's Hide clears it.
                    var o = Instantiate( popupWindowChangeLeaderPrefab);
                    ChangeLeaderMonsterPopupWindowController component =  o.GetComponent<ChangeLeaderMonsterPopupWindowController>();

                    // モンスターを指定
                    component.SetMonster(selectedMonster);
                    return o;
                }
            );


            // ポップアップボタン追加
            popup.AddAction(new PopupWindowAction(PopupWindowActionType.OK,
                                                  (a, b) =>
                                                  {
                                                      // The order matters. The back key is unblocked, the
                                                      // popup is closed, Hide clears the selection and the
                                                      // cell marks, and only then does onFinish let the
                                                      // catalog reset the list.
                                                      ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();

                                                      popup.Dismiss();
                                                      Hide();
                                                      if (onFinish != null)
                                                      {
                                                          // 終了時コールバック処理実行
                                                          onFinish();
                                                      }
                                                  }));

            //ポップアップウィンドウ表示
            popup.Show(true);
        }
    }
}
