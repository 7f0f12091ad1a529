/*
 * Switches a filter button between two looks: active shows the active sprite, label and star
 * image; the other restores its sprite and label and hides the star.
 */
using UnityEngine.UI;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Common {
	public class UserMonsterListFilterButtonController : SelririxMonoBehaviour {

		public Image buttonImage;

		public Text buttonLabelText;

		public Sprite imageForFilterActive;

		public Sprite imageForFilterNegative;

		public string textForFilterActive = "フィルター使用中";

		public string textForFilterNegative = "ソート＆フィルター";

		public Image starImage;

		UserMonsterListSortFilterConfig.DetailKind detailKind;

		#region UnityMonoBehaviour methods

		void Awake() {
			// The star starts hidden, so it appears only after SetViewFilterActive; sprite and
			// label keep their scene values until a state is set.
			starImage.enabled = false;
		}

		#endregion

		public void SetViewFilterActive() {
			buttonImage.sprite = imageForFilterActive;
			buttonLabelText.text = textForFilterActive;
			starImage.enabled = true;
		}

		public void SetViewFilterNegative() {
			buttonImage.sprite = imageForFilterNegative;
			buttonLabelText.text = textForFilterNegative;
			starImage.enabled = false;
		}
	}
}
