/*
 * Shows one food ability in a slot cell: an icon loaded asynchronously, a level label, a lock
 * overlay with a grayed icon, and a selection marker. Setting Locked also sets the icon tint and
 * switches the level label, while ShowLevelText redraws the label from the current ability. Taps
 * come in through OnTap, since the Button is left non-interactable, and are forwarded to handlers
 * added through onTap and held in cfr. Reset puts the cell back to its defaults for reuse from a
 * pool, dropping every tap handler and setting SlotIndex to -1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Common {
	/// <summary>
	/// 食材属性用セルController.
	/// </summary>
	public class FoodAbilityCellController : SelririxMonoBehaviour {
		/// <summary>
		/// FoodAbilityをタップした時のイベント.
		/// </summary>
		public event Action<FoodAbilityCellController> onTap {
			add {
				this.cfr += value;
			}
			remove {
				this.cfr -= value;
			}
		}

		#region Fields

		public Image cellIconImage;
		public Text levelText;
		public GameObject cellLockObject;
		public GameObject selectedObject;
		public Button button;

		private FoodAbility foodAbility;

		private int slotIndex;
		private bool locked;
		private bool showLevelText;

		private Action<FoodAbilityCellController> cfr;

		#endregion

		#region Public Properties

		/// <summary>
		/// このセルが持っているスロットindex.
		/// </summary>
		public int SlotIndex {
			get {
				return this.slotIndex;
			}

			set {
				this.slotIndex = value;
			}
		}

		/// <summary>
		/// このセルがロックされているか.
		/// </summary>
		public bool Locked {
			get {
				return this.locked;
			}

			set {
				this.locked = value;

				// Locking shows the lock object, grays the icon and hides the level; unlocking
				// turns the level display back on.
				this.cellLockObject.SetActive(value);
				this.SetGrayout(value);

				this.ShowLevelText = !value;
			}
		}

		/// <summary>
		/// レベル表示するかどうか.
		/// デフォルトは非表示
		/// </summary>
		public bool ShowLevelText {
			get {
				return this.showLevelText;
			}

			set {
				this.showLevelText = value;
				this.SetLevel();
			}
		}

		public bool IsSelected {
			get {
				// Selection is read from the marker object's active state rather than kept in a
				// field.
				return this.selectedObject.activeSelf;
			}
		}

		#endregion

		#region MonoBehaviour methods
		private void Awake() {
			// デフォルト値
			this.Locked = false;
			// Needed because Locked = false on the line above has just turned ShowLevelText on.
			this.ShowLevelText = false;

			// 操作イベント登録
			if (this.button != null) {
				// NOTE:ロックされているセルの場合も選択させるためここではButtonイベント登録しない
				this.button.interactable = false;
			}

			// 選択状態の初期化
			this.SetSelected(false);
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// 選択された時の外部用メソッド
		/// </summary>
		public void SetSelected(bool selected) {
			this.selectedObject.SetActive(selected);
		}
		
		public void Show() {
			base.gameObject.SetActive(true);
		}

		public void Hide() {
			base.gameObject.SetActive(false);
		}

		/// <summary>
		/// 食材属性をセルに設定
		/// </summary>
		/// <param name="foodAbility">Food ability.</param>
		public void SetFoodAbility(FoodAbility foodAbility) {
			// Only the icon is refreshed here; the level label keeps its old text until
			// ShowLevelText or Locked is set again.
			this.foodAbility = foodAbility;

			// アイコン設定
			this.SetIcon();
		}

		/// <summary>
		/// 食材属性を取得.
		/// </summary>
		/// <returns>The food ability.</returns>
		public FoodAbility GetFoodAbility() {
			return this.foodAbility;
		}

		/// <summary>
		/// このオブジェクトがタップされたときのメソッド
		/// </summary>
		public void OnTap() {
			// cfr stays null until a handler is added, so tapping with no listeners does nothing.
			if (this.cfr != null) {
				this.cfr(this);
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// アイコン表示
		/// </summary>
		private void SetIcon() {
			if (this.foodAbility != null) {
				// アイコン読み込んで設定
					CookingResourceManager.Instance.AnSyncLoadFoodAbilityIcon(this.foodAbility, (sprite) => {
						
						// The load may finish after this component is destroyed; Unity's equality
						// treats a destroyed object as null, so the sprite is then not assigned.
						if (this != null) {
							this.cellIconImage.overrideSprite = sprite;
						}
					});
			}
		}

		/// <summary>
		/// Sets the level text. レベル表示用テキスト設定
		/// </summary>
		/// <param name="level">Level.</param>
		private void SetLevelText(int level) {
			// 専用のレベルの時は色をつける
			if(level >= FoodAbility.MaxLevel){
				//色の変更
				this.levelText.color = Color.yellow;
			} else {
				//色の変更
				this.levelText.color = Color.white;
			}
			//指定したレベルの設定
			this.levelText.text = "Lv.{0}".Formats(level);
		}

		/// <summary>
		/// セルのアイコンをグレーアウトさせるかどうか.
		/// </summary>
		/// <param name="grayout">If set to <c>true</c> grayout.</param>
		private void SetGrayout(bool grayout) {
			if (grayout) {
				// Alpha is forced to 1 so the icon stays opaque in both the gray and white states.
				this.cellIconImage.color = new Color(Color.gray.r, Color.gray.g, Color.gray.b, 1f);
			} else {
				this.cellIconImage.color = new Color(Color.white.r, Color.white.g, Color.white.b, 1f);
			}
		}

		/// <summary>
		/// レベル表示
		/// </summary>
		private void SetLevel() {
			if (this.ShowLevelText && this.foodAbility != null) {
				// アクティブにして表示する
				this.levelText.gameObject.SetActive(true);
				// The label uses the ability's own level and is drawn yellow at or above
				// FoodAbility.MaxLevel, white otherwise.
				this.SetLevelText(this.foodAbility.level);
			} else {
				// 非アクティブにして非表示にさせる
				this.levelText.gameObject.SetActive(false);
			}
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// 使いまわしのプールで返却されるオブジェクトのリセット.
		/// </summary>
		public void Reset() {
			this.foodAbility = null;

			this.cellIconImage.overrideSprite = null;

			// Locked = false further down sets ShowLevelText back to true, but foodAbility is
			// already null, so SetLevel keeps the label hidden.
			this.ShowLevelText = false;
			this.levelText.color = Color.white;
			this.levelText.text = string.Empty;

			this.Locked = false;

			this.SetSelected(false);

			// Clearing the delegate stops a pooled cell from calling a previous owner's tap
			// handlers.
			this.cfr = null;

			this.SlotIndex = -1;
		}
		#endregion
	}
}
