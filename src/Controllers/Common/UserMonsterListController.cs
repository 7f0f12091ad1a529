/*
 * Shows the player's owned monsters as a grid of cells in a scroll view, in a mode that decides
 * which monsters load and how cells display. Initialize(mode, callbacks) must run first: it builds
 * the data access objects, restores the saved sort and filter choice, then loads, filters, sorts
 * and counts the monsters. A coroutine then creates the cells a batch per frame, adds empty and
 * stock-extension cells in Normal mode, and updates cell info in the background. Once all cells
 * exist, two monitor coroutines use the scroll position and speed to load images near the visible
 * index and hide images further away. Reset, a mode change or a new sort and filter choice stops
 * this work and rebuilds everything from the load step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Selririx.Framework;
using Selririx.Moefan.Controllers.MonsterList;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.MonsterList.Filter;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Views.UI.PopupWindow;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common
{
	public class UserMonsterListController : SelririxMonoBehaviour
	{
		// 1フレームで取得する数
		private int loadPerFrame = 20;
		// ソートと絞込み時の1フレームで取得する数
		int sortLoadPerFrame = 50;
		// セルの情報を更新する際の1フレーム毎に行う数
		private int updateCellInfoPerFrame = 5;

		public enum FilterMode
		{
			Normal,
			Stock,
			Enhancement,
			Evolution,
			Date,
			Quest,
			Dining
		}

		/// <summary>
		/// Chooses which monsters LoadUserMonster returns, which saved config slot is used, how
		/// cells show info and whether empty cells are added.
		/// </summary>
		private FilterMode filterMode;

		/// <summary>
		/// The loaded monsters after filtering and sorting; the cell order in Cells follows this
		/// list, so a cell index is also an index into it.
		/// </summary>
		public List<WrappedUserMonster> UserMonsters { get; private set; }

		#region Required field

		public GameObject monsterCellGridObject;
		public GameObject gridCellPrefab;
		public GameObject emptyCellPrefab;
		public GameObject stockAddCellPrefab;
		public Scrollbar scrollbar;

		public MonsterListFilterOptionGroupController monsterListFilterOptionGroupController;
		public MonsterListCountController monsterListCountController;

		public GameObject overlayMonsterListSortFilterWindowPrefab;
		public Text currentSortNameText;

		public MonsterListSortOptionController initSortOptionController;
		public List<MonsterListFilterOptionController> initFilterOptionControllers;

		public UserMonsterListFilterButtonController filterButtonController;

		#endregion

		List<GameObject> emptyCellInstances;
		List<GameObject> stockAddCellInstances;

		#region DAO

		private UserMonsterDao userMonsterDao;
		private MonsterParameterDao monsterParameterDao;
		private MonsterRecipeDao monsterRecipeDao;
		private ConfigurationDao configurationDao;

		#endregion

		UserMaxMonsterStockExtendService userMaxMonsterStockExtendService;
		UserMonsterListSortFilterConfigService userMonsterListSortFilterConfigService;

		private Action onFirstCellLoaded;
		private Action onAllCellLoaded;
		private Action<UserMonsterCellController> onCellTap;

		/// <summary>
		/// Built fresh by each cell-creation pass; the scroll monitor and the background info pass
		/// index into it.
		/// </summary>
		public List<UserMonsterCellController> Cells { get; private set; }
		/// <summary>
		/// Kept across rebuilds by matching user monster id, so a selection survives a re-sort or
		/// re-filter.
		/// </summary>
		public UserMonsterCellController CurrentCell { get; private set; }

		/// <summary>
		/// Number of slots the scroll position is mapped onto: the max stock count in Normal mode,
		/// so empty slots count too, and the shown monster count in other modes.
		/// </summary>
		private int totalCellCount;

		/// <summary>
		/// Count after loading but before filtering, shown in the count display so filtering does
		/// not change the owned total.
		/// </summary>
		private int userMonsterBeforeFilteredCount;

		public bool AllCellsLoaded { get; private set; }

		/// <summary>
		/// Set only when every cell exists; the scroll monitor does nothing until then and Reset
		/// clears it before rebuilding.
		/// </summary>
		private bool initialized = false;

		#region Current 

		MonsterListComparator.Order currentSortOrder;

		MonsterListSortOptionController currentSortOptionController;
		List<MonsterListFilterOptionController> currentFilterOptionControllers;

		/// <summary>
		/// Reads the kind from the current sort controller, so that controller must be set before
		/// this is read.
		/// </summary>
		MonsterListSortOptionController.Kind currentSortKind{ get { return currentSortOptionController.GetKind (); } }

		List<MonsterListFilterOptionController.Kind> currentFilterKinds { get { return currentFilterOptionControllers.Map (c => c.GetKind ()); } }

		#endregion

		#region Cell setting

		public bool MarkableProtect { get; set; }

		public bool MarkableFavorite { get; set; }

		public bool DetailOperableEnable { get; set; }

		#endregion

		object lockObject = new object ();

		public bool isForStock{ get { return filterMode == FilterMode.Stock; } }

		bool isForDate{ get { return filterMode == FilterMode.Date; } }


		/// <summary>
		/// The DAOs and the config service are built first because
		/// InitializeCurrentOptionController loads the saved config through them, and filterMode is
		/// set before it because the config slot depends on the mode.
		/// </summary>
		public void Initialize (FilterMode filterMode, Action onFirstCellLoaded, Action onAllCellLoaded, Action<UserMonsterCellController> onCellTap)
		{
			configurationDao = new ConfigurationDao ();
			userMonsterDao = new UserMonsterDao ();
			monsterParameterDao = new MonsterParameterDao (configurationDao);
			monsterRecipeDao = new MonsterRecipeDao ();

			userMaxMonsterStockExtendService = new UserMaxMonsterStockExtendService (configurationDao);
			userMonsterListSortFilterConfigService = new UserMonsterListSortFilterConfigService (new UserMonsterListSortFilterConfigDao ());

			this.filterMode = filterMode;


			this.onFirstCellLoaded = onFirstCellLoaded;
			this.onAllCellLoaded = onAllCellLoaded;
			this.onCellTap = onCellTap;

			InitializeCurrentOptionController ();

			Initialize ();
		}

		/// <summary>
		/// Stops the monitors and the background info pass, whose loops would otherwise keep
		/// walking the old Cells, then reloads and rebuilds from scratch.
		/// </summary>
		public void Reset ()
		{
			initialized = false;
			StopScrollMonitoring ();
			if (ansyncUpdateCellInfoCoroutine != null)
				StopCoroutine (ansyncUpdateCellInfoCoroutine);

			Initialize ();
		}

		float scrollValue;
		float prevScrollValue;
		float scrollSpeed;
		int scrollIndex;

		/// <summary>
		/// Maps the scroll view's normalized position to a cell index. Date mode scrolls
		/// horizontally, so with 100 slots x = 0.3 gives index 30. Other modes scroll vertically
		/// where y = 1 is the top, so y = 0.75 gives 100 - 75 = index 25.
		/// </summary>
		public void OnScroll (Vector2 position)
		{
			if (isForDate) {
				scrollValue = position.x;
				scrollIndex = (int)(totalCellCount * scrollValue);
			}
			else {
				scrollValue = position.y;
				scrollIndex = (int)(totalCellCount - totalCellCount * scrollValue);
			}
			// Keeps the scrollbar handle from shrinking below 0.1 of the track by widening it to
			// 0.2.
			if (scrollbar != null && scrollbar.size < 0.1f)
				scrollbar.size = 0.2f;
		}

		Coroutine scrollMonitorCoroutine;
		Coroutine scrollSpeedMonitorCoroutine;

		int lastMonitorScrollIndex = -999;

		void StartScrollMonitoring ()
		{
			// The -999 start value can never equal a real index, so the first monitor tick always
			// runs a load pass.
			if (scrollMonitorCoroutine == null) {
				lastMonitorScrollIndex = -999;
				scrollMonitorCoroutine = StartCoroutine (StartScrollMonitoringCoroutine ());
			}
			if (scrollSpeedMonitorCoroutine == null)
				scrollSpeedMonitorCoroutine = StartCoroutine (StartScrollSpeedMonitoringCoroutine ());
		}

		void StopScrollMonitoring ()
		{
			if (scrollMonitorCoroutine != null) {
				StopCoroutine (scrollMonitorCoroutine);
				scrollMonitorCoroutine = null;
			}
			if (scrollSpeedMonitorCoroutine != null) {
				StopCoroutine (scrollSpeedMonitorCoroutine);
				scrollSpeedMonitorCoroutine = null;
			}
		}

		/// <summary>
		/// Every 0.1 seconds, if the index moved and scrolling has nearly stopped, turns on and
		/// loads images for up to 20 cells on each side of the index, and turns off images from 20
		/// to 120 cells away. With index 50 and 200 monsters, cells 30 to 69 load, and 0 to 29 and
		/// 70 to 169 are hidden. All bounds are clamped to the monster count.
		/// </summary>
		IEnumerator StartScrollMonitoringCoroutine ()
		{
			while (true) {

				if (initialized && scrollIndex != lastMonitorScrollIndex) {

					int start, end, cleanBeforeStart, cleanAfterEnd;

					start = Math.Min (Math.Max (scrollIndex - 20, 0), UserMonsters.Count);
					end = Math.Min (scrollIndex + 20, UserMonsters.Count);
					cleanBeforeStart = Math.Min (Math.Max (scrollIndex - 120, 0), UserMonsters.Count);
					cleanAfterEnd = Math.Min (scrollIndex + 120, UserMonsters.Count);

					// Skips loading while the normalized position changes by 0.01 or more per
					// frame, so fast scrolling does not start loads for cells that pass by at
					// once.
					if (scrollSpeed < 0.01f) {

						try {
							for (int i = start; i < end; i++) {
								var cell = Cells [i];
								cell.SetImageActive (true);
								cell.LoadImage ();
							}
							// Recorded only after the load loop finishes, so if it throws on an
							// index outside Cells the same index is tried again on the next tick.
							lastMonitorScrollIndex = scrollIndex;

							for (int i = cleanBeforeStart; i < start; i++)
								Cells [i].SetImageActive (false);
							for (int i = end; i < cleanAfterEnd; i++)
								Cells [i].SetImageActive (false);
						}
						catch (ArgumentOutOfRangeException ex) {
							Debug.LogWarning ("ex type: " 
								+ ex.GetType () + " trace: " + ex.StackTrace);
						}
					}
				}
				yield return new WaitForSeconds (0.1f);
			}
		}

		/// <summary>
		/// Measures speed as the change in normalized scroll position between frames, which
		/// StartScrollMonitoringCoroutine reads.
		/// </summary>
		IEnumerator StartScrollSpeedMonitoringCoroutine ()
		{
			while (true) {
				scrollSpeed = Math.Abs (scrollValue - prevScrollValue);
				prevScrollValue = scrollValue;
				yield return new WaitForEndOfFrame ();
			}
		}


		#region Initialize

		/// <summary>
		/// Filtering runs before sorting so only the kept monsters are sorted, and the count is set
		/// after both because it reads the filtered list. The all-loaded callback tells the player
		/// when the filter left nothing to show.
		/// </summary>
		private void Initialize ()
		{
			Debug.Log ("------------------ CALL UserMonsterListController.Initialize");
			lock (lockObject) {
				UserMonsters = ToWrappedUserMonsters (LoadUserMonster ());
				userMonsterBeforeFilteredCount = UserMonsters.Count;
			}

			InitializeFilter ();
			InitializeSort ();
				

			SetMonsterListCount ();

			CreateCellsToCurrentLayout (() => {
				onFirstCellLoaded ();
			}, () => {
				if (UserMonsters.Count == 0)
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow (
						"確認", "表示できるモン娘がいませんでした。\r\nフィルター条件をご確認ください。", null);

				onAllCellLoaded ();

				// Setting this and starting monitoring only after every cell exists keeps the
				// monitor from indexing into a Cells list that is still being filled.
				initialized = true;
				StartScrollMonitoring ();

			});

		}

		/// <summary>
		/// In Stock mode the count display is turned off; elsewhere it shows the pre-filter count
		/// against the max stock count.
		/// </summary>
		private void SetMonsterListCount ()
		{
			//現在の最大所持数
			var maxStockCount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.maxMonsterStockCount;
			//絞込後のモン娘数
			var userMonsterCount = UserMonsters.Count;

			if (filterMode == FilterMode.Normal)
				totalCellCount = maxStockCount;
			else
				totalCellCount = userMonsterCount;

			if (isForStock)
				monsterListCountController.SetCountOff ();
			else
				//絞込前のモン娘数を表示する
				monsterListCountController.SetCount (
					userMonsterBeforeFilteredCount,
					maxStockCount);
		}



		#region

		private Option<UserMonsterListSortFilterConfig> LoadConfig ()
		{
			return userMonsterListSortFilterConfigService.LoadConfig (GetFilterDetailKind ());
		}

		private void SaveConfig ()
		{
			// Saves under the config slot for the current mode, so modes that share a slot share
			// their saved choices.
			userMonsterListSortFilterConfigService.SaveConfig (GetFilterDetailKind (), currentSortKind, currentFilterKinds, currentSortOrder);
		}

		#endregion

		#region

		/// <summary>
		/// The overlay starts from the current choices, and its change event is routed to
		/// OnChangeSortAndFilter, which saves and rebuilds the list.
		/// </summary>
		public void OnTapSortAndFilter ()
		{
			AudioManager.PlayForSE (SEKey.CommonPositiveTap);
				
			var window = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
				.OpenOverlay<OverlayMonsterListSortFilterWindowController> (overlayMonsterListSortFilterWindowPrefab);
			window.Initialize (GetFilterDetailKind (), currentSortKind, currentFilterKinds, currentSortOrder);

			window.onChangeSortAndFilter += OnChangeSortAndFilter;
		}

		#endregion

		#region Initialize current controller

		/// <summary>
		/// 保存された情報があればそれを、なければ初期値を現在のコントローラーにセットする
		/// </summary>
		private void InitializeCurrentOptionController ()
		{
			// Start values are set first because the GetOrElse arguments below are computed before
			// the call, and computing them reads the current sort controller.
			currentSortOptionController = initSortOptionController;
			currentFilterOptionControllers = initFilterOptionControllers;
			currentSortOrder = MonsterListComparator.Order.Desc;

			var config = LoadConfig ();

			// The overlay window is created only to turn the saved sort and filter kinds into the
			// matching option controllers; those are copied out and the window is destroyed right
			// away.
			var overlayWindow = InstantiateAsChild (overlayMonsterListSortFilterWindowPrefab);
			var overlayWindowController = overlayWindow.GetComponent<OverlayMonsterListSortFilterWindowController> ();
			overlayWindowController.Initialize (
				GetFilterDetailKind (),
				config.Map (c => c.GetSortKind ()).GetOrElse (currentSortKind),
				config.Map (c => c.GetFilterKinds ()).GetOrElse (currentFilterKinds),
				config.Map (c => c.GetSortOrder ()).GetOrElse (currentSortOrder)
			);

			currentSortOptionController = overlayWindowController.GetCurrentSortOptionController ();
			currentFilterOptionControllers = overlayWindowController.GetCurrentFilterOptionControllers ();
			currentSortOrder = overlayWindowController.GetCurrentSortOrder ();

			Destroy (overlayWindow);
		}

		#endregion

		#endregion

		/// <summary>
		/// モン娘リストの表示モードを変更する
		/// </summary>
		public void ChangeFilterMode (FilterMode filterMode)
		{
			this.filterMode = filterMode;
			Reset ();
		}


		#region 絞込み条件とソート順を反映する

		/// <summary>
		/// オーバーレイ表示したソートフィルタ画面でチェックされた条件情報を受け取る
		/// 受け取った情報でセットを再度作り直す
		/// </summary>
		/// <param name="sortOrder">Sort order.</param>
		/// <param name="sortOptionController">Sort option.</param>
		/// <param name="filterOptionControllers">Filter options.</param>
		public void OnChangeSortAndFilter (MonsterListComparator.Order sortOrder, MonsterListSortOptionController sortOptionController, List<MonsterListFilterOptionController> filterOptionControllers)
		{
			// The new choices are stored before SaveConfig because SaveConfig reads them, and
			// before Reset so the rebuild filters and sorts with them.
			currentSortOrder = sortOrder;
			currentSortOptionController = sortOptionController;
			currentFilterOptionControllers = filterOptionControllers;

			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save (MemoryStorageManager.StorageKey.MonsterListSorted, true);
			SaveConfig ();
			Reset ();
		}

		#endregion

		#region Sort

		/// <summary>
		/// ソートをする
		/// </summary>
		private void InitializeSort ()
		{
			lock (lockObject) {
				if (currentSortNameText != null) {
					currentSortNameText.text = currentSortOptionController.GetName ();
				}
				// The sorted result is taken as descending order; ascending is made by reversing
				// the list in place.
				currentSortOptionController.Sort (UserMonsters);

				if (currentSortOrder == MonsterListComparator.Order.Asc)
					UserMonsters.Reverse ();
				else if (currentSortOrder == MonsterListComparator.Order.Desc) {
					// 初期は降順表示のため何もしない
				}
			}

		}

		#endregion

		#region Filter

		private void InitializeFilter ()
		{
			// The current filters are passed to the group in every mode, but in Stock mode no
			// filter is applied and the filter button always shows as inactive.
			monsterListFilterOptionGroupController.SetCurrent (currentFilterOptionControllers);
			{
				if (!isForStock) {
					lock (lockObject) {
						if (filterButtonController != null)
							if (monsterListFilterOptionGroupController.IsFilterActive)
								filterButtonController.SetViewFilterActive ();
							else
								filterButtonController.SetViewFilterNegative ();
						
						UserMonsters = monsterListFilterOptionGroupController.Filter (UserMonsters);
					}
				}
				else {
					lock (lockObject) {
						if (filterButtonController != null)
							filterButtonController.SetViewFilterNegative ();
					}
				}
			}

		}

		#endregion

		#region Load

		/// <summary>
		/// Evolution mode keeps only monsters that have a recipe starting from their monster id;
		/// Date, Quest and Dining all keep Normal-category monsters. An enum value not listed here
		/// throws.
		/// </summary>
		private List<UserMonster> LoadUserMonster ()
		{
			switch (filterMode) {
				case FilterMode.Normal:
					return userMonsterDao.SelectMonsters ();
				case FilterMode.Stock:
					return userMonsterDao.SelectStockMonsters ();
				case FilterMode.Enhancement:
					return userMonsterDao.Select (um => um.monster.GetCategory () != Monster.Category.Evolution);
				case FilterMode.Evolution:
					return userMonsterDao.Select (um => {
						Option<MonsterRecipe> optionMonsterRecipe = monsterRecipeDao.FindByFromMonsterId (um.monster.id);
						return optionMonsterRecipe.IsDefined ();
					});
				case FilterMode.Date:
					return userMonsterDao.Select (um => um.monster.GetCategory () == Monster.Category.Normal);
				case FilterMode.Quest:
					return userMonsterDao.Select (um => um.monster.GetCategory () == Monster.Category.Normal);
				case FilterMode.Dining:
					return userMonsterDao.Select (um => um.monster.GetCategory () == Monster.Category.Normal);
				default:
					throw new InvalidEnumArgumentException ();
			}
		}

		/// <summary>
		/// Pairs each user monster with its parameter record from monsterParameterDao, keeping the
		/// input order.
		/// </summary>
		private List<WrappedUserMonster> ToWrappedUserMonsters (List<UserMonster> userMonsters)
		{
			return userMonsters.Map (m => {
				Option<MonsterParameter> optionMonsterParam = monsterParameterDao.FindBy (m.monster);
				return new WrappedUserMonster (m, optionMonsterParam.GetOrException (null));
			});
		}
		#endregion

		#region

		/// <summary>
		/// レア度や所持数を変化させる処理があり、
		/// その結果見た目が変化するセルの上記情報を更新する処理を別途行う
		/// 個々にアップデートするメソッドをコールすると処理が重いので、一括でする
		/// </summary>
		Coroutine ansyncUpdateCellInfoCoroutine;

		/// <summary>
		/// Stops any earlier pass first, so only one pass walks Cells at a time.
		/// </summary>
		private void AnsyncUpdateCellInfo ()
		{
			if (ansyncUpdateCellInfoCoroutine != null) {
				StopCoroutine (ansyncUpdateCellInfoCoroutine);
			}
			ansyncUpdateCellInfoCoroutine = StartCoroutine (StartAnsyncUpdateCellInfoCoroutine ());
		}

		private IEnumerator StartAnsyncUpdateCellInfoCoroutine ()
		{
			int count = 0;
			foreach (var cell in Cells) {
				cell.UpdateInfo ();
				cell.UpdateMark ();
				count++;
				if (count % updateCellInfoPerFrame == 0)
					yield return new WaitForEndOfFrame ();
			}
		}

		#endregion

		#region Create monster cell grid


		private void CreateCellsToCurrentLayout (Action onFirstCellLoaded, Action onAllLoaded)
		{
			StartCoroutine (CreateCellsToCurrentLayoutCoroutine (onFirstCellLoaded, onAllLoaded));
		}

		private IEnumerator CreateCellsToCurrentLayoutCoroutine (
			Action onFirstCellLoaded,
			Action onAllLoaded)
		{
			// The one-frame wait lets the load indicator appear before the heavy work starts.
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator (GetCustomIndicatorColor ());
			yield return new WaitForEndOfFrame ();
			// Works on an array copy, so later changes to the UserMonsters list do not change the
			// monsters this loop is walking.
			var _monsters = UserMonsters.ToArray ();

			// Remembers the selected monster's id, with -1 for none, so CurrentCell can be pointed
			// at the new cell for the same monster.
			long tempCurrentUserMonsterId = -1;
			if (CurrentCell != null)
				tempCurrentUserMonsterId = CurrentCell.WrappedUserMonster.UserMonster.id;

			foreach (Transform child in monsterCellGridObject.transform)
				Destroy (child.gameObject);

				
			lock (lockObject) {
				AllCellsLoaded = false;
				Cells = new List<UserMonsterCellController> (_monsters.Length);
			}
			int count = 0;
			bool firstLoaded = false;
			foreach (var monster in _monsters) {
				var cell = Instantiate (gridCellPrefab);
				var controller = cell.GetComponent<UserMonsterCellController> ();

				ApplyCurrentInfoType (controller);
				// 保護マーク
				controller.MarkableProtect = MarkableProtect;
				// 好きマーク
				controller.MarkableFavorite = MarkableFavorite;
				controller.DetailOperableEnable = DetailOperableEnable;
				controller.DetailEnable = true;

				// Cell taps go through OnCellTap to the onCellTap callback given to Initialize.
				controller.onTap += OnCellTap;

				controller.SetMonster (monster);
				controller.AnSyncImageLoad = true;
				cell.transform.SetParent (monsterCellGridObject.transform, false);

				lock (lockObject) {
					if (tempCurrentUserMonsterId == controller.WrappedUserMonster.UserMonster.id)
						CurrentCell = controller;

					Cells.Add (controller);
				}

				// Fires once, after the first cell is added; with no monsters it never fires.
				if (!firstLoaded) {
					firstLoaded = true;
					onFirstCellLoaded ();
				}

				count++;
				if (count % loadPerFrame == 0)
					yield return new WaitForEndOfFrame ();
			}

			// Empty cells are added after all monster cells so they sit at the end of the grid.
			AddEmptyCells ();

			AllCellsLoaded = true;

			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator ();


			// Refreshes info and marks in the background after every cell exists, spread over
			// frames.
			AnsyncUpdateCellInfo ();

			onAllLoaded ();
		
		}

		private void OnCellTap (UserMonsterCellController cell)
		{
			onCellTap (cell);
		}

		#endregion

		/// <summary>
		/// Date mode always shows level and Stock mode always shows count and rarity; in other
		/// modes the info follows the sort kind, with level or rarity for sort kinds other than
		/// Level and Rarity.
		/// </summary>
		private void ApplyCurrentInfoType (UserMonsterCellController cellController)
		{

			if (isForDate)
				cellController.InfoType = UserMonsterCellController.Info.Level;
			else if (isForStock)
				cellController.InfoType = UserMonsterCellController.Info.CountAndRarity;
			else {
				switch (currentSortOptionController.GetKind ()) {

					case MonsterListSortOptionController.Kind.Level:
						cellController.InfoType = UserMonsterCellController.Info.Level;
						break;
					case MonsterListSortOptionController.Kind.Rarity:
						cellController.InfoType = UserMonsterCellController.Info.Rarity;
						break;
					default:
						cellController.InfoType = UserMonsterCellController.Info.LevelOrRarity;
						break;
				}
			}
		}

		#region Empty monster cell

		/// <summary>
		/// Empty slots are max stock minus shown monsters, never below zero: max 100 with 80 shown
		/// gives 20 empty cells, then 5 stock-extension cells. The lists are created in every mode
		/// so ResetEmptyCells can use them, but cells are added only in Normal mode with an
		/// empty-cell prefab.
		/// </summary>
		private void AddEmptyCells ()
		{
			var monsterCellsCount = Math.Max (ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.maxMonsterStockCount - UserMonsters.Count, 0);
			var createCellCount = 5;
			lock (lockObject) {
				emptyCellInstances = new List<GameObject> (monsterCellsCount);
				stockAddCellInstances = new List<GameObject> (createCellCount);
			}

			if (emptyCellPrefab != null && filterMode == FilterMode.Normal) {
				for (var i = 0; i < monsterCellsCount; i++) {
					var cell = Instantiate (emptyCellPrefab);
					cell.transform.SetParent (monsterCellGridObject.transform, false);
					lock (lockObject) {
						emptyCellInstances.Add (cell);
					}
				}

				// 所持可能キャラクター増量セル
				for (var i = 0; i < createCellCount; i++) {
					var cell = Instantiate (stockAddCellPrefab);
					var button = cell.GetComponent<Button> ();
					button.onClick.AddListener (() => ExtendMaxMonsterStock ());
					cell.transform.SetParent (monsterCellGridObject.transform, false);
					lock (lockObject) {
						stockAddCellInstances.Add (cell);
					}
				}

			}
		}


		/// <summary>
		/// Destroys the old extension cells, appends the given number of empty cells, then appends
		/// 5 new extension cells so they stay after the empty cells. The count display is refreshed
		/// because the max stock count has changed.
		/// </summary>
		private void ResetEmptyCells (int addEmptyCellCount)
		{
			foreach (var cell in stockAddCellInstances) {
				Destroy (cell);
			}
			var createCellCount = 5;

			lock (lockObject) {
				stockAddCellInstances = new List<GameObject> (createCellCount);
			}

			if (emptyCellPrefab != null && filterMode == FilterMode.Normal) {
				for (var i = 0; i < addEmptyCellCount; i++) {
					var cell = Instantiate (emptyCellPrefab);
					cell.transform.SetParent (monsterCellGridObject.transform, false);
					lock (lockObject) {
						emptyCellInstances.Add (cell);
					}
				}

				// 所持可能キャラクター増量セル
				for (var i = 0; i < createCellCount; i++) {
					var cell = Instantiate (stockAddCellPrefab);
					var button = cell.GetComponent<Button> ();
					button.onClick.AddListener (() => ExtendMaxMonsterStock ());
					cell.transform.SetParent (monsterCellGridObject.transform, false);
					lock (lockObject) {
						stockAddCellInstances.Add (cell);
					}
				}
				SetMonsterListCount ();
			}
		}



		/// <summary>
		/// Refuses at once when the max stock count is at or above the configured limit. The
		/// message shows owned stone ({0}), required stone ({1}), and current ({2}) and extended
		/// ({3}) slot counts.
		/// </summary>
		private void ExtendMaxMonsterStock ()
		{
			var user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
			var config = configurationDao.LoadOrException (null);

			var stone = config.extendMaxMonsterStockStone;
			var userStone = user.wallet.GetTotal();
			var maxMonsterStockCount = user.maxMonsterStockCount;

			if (maxMonsterStockCount >= config.limitMaxMonsterStock) {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow (
					PopupWindowStyle.NormalWithMiddleCenter,
					"確認", "これ以上拡張できません", null);
				return;
			}


			string extensionText = string.Format (
				                       "魔鉱石を使ってキャラクター枠を拡張しますか？\n\nキャラクター枠：{2} → {3}\n\n所持魔鉱石：{0}\n必要魔鉱石：{1}\n",
				                       userStone, stone, maxMonsterStockCount, maxMonsterStockCount + config.extendMaxMonsterStockCount);

			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenConfirmPopupWindow (
				PopupWindowStyle.NormalWithMiddleCenter,
				"確認", extensionText,
				() => {
					// Compares the stone amounts read when the confirm window was opened.
					if (stone > userStone) {
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow (
							PopupWindowStyle.NormalWithMiddleCenter,
							"確認", "魔鉱石が足りません", null);
						return;
					}

					// On success the extend service returns the user before and after; closing the
					// finished dialog adds one empty cell per new slot, so going from 100 to 110
					// adds 10.
					userMaxMonsterStockExtendService.Extend ((beforeUser, afterUser) => {
						var extensionFinishedText = string.Format ("拡張しました\n\n{0} → {1}", beforeUser.maxMonsterStockCount, afterUser.maxMonsterStockCount);

						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow (
							PopupWindowStyle.NormalWithMiddleCenter,
							"完了",
							extensionFinishedText,
							() => {
								// ここでリストを追加
								ResetEmptyCells (afterUser.maxMonsterStockCount - beforeUser.maxMonsterStockCount);
							}
						);
					});
				}, null, true
			);


		}


		#endregion


		#region Indicator

		/// <summary>
		/// Black at 20% opacity, used behind the load indicator while cells are built.
		/// </summary>
		private UnityEngine.Color GetCustomIndicatorColor ()
		{
			var color = new Color ();
			color.r = 0.0f;
			color.g = 0.0f;
			color.b = 0.0f;
			color.a = 0.2f;
			return color;
		}

		#endregion

		/// <summary>
		/// Normal and Stock both map to Default, so these two modes read and write the same saved
		/// sort and filter config.
		/// </summary>
		private UserMonsterListSortFilterConfig.DetailKind GetFilterDetailKind ()
		{
			switch (filterMode) {
				case FilterMode.Date:
					return UserMonsterListSortFilterConfig.DetailKind.Date;
				case FilterMode.Dining:
					return UserMonsterListSortFilterConfig.DetailKind.Dining;
				case FilterMode.Enhancement:
					return UserMonsterListSortFilterConfig.DetailKind.Enhancement;
				case FilterMode.Evolution:
					return UserMonsterListSortFilterConfig.DetailKind.Evolution;
				case FilterMode.Normal:
					return UserMonsterListSortFilterConfig.DetailKind.Default;
				case FilterMode.Quest:
					return UserMonsterListSortFilterConfig.DetailKind.Quest;
				case FilterMode.Stock:
					return UserMonsterListSortFilterConfig.DetailKind.Default;
				default:
					return UserMonsterListSortFilterConfig.DetailKind.Default;
			}
		}
	}
}
