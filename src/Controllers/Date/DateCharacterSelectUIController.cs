/*
 * Wires a Swiper on the same object to its DateCharacterCellController children: arrows show
 * whether earlier or later cells exist, the current cell is tinted white and the rest use
 * deactiveColor. Initialize must be called once the cells exist.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Swipe;
using Selririx.Moefan.Views.Tween.Player.Impl;
using RSG;
using Selririx.Moefan.Utils;


namespace Selririx.Moefan.Controllers.Date{

	public class DateCharacterSelectUIController : SelririxMonoBehaviour {

		public Image leftAllow;

		public Image rightAllow;

		public Color deactiveColor;

		System.Action onChange;

		#region public methods
		public System.Action OnChange {
			set {
				onChange = value;
			}
		}
		#endregion

		void Awake () {
		}

		void Start () {
		}

		void Update () {
		}

		public void Initialize() {
			Swiper swiper = this.GetComponent<Swiper> ();
			// On each change the new cell turns white before onChange is called, and the old cell
			// is greyed only afterwards; before may be null and is then skipped.
			swiper.OnChange = (SwiperCell before, SwiperCell after) => {
				this.SetAllows(swiper);

                DateCharacterCellController afterController = after.GetComponent<DateCharacterCellController>();
                afterController.SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));

				if (onChange != null) {
					onChange();
                }
                
				if (before != null)
				{
					DateCharacterCellController beforeController = before.GetComponent<DateCharacterCellController>();
					beforeController.SetColor(deactiveColor);
				}
			};

			DateCharacterCellController[] list = this.GetComponentsInChildren<DateCharacterCellController>();
			// Every cell, the current one included, starts in deactiveColor until the first change
			// tints one white.
			this.SetAllows(swiper);
			foreach(DateCharacterCellController cell in list) {
                cell.SetColor(deactiveColor);
			}
		}

		void SetAllows(Swiper swiper) {
			if (swiper.HasPrev) {
				this.leftAllow.enabled = true;
            } else {
				this.leftAllow.enabled = false;
            }

			if (swiper.HasNext) {
				this.rightAllow.enabled = true;
			} else {
				this.rightAllow.enabled = false;
			}
		}
	}
}
