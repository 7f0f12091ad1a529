// Rewritten from its callers: a bar that shows a value on its Slider.
using Selririx.Framework;
using UnityEngine.UI;

namespace Selririx.Moefan.Views
{
	public class MySliderBar : SelririxMonoBehaviour
	{
		public Slider slider;

		public void SetValue(float value)
		{
			slider.value = value;
		}
	}
}
