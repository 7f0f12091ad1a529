/*
 * Combines the whole-body, face and bust touch areas into a single source of taps and swipes, each
 * tagged with its area. Initialize sizes each area and wires its pointer-down, drag and pointer-up
 * events, while enter and exit are left unused. Listeners assign onTap and onSwipe to receive the
 * reports.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Services;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Date
{
	public class DateOsawariTouchController : SelririxMonoBehaviour
	{
		//全身・顔・胸の当たり判定をまとめ、タップとスワイプを部位つきで知らせる
		public enum OsawariPosition
		{
			All,
			Face,
			Bust
		}

		public DateOsawariSubTouchController allSubTouchController;
		public DateOsawariSubTouchController faceSubTouchController;
		public DateOsawariSubTouchController bustSubTouchController;

		public Action<OsawariPosition> onTap;
		public Action<OsawariPosition> onSwipe;

		/// <summary>
		/// One flag is shared by all three areas. Every pointer-down resets it, and any drag sets
		/// it until the next press.
		/// </summary>
		private bool dragged;

		public void Initialize(DateTransactionService.OsawariJson.TouchRect touchRect)
		{
			Bind(allSubTouchController, touchRect.all, OsawariPosition.All);
			Bind(faceSubTouchController, touchRect.face, OsawariPosition.Face);
			Bind(bustSubTouchController, touchRect.bust, OsawariPosition.Bust);
		}

		// A press that was not dragged counts as a tap on release; every drag event counts as a swipe.
		private void Bind(DateOsawariSubTouchController sub, DateTransactionService.OsawariJson.Rect rect, OsawariPosition position)
		{
			sub.SetRect(rect);
			sub.OnPointerDownHandler = () => dragged = false;
			sub.OnDragHandler = () =>
			{
				dragged = true;
				// Swipes are reported for every drag event, so a long swipe reports many times.
				if (onSwipe != null) onSwipe(position);
			};
			sub.OnPointerUpHandler = () =>
			{
				// A release is reported as a tap only when no drag happened since the last
				// pointer-down.
				if (!dragged && onTap != null) onTap(position);
			};
		}
	}
}
