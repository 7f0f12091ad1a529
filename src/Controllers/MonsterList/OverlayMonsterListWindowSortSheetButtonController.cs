/*
 * A sort sheet button that carries a sort option controller and exposes that option's kind as
 * SortKind.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using UniRx;

using Selririx.Framework;
using Selririx.Moefan.Controllers.MonsterList.Sort;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class OverlayMonsterListWindowSortSheetButtonController
		: OverlayMonsterListWindowSheetButtonController {
	
		[SerializeField]
		private MonsterListSortOptionController sortOptionController;

		// --

		public MonsterListSortOptionController SortOptionController {
			get { return sortOptionController; }
		}

		public MonsterListSortOptionController.Kind SortKind {
			get { return sortOptionController.GetKind(); }
		}

		// --

		protected override void Start() {
			base.Start();
			// This disables the Button component while the button is on, so the selected sort kind
			// cannot be clicked again. The base Start runs first and applies the colours.
			isOnDistinctUntilChanged.Subscribe(v => TurnButtonEnabled(v == false));
		}
		
		private void TurnButtonEnabled(bool yes) {
			button.enabled = yes;
		}
	}
}
