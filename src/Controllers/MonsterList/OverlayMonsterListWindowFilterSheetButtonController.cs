/*
 * A filter sheet button that holds a filter option controller and reports that option's kind.
 */
using Selririx.Moefan.Controllers.MonsterList.Filter;
using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;

using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class OverlayMonsterListWindowFilterSheetButtonController
		: OverlayMonsterListWindowSheetButtonController {
	
		[SerializeField]
		private MonsterListFilterOptionController filterOptionController;

		public MonsterListFilterOptionController FilterOptionController {
			get { return filterOptionController; }
		}

		/// <summary>
		/// The kind is read from the assigned option on every call, so filterOptionController must
		/// be set in the Inspector.
		/// </summary>
		public MonsterListFilterOptionController.Kind FilterKind {
			get { return filterOptionController.GetKind(); }
		}
	}
}
