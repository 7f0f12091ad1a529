/*
 * A sort-order button that carries one MonsterListComparator.Order value for the sort sheet to
 * read.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;

using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.MonsterList.Filter;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Models.Entities;
using UniRx;
using Selririx.Moefan.Controllers.MonsterList;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class OverlayMonsterListSortOrderButtonController
		: OverlayMonsterListWindowSheetButtonController {
	
		[SerializeField]
		private MonsterListComparator.Order sortOrder;

		public MonsterListComparator.Order SortOrder {
			get { return sortOrder; }
		}

		protected override void Start() {
			base.Start();
			// On top of the base colouring, this disables the Button component while the button is
			// on, so the selected order cannot be clicked again. The component is enabled again
			// when the button goes off.
			isOnDistinctUntilChanged.Subscribe(v => TurnButtonEnabled(v == false));
		}
		
		private void TurnButtonEnabled(bool yes) {
			button.enabled = yes;
		}
	}
}
