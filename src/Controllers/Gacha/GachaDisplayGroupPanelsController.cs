/*
 * Builds a vertically swiped list of banner panels from a gacha result and keeps a row of page
 * indicator images in step with the swiper. Initialize groups gachas by display group, pairs each
 * display-group banner with its banner entity, instantiates a panel prefab chosen by the group's
 * gacha count and initializes it. InitializeSwiper then adds the panels as cells, restores the
 * drawn banner's position and starts a polling coroutine. Panels disable swiping while their
 * line-up window is open, and LockSwipe and UnLockSwipe let callers do the same, with a short
 * delay on unlock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;
using Selririx.Framework;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Swipe;
using UniRx;
using Entities = Selririx.Moefan.Models.Entities;


namespace Selririx.Moefan.Controllers.Gacha
{
	using GachaResult = Selririx.Moefan.Models.Entities.GachaResult;
	public class GachaDisplayGroupPanelsController : SelririxMonoBehaviour
	{
		public GameObject gachaDisplayGroupPanelPrefabForSingle;
		public GameObject gachaDisplayGroupPanelPrefabForDouble;
		public GameObject gachaDisplayGroupPanelPrefabForPaidStone;

		public VerticalSwiper verticalSwiper;

		public GameObject countAreaObject;
		public Sprite currentGachaSprite;
		public Sprite otherGachaSprite;

		private List<GachaDisplayGroupPanelController> gachaDisplayGroupPanelControllerList;
		private List<GameObject> countAreaGameObjects;

		private Coroutine unLockSwipeCoroutine;

		public void Initialize(
			GachaResult gachaResult,
			Action<Entities.Gacha, Entities.Banner> onExecGacha
		) {
			gachaDisplayGroupPanelControllerList = new List<GachaDisplayGroupPanelController>();

			var groupedGachas = GroupByDisplayGroup(gachaResult.gachas);

			// Display-group banners whose bannerId matches no banner are dropped, and a group with
			// no gachas in the result makes no panel.
			gachaResult.gachaDisplayGroupBanners.Map(l => {
				var banner = gachaResult.banners.FindOption(b => b.id == l.bannerId);
				return Tuple.Create(l, banner);
			}).Filter(l => l.Item2.IsDefined()).Map(l => {
				return Tuple.Create(l.Item1, l.Item2.Get());
			}).ForEach(b => {
				var displayGroupBanner = b.Item1;
				var banner = b.Item2;

				var groupedGacha = groupedGachas.FindOption(g => g.Item1 == displayGroupBanner.displayGroup);
				if (groupedGacha.IsDefined()) {
					var gachaTuple = groupedGacha.Get();

					// A group of 1, 2 or 3 gachas selects the single, double or paid-stone prefab;
					// any other count returns null and the group is skipped.
					var panelPrefab = SelectDisplayGroupPanelPrefab(gachaTuple.Item2.Count);
					if (panelPrefab == null) {
						return;
					}
					var panelObject = InstantiateAsChild(panelPrefab);
					var panel = panelObject.GetComponent<GachaDisplayGroupPanelController>();
					// The line-up callbacks turn swiper control off while that window is open and
					// back on when it closes.
					panel.Initialize(displayGroupBanner.displayGroup, gachaTuple.Item2, banner, onExecGacha, () => verticalSwiper.ControlEnabled = false, () => verticalSwiper.ControlEnabled = true, gachaResult.displayTime, displayGroupBanner.countdownVisibility);
					gachaDisplayGroupPanelControllerList.Add(panel);
				}
			});

			InitializeSwiper();
		}

		private GameObject SelectDisplayGroupPanelPrefab(int gachaCount) {
			if (gachaCount == 1) {
				return gachaDisplayGroupPanelPrefabForSingle;
			}
			else if (gachaCount == 2) {
				return gachaDisplayGroupPanelPrefabForDouble;
			}
			else if (gachaCount == 3) {
				return gachaDisplayGroupPanelPrefabForPaidStone;
			}
			return null;
		}

		private void InitializeSwiper() {
			// With no panels, the swiper is neither filled nor initialized, and no indicator
			// polling starts.
			if (gachaDisplayGroupPanelControllerList.IsEmpty()) {
				return;
			}

			gachaDisplayGroupPanelControllerList.ForEach(gachaDisplayGroupPanelController => {
				var cell = gachaDisplayGroupPanelController.GetComponent<SwiperCell>();
				verticalSwiper.AddChild(cell);
			});

			// When the stored drawing banner id matches a panel, the swiper starts at that panel's
			// index; otherwise it keeps its own start position.
			var drawingBannerIdOption = MemoryStorageManager.Instance.PopLoad<long>(MemoryStorageManager.StorageKey.DrawingGachaBanner);
			if (drawingBannerIdOption.IsDefined()) {
				var drewGachaBannerId = drawingBannerIdOption.Get();
				Debug.Log("----------------- drewGachaBannerId : " + drewGachaBannerId);

				var index = gachaDisplayGroupPanelControllerList.FindIndex(g => g.GetBannerId() == drewGachaBannerId);
				Debug.Log("----------------- drewGachaBannerId index : " + index);
				if (index >= 0) {
					verticalSwiper.startValue = index;
					verticalSwiper.currentValue = index;
				}
			}

			verticalSwiper.OnChange = (before, after) => {
				Debug.Log("CALL verticalSwiper.OnChange");
				UpdateCountArea();
			};

			verticalSwiper.ControlEnabled = true;
			verticalSwiper.Initialize();

			StartCoroutine(CheckCurrentGachaIndex());
		}

		/// <summary>
		/// Refreshes the indicators every half second for as long as the coroutine runs, in
		/// addition to the refresh on OnChange.
		/// </summary>
		private IEnumerator CheckCurrentGachaIndex() {
			while (true) {
				UpdateCountArea();
				yield return new WaitForSeconds(0.5f);
			}
		}

		private void UpdateCountArea() {
			var maxCount = verticalSwiper.MaxCount;
			var currentIndex = verticalSwiper.CurrentIndex;

			// The first call creates one image per swiper position from MaxCount at that moment,
			// and later calls only change the sprites of those images, so the count stays fixed;
			// for example, MaxCount 3 with CurrentIndex 1 gives other, current, other.
			if (countAreaGameObjects == null) {
				countAreaGameObjects = new List<GameObject>();
				for (int i = 0; i < maxCount; i++) {
					var countAreaObject = new GameObject();
					countAreaObject.transform.SetParent(this.countAreaObject.transform, false);
					var countAreaImage = countAreaObject.AddComponent<Image>();
					if (i == currentIndex) {
						countAreaImage.overrideSprite = currentGachaSprite;
					}else {
						countAreaImage.overrideSprite = otherGachaSprite;
					}

					countAreaGameObjects.Add(countAreaObject);
				}
			}
			else {
				for (int i = 0; i < countAreaGameObjects.Count; i++) {
					var countAreaObject = countAreaGameObjects[i];
					var countAreaImage = countAreaObject.GetComponent<Image>();
					if (i == currentIndex) {
						countAreaImage.overrideSprite = currentGachaSprite;
					}else {
						countAreaImage.overrideSprite = otherGachaSprite;
					}
				}
			}
		}

		/// <summary>
		/// Initialize must have produced at least one panel.
		/// </summary>
		public GachaDisplayGroupPanelController GetFirstDisplayGroupPanel() {
			return gachaDisplayGroupPanelControllerList.First();
		}

		/// <summary>
		/// Each entry pairs a distinct displayGroup with every gacha that carries it; for example,
		/// gachas in groups A, B, A give A with two gachas and B with one.
		/// </summary>
		private List<Tuple<string, List<Entities.Gacha>>> GroupByDisplayGroup(List<Entities.Gacha> gachas) {
			var displayGroups = gachas.Map(l => {
				return l.displayGroup;
			}).Distinct().ToList();

			return displayGroups.Map(displayGroup => {
				return Tuple.Create(displayGroup, gachas.Filter(gacha => gacha.displayGroup == displayGroup));
			});
		}

		/// <summary>
		/// Stopping a pending delayed unlock keeps it from re-enabling swiping after this lock.
		/// </summary>
		public void LockSwipe() {
			if (unLockSwipeCoroutine != null) {
				StopCoroutine(unLockSwipeCoroutine);
			}
			verticalSwiper.ControlEnabled = false;
		}

		public void UnLockSwipe() {
			unLockSwipeCoroutine = StartCoroutine(LazyUnLockSwipe());
		}

		/// <summary>
		/// Clearing the handle after enabling lets LockSwipe skip StopCoroutine once the unlock has
		/// finished.
		/// </summary>
		private IEnumerator LazyUnLockSwipe() {
			yield return new WaitForSeconds(0.2f);
			verticalSwiper.ControlEnabled = true;
			unLockSwipeCoroutine = null;
		}
	}
}
