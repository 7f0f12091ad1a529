/*
 * Puts a background sprite, looked up by category name and id, on an Image at startup. In async
 * mode the image stays black until the sprite arrives and then fades to white over fadeInTime.
 * Otherwise the sprite is loaded and assigned at once.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Common
{
	public class SystemBackgroundAutoLoadController: SelririxMonoBehaviour 
	{
		public Image image;
		
		public string categoryName;
		public long id;
		public float fadeInTime = 0.1f;
		public bool ansyncLoad;

		void Start()
		{
			if (ansyncLoad) {

				image.color = Color.black;

				SceneSelririxMonoBehaviour<SystemBackgroundManager>.Instance.AnSyncLoad (categoryName, id, (Sprite sprite) => {

					// The callback may arrive after this component or its image has been
					// destroyed. Unity's overloaded null check catches that, and the sprite is
					// then ignored.
					if (this != null && image != null) {
						image.sprite = sprite;

						iTween.ColorTo (image.gameObject, Color.white, fadeInTime);
					}
				});
			} else {
			
				Sprite sprite = SceneSelririxMonoBehaviour<SystemBackgroundManager>.Instance.Load (categoryName, id);

				image.sprite = sprite;
			}
		}
	}
}
