/*
 * Sets up the boss-type jungle backdrop from seven textures named after the ResourceNames members:
 * a static back, a three-frame waterfall sequence, and a light effect in which
 * CrossFadeSpriteAnimation drives two images, lightBase and lightSub, through three frames. Both
 * animations run as coroutines owned by this controller and stop when it is disabled or destroyed.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Background
{
	public class JungleWorldBossController : BackgroundController
	{
		/// <summary>
		/// Member names are the texture keys, turned into strings with ToString in both
		/// LoadResourceTargets and OnLoaded.
		/// </summary>
		private enum ResourceNames
		{
			back = 0,
			waterfall1 = 1,
			waterfall2 = 2,
			waterfall3 = 3,
			light1 = 4,
			light2 = 5,
			light3 = 6
		}

		public Image back;

		public Image waterfallAnimation;

		public Image lightBase;

		public Image lightSub;

		protected override AreaResourceManager.BackgroundType GetBackgroundType()
		{
			return AreaResourceManager.BackgroundType.Boss;
		}

		protected override List<string> LoadResourceTargets()
		{
			List<string> list = new List<string>();
			foreach (ResourceNames value in Enum<ResourceNames>.GetValues())
			{
				list.Add(value.ToString());
			}
			return list;
		}

		protected override void OnLoaded(Dictionary<string, Texture> resources)
		{
			SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
			Texture[] textures = new Texture[3]
			{
				resources.GetValueOption(ResourceNames.waterfall1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.waterfall2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.waterfall3.ToString()).Get()
			};
			// Waterfall frames are passed in numeric order, 1 to 3, with 0.1 as the float
			// argument.
			SpriteAnimation spriteAnimation = new SpriteAnimation(waterfallAnimation, textures, 0.1f);
			StartCoroutine(spriteAnimation.Animation());
			// The light frames are ordered 1, 3, 2 rather than by name; this array order is the
			// order the crossfade animation receives, along with the arguments 10 and 3.
			Texture[] spritePattern = new Texture[3]
			{
				resources.GetValueOption(ResourceNames.light1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.light3.ToString()).Get(),
				resources.GetValueOption(ResourceNames.light2.ToString()).Get()
			};
			CrossFadeSpriteAnimation crossFadeSpriteAnimation = new CrossFadeSpriteAnimation(lightBase, lightSub, spritePattern, 10f, 3f);
			StartCoroutine(crossFadeSpriteAnimation.Animation());
		}
	}
}
