/*
 * Holds a battle monster's icon image. Initialize sets the base sprite with a white tint, the
 * ChangeMonsterIcon and ResetMonsterIcon coroutines set and clear a temporary override sprite, and
 * the remaining methods switch the image on or off and read or set the panel size.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterMugShotController : SelririxMonoBehaviour
	{
		public Image image;

		Selririx.Moefan.Controllers.Common.MaskedImageController maskedImageController;

		// 敵味方、共通に利用するため、PlayerMonsterMugshotControllerとしているが、必ずしもプレイヤーではない
		public void Initialize(BattleMonster monster, Sprite icon)
		{
			image.sprite = icon;
			image.color = Color.white;
		}

		public Sprite GetNormalSprite()
		{
			return image.sprite;
		}

		public Sprite GetCurrentSprite()
		{
			// The override wins when it is set, so callers that copy the icon, such as the
			// chanting silhouette, get the temporarily swapped sprite.
			return image.overrideSprite != null ? image.overrideSprite : image.sprite;
		}

		public IEnumerator ChangeMonsterIcon(Sprite icon)
		{
			image.overrideSprite = icon;
			yield return null;
		}

		public IEnumerator ResetMonsterIcon()
		{
			image.overrideSprite = null;
			yield return null;
		}

		public void Disappear()
		{
			image.gameObject.SetActive(false);
		}

		public void Appear()
		{
			image.gameObject.SetActive(true);
		}

		public void SetSize(Vector2 size)
		{
			rectTransform.sizeDelta = size;
		}

		public Vector2 GetSize()
		{
			return rectTransform.sizeDelta;
		}
	}
}
