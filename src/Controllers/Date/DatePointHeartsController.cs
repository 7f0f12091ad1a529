/*
 * Shows a date point count by enabling that many heart images from the start of the list, and
 * prints the exact number beside them. For example, 3 points with 5 hearts shows the first three.
 * A count larger than the list shows every heart, while the text still shows the full count.
 */
using System.Collections.Generic;
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Date
{
	public class DatePointHeartsController : SelririxMonoBehaviour
	{
		//デートポイントをハートの数で表示する
		public List<Image> heartImages;
		public Text datePointText;

		public void SetDatePoints(int datePoint)
		{
			for (var i = 0; i < heartImages.Count; i++) {
				heartImages[i].enabled = i < datePoint;
			}
			datePointText.text = datePoint.ToString();
		}
	}
}
