/*
 * Sets up the normal-type graveyard backdrop: a static back image and a cloud layer whose material
 * gets the cloud texture plus an ImageMaterialOffsetAnimation component with U speed 0.01, V speed
 * 0 and a zero starting offset.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Background
{
	public class GraveyardWorldNormalController : BackgroundController
	{
		private enum ResourceNames
		{
			back = 0,
			cloud = 1
		}

		public Image cloud;

		public Image back;

		protected override AreaResourceManager.BackgroundType GetBackgroundType()
		{
			return AreaResourceManager.BackgroundType.Normal;
		}

		protected override List<string> LoadResourceTargets()
		{
			// Lists the two names explicitly, so a new ResourceNames member is not requested
			// unless it is also added here.
			return new List<string>
			{
				ResourceNames.back.ToString(),
				ResourceNames.cloud.ToString()
			};
		}

		protected override void OnLoaded(Dictionary<string, Texture> resources)
		{
			SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
			cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();
			ImageMaterialOffsetAnimation imageMaterialOffsetAnimation = cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
			imageMaterialOffsetAnimation.uSpeed = 0.01f;
			imageMaterialOffsetAnimation.vSpeed = 0f;
			imageMaterialOffsetAnimation.defaultU = 0f;
			imageMaterialOffsetAnimation.defaultV = 0f;
		}
	}
}
