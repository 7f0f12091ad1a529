/*
 * Lays out SwiperCell children as a vertical carousel driven by a SwipeControlXY component that
 * setup adds and configures. Setup waits until the canvas has a non-zero width. It converts canvas
 * units to screen pixels with a height ratio and gives the control the cell size, the drag area
 * and optional edge areas. Each OnGUI call then reads the control's smoothed y value, places and
 * scales every cell on the y axis, and reorders the cells so the nearest is drawn last. It fires
 * OnChange when that nearest cell changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.Swipe
{
	public class VerticalSwiper : Selririx.Framework.SelririxMonoBehaviour 
	{
		/// <summary>
		/// Shared by every instance: while it is above zero, OnGUI disables input and skips layout
		/// on all swipers, so each AddLock needs a matching RemoveLock.
		/// </summary>
		private static int RootControlLockCount;
		static public void AddLock()
		{
			RootControlLockCount++;
		}
		static public void RemoveLock()
		{
			RootControlLockCount--;
		}
		
		public Canvas canvas;
		// ドラッグ対象（アタッチされているオブジェクトが移動する）
		public RectTransform dragRectTransform;
		// 左側ボタンの範囲（ドラッグによってスライドスイッチしない範囲指定）
		public RectTransform leftSwitchRectTransform;
		// 右側ボタンの範囲（ドラッグによってスライドスイッチしない範囲指定）
		public RectTransform rightSwitchRectTransform;
		// 最初に表示する要素数
		public int startValue;
		// 最初に表示する要素のインデックス
		public int currentValue;
		// 要素と要素の間の隙間（スマホの解像度で⇔iPadの解像度しか考慮してない？）
		public int distanceBetweenImages;
		public bool autoInit = true;
		// 自動再生の有無
		public bool autoPlay;
		// 自動再生の間隔（秒）
		public float autoPlayIntervalSeconds = 1.5f;
		// スケール率（実機解像度に応じて拡大する）
		public bool scalable;
		// 選択時に拡大する大きさ
		public float addScaleMax = 0.2f;
		// 拡大する大きさが変化する幅
		public float scaleRange = 1f;
		// スライドの移動に乗算される値だが、いくつにしても大差はない
		public float inertia = 1f;// movementに乗算される値、1で等倍
		// スライドしたときの移動量に乗算される値、調整が難しいが、ほんの0.05加減するだけで全然動きが代わる
		public float moveCorrection = 1f;
		// カーテンプレハブ
		public GameObject curtain;
		// 臣自動移動の閾値？　値が大きいとスワイプしにくくなめるが、確実に１つ分動かす場合は問題なし
		public float dragThreshold = 25f;// about 5pixels at 1024x600 // 73pixels at 1024x768
		// 背景
		public bool fitRect;
		// バウンドしたときの摩擦
		public float boundingFriction = .12f;
		/// <summary>
		/// Receives the previous nearest cell and the new one; the previous is null on the first
		/// call.
		/// </summary>
		private Action<SwiperCell, SwiperCell> onChange;

		/// <summary>
		/// Screen pixels per canvas unit, from GetAspect.
		/// </summary>
		private float aspect;
		private SwipeControlXY swipeControl;
		private List<SwiperCell> children = new List<SwiperCell>();
		private Rect imageRect;
		/// <summary>
		/// Screen position of this object with y counted from the top of the screen.
		/// </summary>
		private Vector2 viewMatrixPosition;
		private bool initialized;
		private float padding;
		/// <summary>
		/// Combined with RootControlLockCount and pushed to the swipe control on every OnGUI call,
		/// so a value set before setup still takes effect.
		/// </summary>
		private bool controlEnabled = true;
		
		public bool ControlEnabled 
		{
			set 
			{
				controlEnabled = value;
				if (swipeControl != null) 
				{
					swipeControl.controlEnabled = value;
				}
			}
		}

		public int CurrentIndex 
		{
			get 
			{
				// Rounds the smoothed position, so 2.4 reads as 2 and 2.6 as 3; swipeControl is
				// only assigned during setup, so reading this earlier throws.
				return (int)Mathf.Round(swipeControl.smoothValue.y);
			}
		}
		
		public int MaxCount 
		{
			get 
			{
				return children.Count;
			}
		}
		
		public Action<SwiperCell, SwiperCell> OnChange 
		{
			get 
			{
				return this.onChange;
			}
			set 
			{
				this.onChange = value;
			}
		}
		
		private void Awake()
		{
		}
		
		private void Start()
		{
			
			if (autoInit) 
			{
				Initialize();
			}
		}
		
		public void Initialize()
		{
			if (initialized) return;
			StartCoroutine(InitializeCoroutine()); 
		}
		
		/// <summary>
		/// Runs setup at once, without waiting for the canvas width, and adds another
		/// SwipeControlXY component on each call.
		/// </summary>
		public void Reset() 
		{
			ExecuteInitialize();
		}
		
		/// <summary>
		/// Cells must be added before setup, which copies this list for sorting, sizes everything
		/// from the first cell and sets the last index to Count - 1.
		/// </summary>
		public void AddChild(SwiperCell cell) 
		{
			this.children.Add(cell);
		}
		
		private IEnumerator InitializeCoroutine() 
		{
			// CanvasがEnableになるのを待つ？
			if (this.canvasRect == null) 
			{
				this.canvasRect = this.canvas.GetComponent<RectTransform>();
			}
			// A zero width means the canvas has not been laid out yet, so the check repeats at the
			// end of each frame until sizes are real.
			while (this.canvasRect.rect.width == 0) 
			{
				yield return new WaitForEndOfFrame();
			}
			
			ExecuteInitialize();
		}
		
		private void ExecuteInitialize()
		{
			swipeControl = gameObject.AddComponent<SwipeControlXY>();
			swipeControl.inertia = this.inertia; // movementに乗算される値、1で等倍
			swipeControl.moveCorrection = this.moveCorrection; // スライドしたときの移動量に乗算される値、調整が難しいが、ほんの0.05加減するだけで全然動きが代わる
			swipeControl.dragThreshold = this.dragThreshold; // そんなに値を変える必要はないが、値大きいとスワイプしにくくなめるが、確実に１つ分動かす場合は問題なし
			// Only the y axis is used; x stays 0 for the start, current and maximum values.
			swipeControl.startValue = new Vector2(0, startValue);
			swipeControl.currentValue = new Vector2(0, currentValue);
			swipeControl.skipAutoSetup=true;
			swipeControl.boundingFriction = this.boundingFriction;

			
			aspect = GetAspect();
			
			// Example: canvas height 1136 on a 2272-pixel screen gives aspect 2, so a gap of 10
			// becomes 20 pixels.
			padding = distanceBetweenImages * aspect;
			
			// ソートリストの設定
			childrenSortingList = new List<SwiperCell>(children);
			
			// ドラッグ領域の設定（指定が無ければ自身を指定）
			RectTransform regionRect = dragRectTransform == null ? this.rectTransform : dragRectTransform;
			
			// 画像サイズ設定
			var imageSize = children[0].rectTransform.rect.size;
			imageSize *= aspect;
			// Cell size in pixels, centred on the origin; OnGUI uses only its height.
			imageRect = new Rect(-imageSize.x * 0.5f, -imageSize.y * 0.5f, imageSize.x, imageSize.y);
			
			// ドラッグ領域サイズの設定
			var regionSize = regionRect.rect.size;
			regionSize*= aspect;
			var regionRectSubRect = new Rect(-regionSize.x * 0.5f, -regionSize.y * 0.5f, regionSize.x, regionSize.y);
			
			// スワイプの移動量の設定
			swipeControl.pxDistBetweenValues = imageSize;
			// 移動最大値の設定
			swipeControl.maxValue = new Vector2(0, this.children.Count - 1);
			// ドラッグ範囲の設定（処理的にpx座標で指定する必要がある）
			swipeControl.SetActiveArea(regionRectSubRect);
			swipeControl.Setup();
			
			// 左右切り替えの領域指定（ドラッグによってスライドスイッチしない範囲指定）
			if (leftSwitchRectTransform != null && rightSwitchRectTransform != null)
			{
				// Edge areas are set only when both transforms are assigned, and are placed
				// relative to the drag region.
				var leftSwitchRect = GetRelativeRect(leftSwitchRectTransform, regionRect);
				var rightSwitchRect = GetRelativeRect(rightSwitchRectTransform, regionRect);
				
				
				swipeControl.SetEdgeRects(leftSwitchRect, rightSwitchRect);
			}
			
			var worldPosition = canvas.worldCamera.WorldToScreenPoint(regionRect.position);
			// Flips screen y against the screen height so it counts from the top; the matrix below
			// translates by the drag region's position.
			var portPosition = new Vector2(worldPosition.x, Screen.height - worldPosition.y);
			
			swipeControl.matrix = Matrix4x4.TRS(portPosition, Quaternion.identity, Vector3.one);
			
			// ドラッグ対象の親のカメラを基準位置にする（X, Y正負反転must）
			var worldPosition2 = canvas.worldCamera.WorldToScreenPoint(this.rectTransform.position);
			viewMatrixPosition = new Vector2(worldPosition2.x, Screen.height - worldPosition2.y);
			
			if (autoPlay) StartCoroutine(AutoPlay());
			// Set last so OnGUI does no layout until every field above is ready.
			initialized = true;
		}
		
		/// <summary>
		/// Ratio of screen height to canvas height, used to turn rect sizes into pixels.
		/// </summary>
		private float GetAspect()
		{
			if (this.canvasRect == null) 
			{
				this.canvasRect = this.canvas.GetComponent<RectTransform>();
			}
			float canvasHeight = this.canvasRect.rect.height;
			
			float realWorldScreenHeight = Screen.height;
			
			return realWorldScreenHeight / canvasHeight;
		}
		
		private Rect GetRelativeRect(RectTransform childRect, RectTransform parentRect) 
		{
			var pos = canvas.worldCamera.WorldToScreenPoint(childRect.position) - canvas.worldCamera.WorldToScreenPoint(parentRect.position);
			
			// 領域サイズの設定
			var size = childRect.rect.size;
			size*= aspect;
			
			// ドラッグ範囲の設定（処理的にpx座標で指定する必要がある）
			return new Rect(-size.x * 0.5f + pos.x, -(size.y * 0.5f + pos.y), size.x, size.y);
		}
		
		/// <summary>
		/// Each interval, steps one cell forward unless the control is touched, wrapping to
		/// startValue after the last cell (with three cells: 0, 1, 2, then start). While touched it
		/// waits one extra interval.
		/// </summary>
		IEnumerator AutoPlay()
		{
			
			while(true)
			{
				yield return new WaitForSeconds(this.autoPlayIntervalSeconds);
				// 操作中は動かさない
				if (!swipeControl.IsTouched()) 
				{
					swipeControl.currentValue = new Vector2(swipeControl.currentValue.x, swipeControl.currentValue.y + 1);
					if (swipeControl.currentValue.y > swipeControl.maxValue.y) 
					{
						swipeControl.currentValue = swipeControl.startValue;
					}
				}
				else
				{
					yield return new WaitForSeconds(this.autoPlayIntervalSeconds);
				}
			}
		}
		
		void Update()
		{
		}
		
		bool hasPrev;
		bool hasNext;

		public bool HasPrev 
		{
			get 
			{
				return this.hasPrev;
			}
		}
		
		public bool HasNext 
		{
			get 
			{
				return this.hasNext;
			}
		}

		// 上にスワイプ
		public void OnExecUp()
		{
			// Steps back one cell, never below 0.
			swipeControl.currentValue.y--;
			
			if (swipeControl.currentValue.y < 0) 
			{
				swipeControl.currentValue.y = 0;
			}
		}

		// 下にスワイプ
		public void OnExecDown()
		{
			// Steps forward one cell, never past maxValue.y.
			swipeControl.currentValue.y++;
			
			if (swipeControl.currentValue.y > swipeControl.maxValue.y) 
			{
				swipeControl.currentValue.y = swipeControl.maxValue.y;
			}
		}
		
		List<SwiperCell> childrenSortingList;
		SwiperCell lastSwiperCell;
		RectTransform canvasRect;
		/// <summary>
		/// Unity can call this several times per frame, once for each GUI event; all layout happens
		/// here.
		/// </summary>
		void OnGUI()
		{
			if (!initialized) return;
			
			if (RootControlLockCount > 0 || !controlEnabled) 
			{
				swipeControl.controlEnabled = false;
			} 
			else 
			{
				swipeControl.controlEnabled = true;
			}
			

			if (RootControlLockCount <= 0 && controlEnabled)
			{
				// hasPrev and hasNext keep their last values while input is locked.
				int index = (int)Mathf.Round(swipeControl.smoothValue.y);
				if (index <= 0)
				{
					hasPrev = false;
				} 
				else 
				{
					hasPrev = true;
				}
				if (index < this.children.Count - 1)
				{
					hasNext = true;
				} 
				else 
				{
					hasNext = false;
				}
				
				// スワイプを効かせる領域を設定する
				var regionRect = dragRectTransform == null ? this.rectTransform : dragRectTransform;
				
				float height = imageRect.height;
				
				// Fraction of the way toward a neighbouring cell, between -0.5 and 0.5.
				float factor = swipeControl.smoothValue.y - index;
				
				// 矩形領域サイズの設定
				var size = regionRect.rect.size;
				size*= aspect;
				
				// calculate y- position of first image relative to center
				var offset = factor * (imageRect.height + padding) - imageRect.height * 0.5f + size.y;
				
				// At any index but 0, the whole column shifts down by region height minus cell
				// height, in two equal steps: 800 for 1000 and 200.
				if (fitRect && index != 0) 
				{
					offset -= (size.y * 0.5f - (height * 0.5f));
					var diff = (size.y * 0.5f - (height * 0.5f));
					offset-=diff;
				}
				
				for (var i = 0; i < children.Count; i++)
				{
					var image = children[i];
					var j = i - index;
					
					// Distance from the smoothed position; drives both scale and draw order.
					image.SmoothDiff = Mathf.Abs(i - swipeControl.smoothValue.y);
					
					// プロット位置の算出
					var pos = offset - (height * j + padding * j);
					
					// プロット位置の反転処理
					Vector3 worldPos = canvas.worldCamera.ScreenToWorldPoint(new Vector3(0, pos, 0));
					
					// Only the converted world y is applied; each cell keeps its own x and z.
					image.rectTransform.position = new Vector3(image.rectTransform.position.x, worldPos.y, image.rectTransform.position.z);
					
					if (scalable) 
					{
						// With the defaults 0.2 and 1: a centred cell grows to 1.2, one 0.5 away
						// to 1.1, and any cell 1 or more away stays at 1.
						float scale = Mathf.Max(addScaleMax * (scaleRange - image.SmoothDiff), 0);
						image.rectTransform.localScale = new Vector3(1 + scale, 1 + scale, 1);
					}
				}
				
				// 並び順のソート処理
				this.childrenSortingList.Sort((a,b) => 
				                              {
					// Sorts by distance at a 0.01 resolution, with farther cards ending up earlier
					// in the list.
					return (int)(b.SmoothDiff * 100) - (int)(a.SmoothDiff * 100);
				});
				
				// 並び順反映と表示更新時の通知
				for (int i = 0; i < childrenSortingList.Count; i++) 
				{
					var image = this.childrenSortingList[i];
					// The last sorted card is the nearest to centre. It is drawn on top of the
					// curtain and reported to onChange when it changes.
					if (i == this.childrenSortingList.Count - 1) 
					{
						if (curtain != null)
						{
							// The curtain goes last just before the nearest cell does, so it
							// covers every other cell but stays under the nearest.
							curtain.transform.SetAsLastSibling();
						}
						// Fires only when the nearest cell differs from the one recorded on the
						// previous call.
						if (this.lastSwiperCell == null || !this.lastSwiperCell.Equals(image)) 
						{
							if (this.onChange != null) this.onChange(this.lastSwiperCell, image);
						}
						this.lastSwiperCell = image;
					}
					// Applying last-sibling in sorted order leaves the farthest cell first and the
					// nearest last, so nearer cells draw over farther ones.
					image.rectTransform.SetAsLastSibling();
				}
			}
		}
	}
}
