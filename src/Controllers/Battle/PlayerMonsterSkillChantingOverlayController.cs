/*
 * Shows and hides a chanting overlay made of a silhouette image, whose sprite can be overridden
 * with the monster's current icon, and a message image. Show and Hide switch the message together
 * with the overlay, while HideMessage leaves the silhouette up without the message.
 */
using Selririx.Framework;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterSkillChantingOverlayController : SelririxMonoBehaviour
	{
		public Image silhouette;  // Overlayの基底（墨塗りその他の最後の基準）
		public Image message;

		public void SetSilhouetteBaseImage(UnityEngine.Sprite silhouette)
		{
			this.silhouette.overrideSprite = silhouette;
		}

		public void ResetSilhouetteBaseImage()
		{
			silhouette.overrideSprite = null;
		}

		public void Show()
		{
			ShowMessage();
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			HideMessage();
			gameObject.SetActive(false);
		}

		public void ShowMessage()
		{
			message.gameObject.SetActive(true);
		}

		public void HideMessage()
		{
			message.gameObject.SetActive(false);
		}
	}
}
