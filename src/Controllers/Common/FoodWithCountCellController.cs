/*
 * Extends the food cell with a count label. The label is hidden for a count of one unless forced,
 * and otherwise shows "×" followed by the count, capped at 9999.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common
{
	public class FoodWithCountCellController : FoodCellController
	{
		public Text text;

		public void SetCount(long count)
		{
			SetCount(count, false);
		}

		public void SetCount(long count, bool force)
		{
			if (!force && count == 1)
			{
				text.gameObject.SetActive(false);
			}
			else
			{
				text.gameObject.SetActive(true);

				if(count > 9999)
				{
					count = 9999; // 数量表示ケアレスミス防止
				}

				text.text = "×{0}".Formats(count);
			}


		}
		public void SetEnableTextColor()
		{
			text.color = Color.white;
		}

		public void SetDisableTextColor()
		{
			// Gray with 168/255 on each channel, about 0.66.
			text.color = new Color(168.0f / 255.0f, 168.0f / 255.0f, 168.0f / 255.0f);
		}
	}
}
