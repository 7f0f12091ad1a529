/*
 * Drives a sell-selection mode over a monster list. After the currency item data is refreshed,
 * Show attaches to a UserMonsterListController, clears earlier marks and makes leader or protected
 * cells unselectable. Taps build the sellTargets list: stockable monsters gather a count per
 * entry, others get a selection order number, and UpdateView redraws the totals after each change.
 * OnSellExec opens a confirm overlay whose confirm path runs OnSellCommit, which sends the sell
 * request and on success updates local data, then hides and calls the caller's callback. Show must
 * finish before taps, RestoreView or selling, since they use the list controller and currency
 * service it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList
{
    public class MonsterCatalogSellController : SelririxMonoBehaviour
    {
        public Text sellGoldText;
        public Text haveGoldText;
        public Text sellCurrencyItemCountText;
        public Text haveCurrencyItemCountText;
        public GameObject currentSellTargetCount;
        public Text currentSellTargetCountText;
        public Text maxSellTargetCountText;
        public GameObject confirmWindowPrefab;
        private UserMonsterListController userMonsterListController;
        /// <summary>
        /// Caps the number of distinct entries in sellTargets, not the summed counts, so one
        /// stockable entry may still sell many copies.
        /// </summary>
        private int MaxSellCount = 10;

        /// <summary>
        /// Each entry is one tapped monster, kept in tap order; that order gives the numbers shown
        /// on non-stockable cells.
        /// </summary>
        private List<SelectedTarget> sellTargets; 
        private Action onFinish;
        private CurrencyItemService currencyItemService;
        private UserMonsterDao userMonsterDao;

        private void Awake()
        {
            // Created once and shared by the confirm overlay and by OnSellCommit, which reads and
            // rewrites the saved monster list.
            userMonsterDao = new UserMonsterDao();
        }

        /// <summary>
        /// Reapplies selection marks to the current cells from sellTargets, for use when the cells
        /// are rebuilt while selections should survive; it needs the list controller that Show
        /// stores.
        /// </summary>
        public void RestoreView()
        {
            userMonsterListController.Cells.ForEach(l =>
            {
                if (!CanSell(l.WrappedUserMonster))
                {
                    l.SelectEnable = false;
                }

                l.Selected = false;
                l.Checked = false;
                l.SelectedCountChecked = false;
            });

            // ZipWithIndex pairs each target with its position, so the first target shows 1, the
            // second 2, and so on.
            sellTargets.ZipWithIndex().ForEach(l =>
            {
                var target = userMonsterListController.Cells.Find(c => c.WrappedUserMonster.UserMonster.id == l.Item1.monster.UserMonster.id);
                if (target != null)
                {
                    target.Selected = true;
                    target.Checked = true;
                    target.SetNumber(l.Item2 + 1);
                }
            });
        }

        public void Show(UserMonsterListController userMonsterListController, Action onFinish)
        {
            // Gives a non-null list at once, before the asynchronous update callback below has
            // run.
            this.sellTargets = new List<SelectedTarget>();
            currencyItemService = new CurrencyItemService(new OwnedCurrencyItemDao(), new SellCurrencyItemIdDao());
            currencyItemService.Update(() =>
            {
                // 一通信遅れてアクティベートさせることにより
                // 一瞬モンスター一覧画面が見える現象を防ぐ
                gameObject.SetActive(true);
                // In stock mode the selected-count display is hidden, and UpdateView then leaves
                // its text untouched.
                if (userMonsterListController.isForStock)
                {
                    currentSellTargetCount.SetActive(false);
                }
                else
                {
                    currentSellTargetCount.SetActive(true);
                }
                this.userMonsterListController = userMonsterListController;

                this.onFinish = onFinish;
                this.userMonsterListController.Cells.ForEach(l =>
                {
                    if (!CanSell(l.WrappedUserMonster))
                    {
                        l.SelectEnable = false;
                    }
                    l.Selected = false;
                    l.Checked = false;
                    l.SelectedCountChecked = false;
                });
                // Clears the selection again inside the callback, so targets added before the
                // update finished are discarded.
                sellTargets = new List<SelectedTarget>();
                UpdateView();
            });
        }

        /// <summary>
        /// Undoes Show: every cell becomes selectable again and all marks are cleared, whether or
        /// not it could be sold.
        /// </summary>
        public void Hide()
        {
            if (this.userMonsterListController != null)
            {
                this.userMonsterListController.Cells.ForEach(l =>
                {
                    l.SelectEnable = true;
                    l.Selected = false;
                    l.Checked = false;
                    l.SelectedCountChecked = false;
                });
            }
            this.userMonsterListController = null;
            this.sellTargets = new List<SelectedTarget>();
            gameObject.SetActive(false);
        }

        public void OnCellTap(UserMonsterCellController cellController)
        {
            var tapUserMonster = cellController.WrappedUserMonster;
            if (!CanSell(tapUserMonster)) return;
            // Targets are matched by user monster id, so a second tap on a cell finds the existing
            // entry instead of adding a duplicate.
            var selected = sellTargets.Find(s => s.monster.UserMonster.id == tapUserMonster.UserMonster.id);
            if (selected != null)
            {
                if (selected.stock)
                {
                    // A stockable entry counts up one per tap until it reaches the owned count,
                    // and the next tap removes it; with 3 owned, taps give 1, 2, 3, then deselect.
                    if (selected.count >= tapUserMonster.UserMonster.GetCurrentCount())
                    {
                        sellTargets.Remove(selected);
                        cellController.SelectedCountChecked = false;
                    }
                    else
                    {
                        selected.count++;
                        cellController.SetSelectedCount(selected.count);
                    }
                }
                else
                {
                    sellTargets.Remove(selected);
                    cellController.NumberChecked = false;
                    cellController.SetNumber(sellTargets.Count);
                    // すでに選択されているやつの番号を再設定する
                    sellTargets.ZipWithIndex().ForEach(l =>
                    {
                        var cell = userMonsterListController.Cells.Find(c =>
                            c.WrappedUserMonster.UserMonster.id == l.Item1.monster.UserMonster.id);
                        if (cell != null)
                        {
                            cell.SetNumber(l.Item2 + 1);
                        }
                    });
                }
            }
            else
            {
                // The limit applies only when adding a new entry; raising the count of an existing
                // stockable entry is not blocked.
                if (sellTargets.Count >= MaxSellCount)
                {
                    GlobalMenuManager.Instance.OpenAlertPopupWindow("エラー", "これ以上選択できません。", null);
                    return;
                }
                if (tapUserMonster.Monster.CanStock())
                {
                    sellTargets.Add(new SelectedTarget(tapUserMonster, 1, true));
                    cellController.SelectedCountChecked = true;
                    cellController.SetSelectedCount(1);
                }
                else
                {
                    sellTargets.Add(new SelectedTarget(tapUserMonster, 1, false));
                    cellController.NumberChecked = true;
                    cellController.SetNumber(sellTargets.Count);
                }
            }
            UpdateView();
        }

        public void OnSellExec()
        {
            if (sellTargets.Count > 0)
            {
                // Nothing is sold yet here; the sale only happens if the overlay's confirm
                // callback runs.
                var overlay =
                    GlobalMenuManager.Instance.OpenOverlay<MonsterSellConfirmOverlayWindowController>(confirmWindowPrefab);
                overlay.Initialize(sellTargets, CalcSellGold(), CalcSellCurrencyItemCount(), userMonsterDao,
                    () =>
                    {
                        // Each overlay button first drops the back-key action pushed below, so the
                        // key does not later try to close an overlay that is already closed.
                        AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                        overlay.Close();
                        OnSellCommit();
                    }, () =>
                    {
                        AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                        overlay.Close();
                    });
                // Lets the Android back key close the overlay, like the cancel path but without
                // removing this entry.
                AndroidBackKeyManager.Instance.PushBackKeyAction(overlay.Close);
            }
            else
            {
                GlobalMenuManager.Instance.OpenAlertPopupWindow("エラー", "売却するキャラクターが選択されていません。", null);
            }
        }

        public void OnSellCommit()
        {
            // Read before the request is built, so the request carries the currency item count as
            // known on this client.
            var currentSellCurrencyItemCount = currencyItemService.GetCurrentSellCurrencyItemCount();
            var sellMonsters = new List<MonsterSellApiRequest.SellMonster>();
            foreach (var target in sellTargets)
            {
                var aMonster = new MonsterSellApiRequest.SellMonster(target.monster.UserMonster.id, target.count);
                sellMonsters.Add(aMonster);
            }
            // Sends the user's current gold and currency item count with the computed sale totals
            // and the list of id and count pairs.
            var request = new MonsterSellApiRequest(ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.gold, CalcSellGold(), currentSellCurrencyItemCount, CalcSellCurrencyItemCount(), sellMonsters);
            request.ApiRequestHandler =
                new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<MonsterSellResult>>(r =>
                {
                    var result = r.GetApiResponse().Data.entry;
                    // モンスターのカウント調整を行う
                    var userMonsters = userMonsterDao.SelectAll();
                    foreach (var target in sellTargets)
                    {
                        bool Predicate(UserMonster item)
                        {
                            return item.id == target.monster.UserMonster.id;
                        }

                        var userMonster = userMonsters.Find(Predicate);
                        // Remaining copies after the sale; with 5 owned and 2 sold, 3 remain and
                        // become stockCount, while a result below 1 drops the monster from the
                        // saved list.
                        var selledCount = userMonster.GetCurrentCount() - target.count;
                        if (selledCount < 1)
                        {
                            userMonsters.RemoveAll(item => item.id == userMonster.id);
                        }
                        else
                        {
                            userMonster.stockCount = selledCount;
                        }
                    }

                    // The whole adjusted list is written back in one call once every target has
                    // been applied.
                    userMonsterDao.Save(userMonsters);

                    ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(result.user);
                    currencyItemService.SaveByGotCurrencyItem(result.gotCurrencyItem);
                    // This calls OnFinish, which hides the screen before calling the stored callback.
                    OnFinish();
                }, null, null);
            request.Send();
        }

        /// <summary>
        /// Hides first, so the selection is reset before the caller's callback runs; the callback
        /// is optional.
        /// </summary>
        private void OnFinish()
        {
            Hide();
            if (onFinish != null)
            {
                onFinish();
            }
        }

        /// <summary>
        /// A monster cannot be sold when it is the current leader or has its protection flag set;
        /// both Show and OnCellTap use this rule.
        /// </summary>
        private bool CanSell(WrappedUserMonster wrappedUserMonster)
        {
            var isLeader = wrappedUserMonster.UserMonster.id == ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.leaderUserMonsterId;
            var isProtection = wrappedUserMonster.UserMonster.protection;
            return !isLeader && !isProtection;
        }

        /// <summary>
        /// Sums sell gold times count over all targets; entries of 100 times 3 and 50 times 1 give
        /// 350, and an empty selection gives 0.
        /// </summary>
        private long CalcSellGold()
        {
            long sellGold = 0;
            sellTargets.ForEach(s => { sellGold += s.monster.SellGold * s.count; });
            return sellGold;
        }

        /// <summary>
        /// Same sum as CalcSellGold, using each monster's sellCurrencyItemQuantity in place of its
        /// sell gold.
        /// </summary>
        private long CalcSellCurrencyItemCount()
        {
            long sellCurrencyItemCount = 0;
            sellTargets.ForEach(s => { sellCurrencyItemCount += s.monster.Monster.sellCurrencyItemQuantity * s.count; });
            return sellCurrencyItemCount;
        }

        /// <summary>
        /// One selection entry: the monster, how many copies to sell, and whether it is stockable,
        /// which decides count mode or number mode on taps.
        /// </summary>
        public class SelectedTarget
        {
            public WrappedUserMonster monster;
            public long count;
            public bool stock;

            public SelectedTarget(WrappedUserMonster monster, long count, bool stock)
            {
                this.monster = monster;
                this.count = count;
                this.stock = stock;
            }
        }

        /// <summary>
        /// Recomputes every total from sellTargets on each call, so it is safe to call after any
        /// change; the maximum text always shows MaxSellCount.
        /// </summary>
        private void UpdateView()
        {
            sellGoldText.text = Selririx.Moefan.Utils.NumberUtil.ToStringWithComma(CalcSellGold());
            haveGoldText.text = Selririx.Moefan.Utils.NumberUtil.ToStringWithComma(ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.DisplayableGold);
            sellCurrencyItemCountText.text = Selririx.Moefan.Utils.NumberUtil.ToStringWithComma(CalcSellCurrencyItemCount());
            this.haveCurrencyItemCountText.text = Selririx.Moefan.Utils.NumberUtil.ToStringWithComma(currencyItemService.GetDisplayableCurrentSellCurrencyItemCount());
            if (this.currentSellTargetCount.activeSelf)
            {
                currentSellTargetCountText.text = "{0}".Formats(this.sellTargets.Count);
            }
            maxSellTargetCountText.text = "{0}".Formats(this.MaxSellCount);
        }
    }
}
