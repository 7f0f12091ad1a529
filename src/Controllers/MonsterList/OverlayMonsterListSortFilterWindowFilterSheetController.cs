/*
 * Manages the filter sheet's option buttons and its clear button. Clicking an option flips its own
 * on state, refreshes the clear button and plays a positive or negative sound; the clear button
 * turns every option off. The clear button is interactable only while the sheet is active and at
 * least one option is on, and its visibility follows IsSelectClearButtonActive. Initialize resets
 * all options, then switches on those matching the given kinds, which
 * GetActiveSheetButtonControllers later reads back.
 */
using Selririx.Moefan.Controllers.MonsterList.Filter;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList
{
    public class OverlayMonsterListSortFilterWindowFilterSheetController : OverlayMonsterListSortFilterWindowSheetController
    {
		[SerializeField] private List<OverlayMonsterListWindowFilterSheetButtonController> sheetButtonControllers =
			new List<OverlayMonsterListWindowFilterSheetButtonController>();
		[SerializeField] private Button selectClearButton = null;
		private ReactiveProperty<bool> isSelectClearButtonActive = new ReactiveProperty<bool> (true);

		public bool IsSelectClearButtonActive
		{
			get { return isSelectClearButtonActive.Value; }
			set { isSelectClearButtonActive.Value = value; }
		}

		/// <summary>
		/// An active sheet with two options on gives an interactable clear button; the same sheet
		/// inactive, or with all options off, gives a disabled one.
		/// </summary>
		private void UpdateClearButtonState()
		{
			if (IsActive) {
				bool on = false;
				foreach (var c in sheetButtonControllers) {
					if (c.IsOn) {
						on = true;
						break;
					}
				}
				selectClearButton.interactable = on;
			} else {
				selectClearButton.interactable = false;
			}
		}

		private void Start()
        {
            sheetButtonControllers.ForEach(c =>
            {
                c.Button.OnClickAsObservable().Subscribe(_ =>
                {
                    c.IsOn = !c.IsOn;
                    UpdateClearButtonState();
                    PlayButtonSE(c.IsOn);
                });
            });

            selectClearButton.OnClickAsObservable().Subscribe(_ => {
                PlayButtonSE(false);
				TurnOffSheetButtonControllers();
            });

            // Uses the inherited isActive stream, so showing or hiding the sheet also re-checks
            // the clear button.
            isActive.DistinctUntilChanged().Subscribe(v =>
            {
                Show(v);
                UpdateClearButtonState();
            });

            isSelectClearButtonActive.DistinctUntilChanged().Subscribe(v => {
                selectClearButton.gameObject.SetActive(v);
            });
        }

        public void Initialize(List<MonsterListFilterOptionController.Kind> filterKinds)
        {
            TurnOffSheetButtonControllers();
            filterKinds.ForEach(filterKind =>
            {
                TurnOnSheetButtonController(filterKind);
            });
        }

        public List<OverlayMonsterListWindowFilterSheetButtonController> GetActiveSheetButtonControllers()
        {
            return sheetButtonControllers.Filter(c => c.IsOn);
        }

		private void TurnOffSheetButtonControllers()
        {
			sheetButtonControllers.ForEach(c =>
			{
				c.IsOn = false;
			});
            UpdateClearButtonState();
        }

        /// <summary>
        /// Switching options on here does not refresh the clear button, which keeps the state set
        /// by the preceding reset until the next activity change, click or clear.
        /// </summary>
        private void TurnOnSheetButtonController(MonsterListFilterOptionController.Kind filterKind)
        {
            // 対象のフィルターのオプションをONにする
			sheetButtonControllers.FindOption(c => c.FilterKind == filterKind)
			.ForEach(c =>
			{
				c.IsOn = true;
			});
        }

    }
}
