/*
 * Drives the album screen, which lists monsters and lets only owned ones be opened. On start it
 * sets the menu layout, may launch the album sub-tutorial, then restores the saved filter by
 * briefly instantiating the sort/filter overlay prefab, taking the filter option controllers it
 * builds, handing them to the list controller and destroying the instance. Loading the list raises
 * a render callback that fills the owned and race counters, registers the Android back key and
 * warns when nothing matches. Tapping an owned cell opens one detail overlay at a time, and
 * changing filters saves them and reloads the list. Sorting is always fixed to element kind,
 * ascending.
 */
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;
using UnityEngine;
using Selririx.Moefan.Controllers.Common.MonsterCell.Detail;
using UnityEngine.UI;
using Selririx.Moefan.Services;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Controllers.MonsterList;
using Selririx.Moefan.Controllers.Common;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Controllers.MonsterList.Filter;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Tutorial.SubTutorial.Album;
using UniRx;
using JsonFx.Json;

namespace Selririx.Moefan.Controllers.Album {
	public class AlbumMonsterCatalogController : SelririxMonoBehaviour
	{
        /*** FIELD ***/

        private object lockObject = new object();

        /// <summary>
        /// Renders the cells; its CellEntities and got count feed the counters and the tap lookup
        /// here.
        /// </summary>
        public FilterAlbumMonsterListController listController;

        public Text gotCount;
        public Text myWifeRaceCount;

        /// <summary>
        /// True while a detail window is open or being opened, so a second tap cannot open another.
        /// </summary>
        private bool opened = false;

        public GameObject monsterDetailWindowPrefab;

        private UserMonsterListSortFilterConfigService userMonsterListSortFilterConfigService;

        public GameObject overlayMonsterListSortFilterWindowPrefab;

        /// <summary>
        /// Default filter options, used only when no album config has been saved.
        /// </summary>
        public List<MonsterListFilterOptionController> initFilterOptionControllers;
        public MonsterListFilterOptionGroupController monsterListFilterOptionGroupController;

        public SubTutorialAlbumController subTutorialAlbumController;
        private UserMonsterListFilterButtonController userMonsterListFilterButtonController;

        /*** getter ***/
        private List<MonsterListFilterOptionController> currentFilterOptionControllers;

        /// <summary>
        /// Kinds of the active filter options; it reads currentFilterOptionControllers, so that
        /// list must be assigned before this is used.
        /// </summary>
        private List<MonsterListFilterOptionController.Kind> currentFilterKinds
        {
            get {
                return currentFilterOptionControllers.Map(c => {
                    return c.GetKind();
                });
            }
        }

        /*** METHOD ***/

        void Start()
        {
            GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.MonsterList);

            var subTutorialStatusDao = new SubTutorialStatusDao();
            // Runs before Initialize, so the tutorial starts before the list is loaded.
            if (!subTutorialStatusDao.LoadOrNew().finishedAlbum)
            {
                subTutorialAlbumController.StartSubTutorial();
            }

            Initialize();
        }

        public void Initialize() {
            // Must come before the overlay call below: currentFilterKinds reads this list as the
            // fallback when no config is saved.
            currentFilterOptionControllers = initFilterOptionControllers;

            userMonsterListSortFilterConfigService = new UserMonsterListSortFilterConfigService(
                new UserMonsterListSortFilterConfigDao()
            );

            // 初期値取得
            var config = LoadConfig();

            // The overlay is instantiated only to turn filter kinds into option controllers and is
            // destroyed once they have been read.
            var prefab = InstantiateAsChild(overlayMonsterListSortFilterWindowPrefab) as GameObject;


            var overlay = prefab.GetComponent<OverlayMonsterListSortFilterWindowController>();
            // Saved filter kinds win; with none saved, the defaults' kinds are passed. Sort kind
            // and order are the same fixed values SaveConfig writes.
            overlay.Initialize(
                UserMonsterListSortFilterConfig.DetailKind.Album,
                MonsterListSortOptionController.Kind.Element,
                config.Map(c => c.GetFilterKinds()).GetOrElse(currentFilterKinds),
                MonsterListComparator.Order.Asc
            );
            // Replaces the defaults with the controllers the overlay built for the chosen kinds.
            currentFilterOptionControllers = overlay.GetCurrentFilterOptionControllers();

            listController.SetCurrentFilterOptionControllers(currentFilterOptionControllers);
            // Unity's Destroy takes effect at the end of the frame, after the controllers were
            // handed to the list.
            Destroy(prefab);
            
            StartLoading();
        }

        /// <summary>
        /// 設定を読み込みます。
        /// </summary>
        private Option<UserMonsterListSortFilterConfig> LoadConfig()
        {
            return userMonsterListSortFilterConfigService.LoadConfig(
                UserMonsterListSortFilterConfig.DetailKind.Album
            );
        }

        /// <summary>
        /// Both list events are subscribed before Load so the first render is caught; they stay
        /// attached, so later loads from Reset reuse them.
        /// </summary>
        private void StartLoading() {

            listController.OnCellTap += OnCellTap;
            listController.OnFinishRender += delegate {
                ShowRace();

                // Androidバックキー空白対応
                // 画面は常に一つのため、戻る処理を使いまわす
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(
                    () => OnTapReturnButton()
                );

                // An empty list after rendering means the filter matched nothing, so a dialog asks
                // the user to check the filter settings.
                if (listController.CellEntities.Count == 0) {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow(
                        "確認", "表示できるモン娘がいませんでした。\r\nフィルター条件をご確認ください。", null
                    );
                }
            };

            listController.Load();
        }

        private void ShowRace() {
            // The got count comes from the list controller, the race count from the stored album
            // info.
            gotCount.text = "{0}".Formats(listController.GetGotCount());

            var dao = new AlbumInfoDao();
            var info = dao.LoadOrException();

            myWifeRaceCount.text = "{0}".Formats(info.myWifeRaceCount);
        }

        public void OnCellTap(AlbumMonsterCellController cellController) {
            // Ignore taps while a detail window is open.
            if (opened) {
                return;
            }
            opened = true;
            // Looks up the rendered entry (the second tuple item) whose monster id equals the
            // tapped cell's user monster id.
            var mayAlbum = listController.CellEntities.Map(entity => entity.Item2)
                .Filter(l => l.monster.id == cellController.WrappedUserMonster.UserMonster.id)
                .FirstOption();

            if (mayAlbum.IsDefined()) {
                var detailController = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                    .OpenOverlay<UserMonsterDetailWindowController>(monsterDetailWindowPrefab);
                // The flag clears only when the detail window closes.
                detailController.onCloseListener += delegate {
                    opened = false;
                };
                detailController.SetMonster(cellController.WrappedUserMonster, true, false);
            } else {
                // No match: clear the flag at once so later taps still work.
                opened = false;
            }
        }

        /// <summary>
        /// ソート・絞込するボタンがタップされた時に実行されます。
        /// </summary>
        public void OnTapSortAndFilter()
        {
            AudioManager.PlayForSE(SEKey.CommonPositiveTap);
            // ソートと絞込の画面を表示
            var overlay = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<OverlayMonsterListSortFilterWindowController>(
                overlayMonsterListSortFilterWindowPrefab
            );
            // Opens with the current filter kinds preselected; the sort stays element ascending.
            overlay.Initialize(
                UserMonsterListSortFilterConfig.DetailKind.Album,
                MonsterListSortOptionController.Kind.Element,
                currentFilterKinds,
                MonsterListComparator.Order.Asc
            );
            // Each call opens a new overlay, so one handler is attached per overlay.
            overlay.onChangeSortAndFilter += OnChangeSortAndFilter;
        }

        /// <summary>
        /// ソートと絞込の変更があった時に実行されます。
        /// </summary>
        /// <param name="sortOrder"></param>
        /// <param name="sortOptionController"></param>
        /// <param name="filterOptionControllers"></param>
        public void OnChangeSortAndFilter(MonsterListComparator.Order sortOrder, MonsterListSortOptionController sortOptionController, List<MonsterListFilterOptionController> filterOptionControllers)
        {
            // sortOrder and sortOptionController are not used; only the filters are kept, saved
            // and applied. SaveConfig reads currentFilterKinds, which is why this field is
            // assigned first.
            this.currentFilterOptionControllers = filterOptionControllers;
            listController.SetCurrentFilterOptionControllers(filterOptionControllers);
            SaveConfig();
            Reset();
        }

        /// <summary>
        /// 設定を保存します。
        /// </summary>
        private void SaveConfig() {
            // Stored under the Album kind that LoadConfig reads, so Initialize restores these
            // filters next time.
            userMonsterListSortFilterConfigService.SaveConfig(
                UserMonsterListSortFilterConfig.DetailKind.Album,
                MonsterListSortOptionController.Kind.Element,
                currentFilterKinds,
                MonsterListComparator.Order.Asc
            );
        }

        /// <summary>
        /// 現在保持してるソートと絞込でリストを生成しなおす
        /// </summary>
        public void Reset() {
            // Reloads with the controllers last given to SetCurrentFilterOptionControllers; the
            // OnFinishRender handler from StartLoading still applies.
            listController.Load();
        }

        public void OnTapReturnButton() {
            // Also registered as the Android back key action, so both leave for the Home scene.
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Home);
        }
	}

    public class AlbumMonsterCellController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Set only through SetMonster; LoadImage and the catalog's tap lookup read it.
        /// </summary>
        public WrappedUserMonster WrappedUserMonster { get; private set; }
        /// <summary>
        /// Gates taps, long taps and icon loading.
        /// </summary>
        public bool IsOwned { get; set; }

        public Image iconImage;
        public Image checkImage;
        public GameObject notOwnedObject;
        private bool isSelected = false;
        /// <summary>
        /// Cached so SetImageActive(true) can restore the icon after it was hidden.
        /// </summary>
        private Sprite iconSprite;

        public System.Action<AlbumMonsterCellController> onCellTap;
        public System.Action<AlbumMonsterCellController> onCellLongTap;

        private bool imageActive = true;

        public void OnCellTap() {
            // Unowned cells fire no callback and play no sound; the sound plays after the callback
            // returns.
            if (onCellTap != null && IsOwned) {
                onCellTap(this);
                AudioManager.PlayForSE(SEKey.CommonPositiveTap);
            }
        }

        public void OnCellLongTap() {
            if (onCellLongTap != null && IsOwned) {
                onCellLongTap(this);
                AudioManager.PlayForSE(SEKey.CommonPositiveTap);
            }
        }

        public void SetMonster(WrappedUserMonster wrappedUserMonster) {
            this.WrappedUserMonster = wrappedUserMonster;
        }

        public void LoadImage() {
            if (IsOwned) {
                var battleImageId = WrappedUserMonster.Monster.GetBattleImageId();
                // The icon loads asynchronously; notOwnedObject is left as it is until the sprite
                // arrives.
                ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.AnSyncReadIconImage(battleImageId, sprite => {
                    // Unity's overloaded null check skips the update if the cell was destroyed
                    // before loading finished.
                    if (this != null) {
                        iconSprite = sprite;
                        notOwnedObject.SetActive(false);
                        iconImage.overrideSprite = sprite;
                    }
                });
            } else {
                // Not owned: show the not-owned overlay and load no icon.
                notOwnedObject.SetActive(true);
            }
        }

        public void SetImageActive(bool active) {
            imageActive = active;
            // A null sprite clears the override; if no icon has loaded yet, activating also sets
            // null.
            if (iconImage != null) {
                if (active) {
                    iconImage.overrideSprite = iconSprite;
                } else {
                    iconImage.overrideSprite = null;
                }
            }
        }

        public void SetSelected(bool selected) {
            if (checkImage != null) {
                checkImage.enabled = selected;
            }
        }
    }
}
