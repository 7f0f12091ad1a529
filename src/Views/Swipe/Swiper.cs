// Rewritten from its callers: horizontal card carousel; cards registered through AddChild are laid out side by side
// and one is shown in the centre.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Selririx.Moefan.Views.Swipe
{
	public class Swiper : Selririx.Framework.SelririxMonoBehaviour
	{
		/// <summary>
		/// Shared by every swiper: while any rock is held (popups, overlays), no swiper moves.
		/// </summary>
		private static int RootControlRockCount;
		static public void AddRock()
		{
			RootControlRockCount++;
		}
		static public void RemoveRock()
		{
			RootControlRockCount--;
		}

		public Canvas canvas;
		// 要素と要素の間の隙間
		public float distanceBetweenImages;

		private List<SwiperCell> children = new List<SwiperCell>();
		private int index;
		private SwiperCell lastSwiperCell;
		private bool controlEnabled = true;

		public bool ControlEnabled
		{
			set { controlEnabled = value; }
		}

		/// <summary>
		/// Called with the card that left the centre (null the first time) and the one now there.
		/// </summary>
		public Action<SwiperCell, SwiperCell> OnChange { get; set; }

		public bool HasPrev
		{
			get { return index > 0; }
		}

		public bool HasNext
		{
			get { return index < children.Count - 1; }
		}

		public void AddChild(SwiperCell cell)
		{
			children.Add(cell);
		}

		private void Start()
		{
			Initialize();
		}

		/// <summary>
		/// Lays the cards out around the current one; also run at Start, for swipers no caller initializes.
		/// </summary>
		public void Initialize()
		{
			Layout();
		}

		// 左にスワイプ (前のカード)
		public void OnExecLeft()
		{
			Move(-1);
		}

		// 右にスワイプ (次のカード)
		public void OnExecRight()
		{
			Move(1);
		}

		private void Move(int step)
		{
			if (RootControlRockCount > 0 || !controlEnabled || children.Count == 0) return;
			index = Mathf.Clamp(index + step, 0, children.Count - 1);
			Layout();
		}

		private void Layout()
		{
			if (children.Count == 0) return;
			for (int i = 0; i < children.Count; i++)
			{
				var cell = children[i].rectTransform;
				children[i].SmoothDiff = Mathf.Abs(i - index);
				cell.anchoredPosition = new Vector2((i - index) * (cell.rect.width + distanceBetweenImages), cell.anchoredPosition.y);
			}
			var current = children[index];
			if (lastSwiperCell == current) return;
			var before = lastSwiperCell;
			lastSwiperCell = current;
			if (OnChange != null) OnChange(before, current);
		}
	}
}
