/*
 * Shows a name label for the food held by a linked food cell, placed above the pointer on the
 * global overlay canvas. Show converts Input.mousePosition into the canvas's local coordinates,
 * creates a label from the prefab 200 units higher, and writes the food's rarity and name into it.
 * Only one label exists at a time, and Hide or the destruction of this object removes it.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common
{
	public class FoodCellAddOnNameController : SelririxMonoBehaviour
	{
		public FoodCellController foodCellController;
		public GameObject foodCellAddOnNamePrefab;
		
		private GameObject foodCellAddOnNameInstance;
		
		public void Show()
		{
			if (foodCellController == null)
			{
				return;
			}

			var food = foodCellController.food;
			if (food == null)
			{
				return;
			}

			var pos = Input.mousePosition;

			Canvas globalOverlayCanvas = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.GetGlobalOverlayCanvas();

			RectTransform canvasCoordinates = globalOverlayCanvas.GetComponent<RectTransform>();
			Camera uiCamera = globalOverlayCanvas.worldCamera;

			Vector2 globalOverlayCanvasLocalPoint = Vector2.zero;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasCoordinates, pos, uiCamera, out globalOverlayCanvasLocalPoint);

			var offsetPos = new Vector2(globalOverlayCanvasLocalPoint.x, globalOverlayCanvasLocalPoint.y + 200);

			// Destroying the previous label first keeps repeated Show calls from stacking labels.
			if (foodCellAddOnNameInstance != null)
			{
				Destroy(foodCellAddOnNameInstance);
			}
			foodCellAddOnNameInstance = Instantiate(foodCellAddOnNamePrefab);
			globalOverlayCanvas.gameObject.AppendChild(foodCellAddOnNameInstance, false); 

			// PCでマウスのTransform上でタッチをシミュレートしてるとずれる。
			foodCellAddOnNameInstance.transform.localPosition = offsetPos;

			var text = foodCellAddOnNameInstance.GetComponentInChildren<Text>();
			// For rarity 3 and name X, the label reads "★3 X".
			text.text = "★{0} {1}".Formats(food.rarity, food.name);
		}

		public void Hide()
		{
			if (foodCellAddOnNameInstance != null)
			{
				Destroy(foodCellAddOnNameInstance);
			}
		}

		void OnDestroy()
		{
			if (foodCellAddOnNameInstance != null)
			{
				Destroy(foodCellAddOnNameInstance);
			}
		}
	}
}
