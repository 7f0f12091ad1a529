/*
 * Keeps the sort sheet's chosen sort kind and sort order, and shows that choice on its buttons. A
 * click on a sheet button or a sort-order button writes that button's value into one of two
 * reactive properties. A subscription on each property then switches every button in that group
 * off and turns the matching one on. Initialize sets both properties from given values, and the
 * two GetActive methods read the selected buttons back out. Until Initialize runs, the kind is
 * Level and the order is Desc.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using UniRx;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Controllers.MonsterList;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class OverlayMonsterListSortFilterWindowSortSheetController
		: OverlayMonsterListSortFilterWindowSheetController {
	
		[SerializeField]
		private List<OverlayMonsterListWindowSortSheetButtonController>
			sheetButtonControllers;

		[SerializeField]
		private List<OverlayMonsterListSortOrderButtonController>
			sortOrderButtonControllers;

		// --

		private ReactiveProperty<MonsterListSortOptionController.Kind>
			currentSortKind =
				new ReactiveProperty<MonsterListSortOptionController.Kind>(
						MonsterListSortOptionController.Kind.Level
				);

		/// <summary>
		/// Together with currentSortKind, this holds the whole current selection, and the buttons
		/// only mirror these two values.
		/// </summary>
		private ReactiveProperty<MonsterListComparator.Order>
			currentSortOrder =
				new ReactiveProperty<MonsterListComparator.Order>(
						MonsterListComparator.Order.Desc
				);

		// --

		void Start() {
			sheetButtonControllers.ForEach(c =>
				c.Button
					.OnClickAsObservable()
					.Subscribe(_ => {
						currentSortKind.Value = c.SortKind;
						PlayButtonSE();	// ボタンのSEはトリガーする場所で異なる
					})
			);

			sortOrderButtonControllers.ForEach(c =>
				c.Button
					.OnClickAsObservable()
					.Subscribe(_ => {
						currentSortOrder.Value = c.SortOrder;
						PlayButtonSE();	// ボタンのSEはトリガーする場所で異なる
					})
			);

			// 現在のソート順の変更を受けてボタンの制御

			currentSortKind
				.DistinctUntilChanged()
				.Subscribe(v => {
						// Turning all buttons off before turning on the match leaves at most one
						// sheet button on. A ReactiveProperty pushes its current value to each new
						// subscriber, so this block also runs once in Start with whatever value is
						// already set.
						TurnOffSheetButtonControllers();
						TurnOnSheetButtonController(v);
					}
				);

			currentSortOrder
				.DistinctUntilChanged()
				.Subscribe(v => {
						TurnOffSortOrderControllers();
						TurnOnSortOrderButtonController(v);
					}
				);

			// アニメーション

			isActive
				.DistinctUntilChanged()
				.Subscribe(v => Show(v));
		}

		/// <summary>
		/// A value with no matching button falls back to the first button in the list, so after
		/// this call each property names an existing button. Both lists need at least one entry for
		/// the fallback to work.
		/// </summary>
		public void Initialize(
				MonsterListSortOptionController.Kind sortKind,
				MonsterListComparator.Order sortOrder) {
			if (sheetButtonControllers.Exists(c => c.SortKind == sortKind)) {
				currentSortKind.Value = sortKind;
			} else {
				currentSortKind.Value = sheetButtonControllers[0].SortKind;
			}

			if (sortOrderButtonControllers.Exists(c => c.SortOrder == sortOrder)) {
				currentSortOrder.Value = sortOrder;
			} else {
				currentSortOrder.Value = sortOrderButtonControllers[0].SortOrder;
			}
		}

		public OverlayMonsterListWindowSortSheetButtonController
			GetActiveSheetButtonController() {
			return sheetButtonControllers
						.FindOption(c => c.SortKind == currentSortKind.Value)
						.Get();
		}

		public OverlayMonsterListSortOrderButtonController
			GetActiveSortOrderButtonController() {
			return sortOrderButtonControllers
						.FindOption(c => c.SortOrder == currentSortOrder.Value)
						.Get();
		}

		// --

		private void TurnOffSheetButtonControllers() {
			sheetButtonControllers.ForEach(c =>
				c.IsOn = false
			);
		}

		private void TurnOnSheetButtonController(MonsterListSortOptionController.Kind sortKind) {
			sheetButtonControllers
				.FindOption(c => c.SortKind == sortKind)
				.ForEach(c => c.IsOn = true);
		}

		private void TurnOffSortOrderControllers() {
			sortOrderButtonControllers.ForEach(c =>
				c.IsOn = false
			);
		}

		private void TurnOnSortOrderButtonController(MonsterListComparator.Order sortOrder) {
			sortOrderButtonControllers
				.FindOption(c => c.SortOrder == sortOrder)
				.ForEach(c => c.IsOn = true);
		}
	}
}
