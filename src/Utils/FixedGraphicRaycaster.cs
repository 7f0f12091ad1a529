using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace Selririx.Moefan.Utils
{
	[AddComponentMenu("Event/____Graphic Raycaster")]
	[RequireComponent(typeof(Canvas))]
	public class FixedGraphicRaycaster : BaseRaycaster
	{
		/// <summary>
		/// -1 sets every bit, so by default the blocking mask includes all layers.
		/// </summary>
		protected const int kNoEventMaskSet = -1;

		public enum BlockingObjects {
			None = 0,
			TwoD = 1,
			ThreeD = 2,
			All = 3,
		}

		public BlockingObjects blockingObjects = BlockingObjects.None;

		[SerializeField]
		protected LayerMask m_BlockingMask = kNoEventMaskSet;

		public bool ignoreReversedGraphics = true;

		[NonSerialized]
		private List<Graphic> m_RaycastResults = new List<Graphic>();

		protected FixedGraphicRaycaster()
		{ }

		[NonSerialized] static readonly List<Graphic> s_SortedGraphics = new List<Graphic>();
		//! Default number representing being on the 3D canvas or overlay.
		public override int sortOrderPriority
		{
			get
			{
				// We need to return the sorting order here as distance will all be 0 for overlay.
				if (canvas.renderMode == RenderMode.ScreenSpaceOverlay || canvas.renderMode == RenderMode.ScreenSpaceCamera)
					return canvas.sortingOrder;

				return base.sortOrderPriority;
			}
		}

		//! Default number representing being on the 3D canvas or overlay.
		public override int renderOrderPriority
		{
			get
			{
				// We need to return the sorting order here as distance will all be 0 for overlay.
				if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
					return int.MaxValue - canvas.renderOrder;

				return base.renderOrderPriority;
			}
		}

		private Canvas m_Canvas;
		private Canvas canvas
		{
			get {

				// Unity's null check also catches a destroyed Canvas, and then GetComponent runs
				// again.
				if (m_Canvas != null)
					return m_Canvas;

				m_Canvas = GetComponent<Canvas>();
				return m_Canvas;
			}
		}

		//! Perform the raycast against the list of graphics associated with the Canvas.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			if (canvas == null)
				return;

			// Convert to view space
			Vector2 pos;
			// With no camera the pointer is divided by the screen size, so on-screen points fall
			// in 0 to 1 like viewport points.
			if (eventCamera == null)
				pos = new Vector2(eventData.position.x / Screen.width, eventData.position.y / Screen.height);
			else
				pos = eventCamera.ScreenToViewportPoint(eventData.position);

			// discard events that are not part of the screen
			if (pos.x < 0f || pos.x > 1f || pos.y < 0f || pos.y > 1f)
				return;

			float hitDistance = float.MaxValue;

			Ray ray = new Ray();
			float dist;

			if (canvas.renderMode != RenderMode.ScreenSpaceOverlay && blockingObjects != BlockingObjects.None && eventCamera != null)
			{
				// Blocking objects are only tested for camera and world space canvases; overlay
				// canvases skip this block.
				ray = eventCamera.ScreenPointToRay(eventData.position);

				// Limits the physics ray to the camera's clip range; the 2D hit fraction is scaled
				// by this same length.
				dist = eventCamera.farClipPlane - eventCamera.nearClipPlane;

				if (blockingObjects == BlockingObjects.ThreeD || blockingObjects == BlockingObjects.All)
				{
					RaycastHit[] hits = Physics.RaycastAll(ray, dist, m_BlockingMask);
					for (int h = 0; h < hits.Length; h++)
					{
						if (hits[h].distance < hitDistance)
							hitDistance = hits[h].distance;
					}
				}

				if (blockingObjects == BlockingObjects.TwoD || blockingObjects == BlockingObjects.All)
				{
					RaycastHit2D[] hits = Physics2D.GetRayIntersectionAll(ray, dist, m_BlockingMask);

					// fraction is a 0 to 1 part of dist, so 0.25 over a dist of 100 gives a hit
					// distance of 25.
					if (hits.Length > 0 && hits[0].fraction * dist < hitDistance)
					{
						hitDistance = hits[0].fraction * dist;
					}
				}
			}

			m_RaycastResults.Clear();
			Raycast(canvas, eventCamera, eventData.position, m_RaycastResults);

			for (var index = 0; index < m_RaycastResults.Count; index++)
			{
				var go = m_RaycastResults[index].gameObject;
				bool appendGraphic = true;

				if (ignoreReversedGraphics)
				{
					if (eventCamera == null)
					{
						// If we don't have a camera we know that we should always be facing forward
						Vector3 dir = go.transform.rotation * Vector3.forward;
						// A dot product of 0 or less means the graphic faces away from the viewer,
						// so it is left out.
						appendGraphic = Vector3.Dot(Vector3.forward, dir) > 0;
					}
					else
					{
						// If we have a camera compare the direction against the cameras forward.
						var cameraForward = eventCamera.transform.rotation * Vector3.forward;
						var dir = go.transform.rotation * Vector3.forward;
						appendGraphic = Vector3.Dot(cameraForward, dir) > 0;
					}
				}

				if (appendGraphic)
				{
					float distance;
					if (eventCamera == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
						distance = 0;
					else
					{
						distance = Vector3.Distance(eventCamera.transform.position, canvas.transform.position);
					}

					// One distance is used for every graphic on this canvas, so a blocking hit
					// nearer than the canvas drops all of them.
					if (distance >= hitDistance)
						continue;

					var castResult = new RaycastResult
					{
						gameObject = go,
						module = this,
						distance = distance,
						index = resultAppendList.Count,
						depth = m_RaycastResults[index].depth
					};
					resultAppendList.Add(castResult);
				}
			}
		}

		public override Camera eventCamera
		{
			get
			{
				// Returns null for overlay canvases and for camera canvases with no worldCamera;
				// world space canvases fall back to Camera.main.
				if (canvas.renderMode == RenderMode.ScreenSpaceOverlay
					|| (canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera == null))
					return null;

				return canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
			}
		}

		/// <summary>
		/// Perform a raycast into the screen and collect all graphics underneath it.
		/// </summary>
		private static void Raycast(Canvas canvas, Camera eventCamera, Vector2 pointerPosition, List<Graphic> results)
		{
			var foundGraphics = GraphicRegistry.GetGraphicsForCanvas(canvas);

			// This buffer is static and shared by every raycaster instance, so this method must
			// not run twice at once.
			s_SortedGraphics.Clear();
			for (int i = 0; i < foundGraphics.Count; ++i)
			{
				Graphic graphic = foundGraphics[i];

				// -1 means it hasn't been processed by the canvas, which means it isn't actually drawn
				if (graphic.depth == -1)
					continue;

				if (!RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, pointerPosition, eventCamera))
					continue;

				if (graphic.Raycast(pointerPosition, eventCamera))
				{
					s_SortedGraphics.Add(graphic);
				}
			}
			// Sorts by depth, highest first, so the graphic drawn on top comes first in the
			// results.
			s_SortedGraphics.Sort((g1, g2) => g2.depth.CompareTo(g1.depth));
			for (int i = 0; i < s_SortedGraphics.Count; ++i)
				results.Add(s_SortedGraphics[i]);
		}
	}
}
