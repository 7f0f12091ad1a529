/*
 * Swaps a tab's icon between two sprites, sets its label, and runs a stored callback when tapped.
 */
using System;
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;
namespace Selririx.Moefan.Controllers.Kitchen
{
	public class SelectTabController : SelririxMonoBehaviour
	{
		public Image iconImage;

		public Sprite enableSprite;

		public Sprite disbaleSprite;

		public Text text;

		private Action action;

		public void SetEnableImage()
		{
			iconImage.sprite = enableSprite;
		}

		public void SetDisableImage()
		{
			iconImage.sprite = disbaleSprite;
		}

		public void SetText(string text)
		{
			this.text.text = text;
		}

		public void SetOnTap(Action action)
		{
			this.action = action;
		}

		/// <summary>
		/// Does nothing until SetOnTap has stored a non-null callback; each SetOnTap call replaces
		/// the previous one.
		/// </summary>
		public void OnTap()
		{
			if (action != null)
			{
				action();
			}
		}
	}
}
