/*
 * Runs the sort and filter overlay for the monster list. Initialize takes a detail kind and the
 * current sort kind, order and filter kinds; it seeds the sheets and restores the last tab into
 * isSortTabActive. A subscription made in Start turns each distinct value of that flag into tab
 * and sheet display and saves it. OK raises onChangeSortAndFilter with the order, sort option and
 * active filters read from the sheets; OK and Cancel then drop a back-key action and close. The
 * detail kind picks the layout: Date uses the date sort sheet, and Album hides sorting and shows
 * only filters.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.MonsterList.Filter;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList
{
    public class OverlayMonsterListSortFilterWindowController : OverlayWindowContentController
	{
        [SerializeField] private OverlayMonsterListSortFilterWindowTabController sortTabController = null;
        [SerializeField] private OverlayMonsterListSortFilterWindowTabController filterTabController = null;
		[SerializeField] private Button okButton = null;
		[SerializeField] private Button cancelButton = null;
        [SerializeField] private OverlayMonsterListSortFilterWindowSortSheetController sortSheetDefaultController = null;
        [SerializeField] private OverlayMonsterListSortFilterWindowSortSheetController sortSheetDateController = null;
        [SerializeField] private OverlayMonsterListSortFilterWindowFilterSheetController filterSheetController = null;
        [SerializeField] private GameObject loveLevelGameObject; // 親密度

		/// <summary>
		/// True puts the sort tab in front; in album mode, true means the filter sheet is shown
		/// instead.
		/// </summary>
		private ReactiveProperty<bool> isSortTabActive = new ReactiveProperty<bool> (true);
		/// <summary>
		/// Starts with an empty handler so the OK button can raise it even when nothing has
		/// subscribed.
		/// </summary>
		public event Action<MonsterListComparator.Order, MonsterListSortOptionController, List<MonsterListFilterOptionController>> onChangeSortAndFilter = (o, s, fs) => {};
        MonsterListComparator.Order sortOrder;
        UserMonsterListSortFilterConfig.DetailKind detailKind;

		private void Start()
		{
            sortTabController.TabButton.OnClickAsObservable().Subscribe(_ =>
            {
                isSortTabActive.Value = true;
            });

            filterTabController.TabButton.OnClickAsObservable().Subscribe(_ =>
            {
                // In album mode this tab stands in for the sort tab.
                isSortTabActive.Value = IsForAlbum();
            });

            // The listeners read the sheets before Close runs, and a back-key entry is removed to
            // match the one pushed in Start.
            okButton.OnClickAsObservable().Subscribe(_ =>
			{
                CommitButtonSE(true);

				onChangeSortAndFilter(GetCurrentSortOrder(), GetCurrentSortOptionController(), GetCurrentFilterOptionControllers());
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
                Close();
            });

			cancelButton.OnClickAsObservable().Subscribe(_ =>
			{
                CommitButtonSE(false);

                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
                Close();
            });

            // DistinctUntilChanged makes a repeated value, such as a filter tab click in album
            // mode, redraw nothing. The read-only property hands its current value to each new
            // subscriber, which the Skip(1) below relies on to stay silent at first display.
            var isSortTabActiveReadOnlyReactiveProperty = isSortTabActive.DistinctUntilChanged().ToReadOnlyReactiveProperty();

			// タブ・シートの表示切替
			isSortTabActiveReadOnlyReactiveProperty.Subscribe(v => {
				ShowTab(v);
				ShowSheet(v);
                SaveSortTabIsActive(v);
			});
            // 初回以外は SE を再生する
            isSortTabActiveReadOnlyReactiveProperty.Skip(1).Subscribe(_ => { CommitButtonSE(true); } );

            // AndroidBackKey
            Action action = () => Close();
            // If the back key runs this action, the window closes without raising
            // onChangeSortAndFilter, as Cancel does.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(action);
		}

        /// <summary>
        /// Whether this runs before or after Start, the display subscription sees the loaded tab
        /// value, because the reactive property replays its current value on subscribe.
        /// </summary>
        public void Initialize(UserMonsterListSortFilterConfig.DetailKind detailKind, MonsterListSortOptionController.Kind sortKind, List<MonsterListFilterOptionController.Kind> filterKinds, MonsterListComparator.Order sortOrder)
        {
            this.detailKind = detailKind;
            sortSheetDefaultController.Initialize(sortKind, sortOrder);
            sortSheetDateController.Initialize(sortKind, sortOrder);
            filterSheetController.Initialize(filterKinds);
            isSortTabActive.Value = LoadSortTabIsActive();
        }


        /// <summary>
        /// Album always yields true, which ShowSheet reads as showing the filter sheet, and nothing
        /// is loaded; otherwise the stored flag defaults to true.
        /// </summary>
        private bool LoadSortTabIsActive()
        {
            // アルバムならソート画面は表示しない
            if (IsForAlbum()) return true;

            var isActive = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<bool>(MemoryStorageManager.StorageKey.SortFilterWindowSortTabIsActive);
            return isActive.GetOrElse(true);
        }

        private void SaveSortTabIsActive(bool yes)
        {
            // アルバムならソートは保存しない
            if (!IsForAlbum()) ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.SortFilterWindowSortTabIsActive, yes);
        }

        /// <summary>
        /// In album mode, the sort tab is hidden, the filter tab is moved 236 units left into its
        /// place, and it takes the sort tab image's sprite. The shift is relative to the current
        /// position, so each album-mode call moves it again.
        /// </summary>
        private void ShowTab(bool isSortTabOn)
        {
            if (IsForAlbum())
            {
                // アルバムならソートタブは非表示
                sortTabController.IsActive = false;
                filterTabController.IsActive = true;

                // フィルターがソートになる
                sortTabController.IsInFront = !isSortTabOn;
                filterTabController.IsInFront = isSortTabOn;

                // フィルターがソートの位置になる
                var localPosition = filterTabController.gameObject.transform.localPosition;
                localPosition.x -= 236;
                filterTabController.gameObject.transform.localPosition = localPosition;
                var sortTabImage = filterTabController.GetComponent<Image>();
                var filterTabImage = sortTabController.GetComponent<Image>();
                sortTabImage.sprite = filterTabImage.sprite;
            }
            else
            {
                sortTabController.IsActive = true;
                filterTabController.IsActive = true;
                sortTabController.IsInFront = isSortTabOn;
                filterTabController.IsInFront = !isSortTabOn;
            }
        }

        /// <summary>
        /// isFilter is always true, so in album mode the filter sheet shows exactly when
        /// isSortTabOn is true. Every branch keeps the clear button visible.
        /// </summary>
        private void ShowSheet(bool isSortTabOn)
        {
            var isFilter = true;
            if (IsForDate())
            {
                // 所持日ならソート専用のシートを利用する
                sortSheetDateController.IsActive = isSortTabOn;
                sortSheetDefaultController.IsActive = false;
                filterSheetController.IsActive = !isSortTabOn;
                filterSheetController.IsSelectClearButtonActive = true;
            }
            else if (IsForAlbum())
            {
                // アルバムならフィルター専用のシートを利用する
                sortSheetDateController.IsActive = false;
                sortSheetDefaultController.IsActive = false;
                filterSheetController.IsActive = isSortTabOn == isFilter;
                filterSheetController.IsSelectClearButtonActive = true;
                loveLevelGameObject.SetActive(false);   // 親密度フィルター非表示
            }
            else
            {
                // どちらでもない場合は、両方のシートを利用する
                sortSheetDateController.IsActive = false;
                sortSheetDefaultController.IsActive = isSortTabOn;
                filterSheetController.IsActive = !isSortTabOn;
                filterSheetController.IsSelectClearButtonActive = true;
            }
        }

        /// <summary>
        /// Maps each switched-on filter button to its option controller; an empty list means no
        /// filter is on.
        /// </summary>
        public List<MonsterListFilterOptionController> GetCurrentFilterOptionControllers()
        {
            return filterSheetController.GetActiveSheetButtonControllers().Map(s => s.FilterOptionController);
        }

        /// <summary>
        /// Reads the date sheet only for Date; every other kind, Album included, reads the default
        /// sheet even while it is hidden.
        /// </summary>
        public MonsterListComparator.Order GetCurrentSortOrder()
		{
            var ss = !IsForDate() ? sortSheetDefaultController : sortSheetDateController;
			var order = ss.GetActiveSortOrderButtonController().SortOrder;
            return order;
		}

        public MonsterListSortOptionController GetCurrentSortOptionController()
		{
            var ss = !IsForDate() ? sortSheetDefaultController : sortSheetDateController;
			var option = ss.GetActiveSheetButtonController().SortOptionController;
			return option;
        }

        private void CommitButtonSE(bool on)
        {
            if (on)
            {
                AudioManager.PlayForSE(SEKey.CommonPositiveTap);
            }
            else
            {
                AudioManager.PlayForSE(SEKey.CommonNegativeTap);
            }
        }

        private bool IsForDate()
        {
            return UserMonsterListSortFilterConfig.DetailKind.Date == detailKind;
        }

        private bool IsForAlbum()
        {
            return UserMonsterListSortFilterConfig.DetailKind.Album == detailKind;
        }

    }
}
