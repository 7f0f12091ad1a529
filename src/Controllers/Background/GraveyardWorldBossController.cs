/*
 * Builds the boss-type graveyard backdrop from sixteen textures named after the ResourceNames
 * members. OnLoaded sets three static layers, puts the cloud texture on a material with an offset
 * animation component, and starts four looping animations: two that each drive a pair of images
 * (lanterns and fore fire) and two plain sprite sequences (illumination and back fire). Each
 * animation runs as a coroutine on this controller, so all of them stop when it is disabled or
 * destroyed.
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
	public class GraveyardWorldBossController : BackgroundController
	{
		/// <summary>
		/// Each member name is also its resource key; LoadResourceTargets turns every member into
		/// its name string, so adding a member adds a texture request.
		/// </summary>
		private enum ResourceNames
		{
			middle = 0,
			back = 1,
			cloud = 2,
			fire_back_1 = 3,
			fire_back_2 = 4,
			fire_fore_1 = 5,
			fire_fore_2 = 6,
			fire_fore_3 = 7,
			illumination_1 = 8,
			illumination_2 = 9,
			illumination_3 = 10,
			illumination_4 = 11,
			lantern_1 = 12,
			lantern_2 = 13,
			lantern_3 = 14,
			lantern_base = 15
		}

		public Image cloud;

		public Image back;

		public Image middle;

		public Image lanternBase;

		public Image lanternAnimation;

		public Image lanternSubAnimation;

		public Image illuminationAnimation;

		public Image fireForeAnimation;

		public Image fireForeSubAnimation;

		public Image fireBackAnimation;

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
			SetImageByTexture(middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());
			SetImageByTexture(lanternBase, resources.GetValueOption(ResourceNames.lantern_base.ToString()).Get());
			// The cloud texture goes onto the image's material instead of through
			// SetImageByTexture; the ImageMaterialOffsetAnimation added next gets a U speed of
			// 0.01, a V speed of 0 and a zero starting offset.
			cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();
			ImageMaterialOffsetAnimation imageMaterialOffsetAnimation = cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
			imageMaterialOffsetAnimation.uSpeed = 0.01f;
			imageMaterialOffsetAnimation.vSpeed = 0f;
			imageMaterialOffsetAnimation.defaultU = 0f;
			imageMaterialOffsetAnimation.defaultV = 0f;
			// Frame 2 is listed twice, giving the order 1, 2, 3, 2, so the sequence climbs to
			// frame 3 and steps back through 2 rather than jumping from 3 straight to 1.
			Texture[] spritePattern = new Texture[4]
			{
				resources.GetValueOption(ResourceNames.lantern_1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.lantern_2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.lantern_3.ToString()).Get(),
				resources.GetValueOption(ResourceNames.lantern_2.ToString()).Get()
			};
			FadeSpriteAnimation fadeSpriteAnimation = new FadeSpriteAnimation(lanternAnimation, lanternSubAnimation, spritePattern, 3f, 2f);
			StartCoroutine(fadeSpriteAnimation.Animation());
			Texture[] textures = new Texture[4]
			{
				resources.GetValueOption(ResourceNames.illumination_1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.illumination_2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.illumination_3.ToString()).Get(),
				resources.GetValueOption(ResourceNames.illumination_4.ToString()).Get()
			};
			// Four illumination frames with 0.2, while the two back-fire frames below use 1; every
			// texture comes from the single dictionary handed to OnLoaded.
			SpriteAnimation spriteAnimation = new SpriteAnimation(illuminationAnimation, textures, 0.2f);
			StartCoroutine(spriteAnimation.Animation());
			Texture[] spritePattern2 = new Texture[3]
			{
				resources.GetValueOption(ResourceNames.fire_fore_1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.fire_fore_2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.fire_fore_3.ToString()).Get()
			};
			FadeSpriteAnimation fadeSpriteAnimation2 = new FadeSpriteAnimation(fireForeAnimation, fireForeSubAnimation, spritePattern2, 1f, 2f);
			StartCoroutine(fadeSpriteAnimation2.Animation());
			Texture[] textures2 = new Texture[2]
			{
				resources.GetValueOption(ResourceNames.fire_back_1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.fire_back_2.ToString()).Get()
			};
			SpriteAnimation spriteAnimation2 = new SpriteAnimation(fireBackAnimation, textures2, 1f);
			StartCoroutine(spriteAnimation2.Animation());
		}
	}
}
