/*
 * Shows one received login bonus in an overlay. RenderResult stores the result and event flag,
 * picks the icon, background and label sprites, writes the item name and count, adds a star effect
 * and plays the FadeIn tween. Event bonuses use the event background and label sprites. The close
 * button calls the inherited Close and then the callback given through CloseCallBack.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.LoginBonus
{
	public class LoginBonusController : OverlayWindowContentController
	{
		public Text nameText;
		public Text countText;
		public Image image;
		public Image backgroundPanelImage;
		public Image labelImage;
		public Sprite normalBackgroundSprite;
		public Sprite eventBackgroundSprite;
		public Sprite normalLabelSprite;
		public Sprite eventLabelSprite;
		public Sprite goldSprite;
		public Sprite stoneSprite;
		public Sprite gachaTicketSprite;
		public Sprite gachaPointSprite;
		public Sprite questPointSprite;
		public Sprite areaKeySprite;
		public GameObject starPrefab;
		public BasicTweenPlayer tweenPlayer;
		public GameObject particleContainer;
		public FoodCellController foodCellController;

		private Action closeCallBack;

		/// <summary>
		/// Write-only; it must be set before the close button is pressed, because OnCloseButton
		/// invokes it without a null check.
		/// </summary>
		public Action CloseCallBack
		{
			set { closeCallBack = value; }
		}

		private Models.Entities.LoginBonusReceiveResult.Result result;
		private bool isEvent;

		public void RenderResult(Models.Entities.LoginBonusReceiveResult.Result result, bool isEvent)
		{
			// Stored first because the Render helpers read these fields.
			this.result = result;
			this.isEvent = isEvent;
			BackgroundOff();
			RenderIcon();
			RenderBackground();
			RenderLabel();
			nameText.text = string.Format("{0}", result.userPresent.name);
			// Renders, for example, ×3 for an item count of 3.
			countText.text = string.Format("×{0}", result.userPresent.itemCount);
			var eff = Instantiate(starPrefab);
			// Each call adds a new star effect under particleContainer.
			particleContainer.AppendChild(eff);
			tweenPlayer.Play("FadeIn", null);
		}

		private void RenderLabel()
		{
			if (isEvent)
			{
				labelImage.sprite = eventLabelSprite;
			}
			else
			{
				labelImage.sprite = normalLabelSprite;
			}
		}

		private void RenderBackground()
		{
			if (isEvent)
			{
				backgroundPanelImage.sprite = eventBackgroundSprite;
			}
			else
			{
				backgroundPanelImage.sprite = normalBackgroundSprite;
			}
		}

		private void RenderIcon()
		{
			// Cleared first so that an icon from an earlier render does not remain; food, for
			// example, fills foodCellController instead of image.
			image.overrideSprite = null;
			// Gold, stone, gacha point and quest point use fixed sprites, while gacha tickets,
			// monsters, area keys and currency items load by item id; any other kind throws.
			switch (result.userPresent.GetItemKind())
			{
				case Item.Kind.Gold:
					image.overrideSprite = goldSprite;
					break;
				case Item.Kind.Stone:
					image.overrideSprite = stoneSprite;
					break;
				case Item.Kind.GachaTicket:
					image.overrideSprite = SceneSelririxMonoBehaviour<SystemImageResourceManager>.Instance.ReadGachaTicket(result.userPresent.itemId);
					break;
				case Item.Kind.GachaPoint:
					image.overrideSprite = gachaPointSprite;
					break;
				case Item.Kind.QuestPoint:
					image.overrideSprite = questPointSprite;
					break;
				case Item.Kind.Monster:
					image.overrideSprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(result.userPresent.itemId);
					break;
				case Item.Kind.AreaKey:
					image.overrideSprite = SceneSelririxMonoBehaviour<SystemImageResourceManager>.Instance.ReadAreaKey(result.userPresent.itemId);
					break;
				case Item.Kind.CurrencyItem:
					image.overrideSprite = ApplicationSelririxMonoBehaviour<CurrencyItemResourceManager>.Instance.ReadIconImage(result.userPresent.itemId);
					break;
				case Item.Kind.Food:
					foodCellController.Initialize(result.userPresent.itemId);
					break;
				default:
					throw new InvalidOperationException();
			}
		}

		public void OnCloseButton()
		{
			Close();
			closeCallBack();
		}
	}
}
