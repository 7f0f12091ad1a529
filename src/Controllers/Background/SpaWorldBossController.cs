/*
 * @desc 背景処理(温泉ワールド：ボス)
 * 
 * 
 * 
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;
using Selririx.Moefan.Controllers.Background;


namespace Selririx.Moefan.Controllers.Background{

	/// <summary>
	/// 温泉ワールド/ボスの背景
	/// </summary>
	public class SpaWorldBossController : BackgroundController{

		/// <summary>
		/// 前景
		/// </summary>
		public Image fore;

		/// <summary>
		/// 背景
		/// </summary>
		public Image back;

		/// <summary>
		/// 湯気
		/// </summary>
		public Image steam;

		/// <summary>
		/// 溶岩
		/// </summary>
		public Image lava;


		/// <summary>
		/// Each identifier is requested by its text and read back under the same key; lava_1 to
		/// lava_5 form the lava frames, while fore, back and steam are single textures.
		/// </summary>
		private enum ResourceNames{
			fore,
			back,
			steam,
			lava_1,
			lava_2,
			lava_3,
			lava_4,
			lava_5,
		}

		/// <summary>
		/// バックグラウンディの種類
		/// </summary>
		private AreaResourceManager.BackgroundType bgType = AreaResourceManager.BackgroundType.Boss;

		/// <summary>
		/// バックグラウンディの種類を取得
		/// </summary>
		/// <returns>背景の情報</returns>
		protected override AreaResourceManager.BackgroundType GetBackgroundType(){
			// A constant: this controller reports Boss no matter which area it is used in.
			return AreaResourceManager.BackgroundType.Boss;
		}

		/// <summary>
		/// リソース取得場所の取得
		/// </summary>
		/// <returns>リソースのパスリスト</returns>
		protected override List<string> LoadResourceTargets(){
			List<string> urlList = new List<string>();
			// Eight members yield eight names, e.g. "lava_5".
			foreach(ResourceNames key in Enum<ResourceNames>.GetValues()){
				urlList.Add(key.ToString());
			}
			return urlList;
		}

		/// <summary>
		/// 背景のリソース取得時処理
		/// </summary>
		/// <param name="resources">リソース</param>
		protected override void OnLoaded(Dictionary<string, Texture> resources){
			// fore and back are assigned one texture each through the base-class helper.
			SetImageByTexture(fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());
			SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
			steam.material.mainTexture = resources.GetValueOption(ResourceNames.steam.ToString()).Get();
			// Repeat lets UV coordinates past 1 wrap around rather than clamp to the edge pixels,
			// so the scrolling steam offset keeps showing texture; it is set on the texture
			// itself, not on the material.
			steam.material.mainTexture.wrapMode = TextureWrapMode.Repeat;

			// A new offset component is added to the steam on each OnLoaded call.
			ImageMaterialOffsetAnimation imageMaterialOffsetAnimation = steam.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
			imageMaterialOffsetAnimation.uSpeed = 0.01f;
			imageMaterialOffsetAnimation.vSpeed = 0.0f;
			// The horizontal offset starts at 0.1 and moves at 0.01, while vSpeed and defaultV
			// stay 0, so the vertical offset does not change.
			imageMaterialOffsetAnimation.defaultU = 0.1f;
			imageMaterialOffsetAnimation.defaultV = 0.0f;


			// Five lava textures, lava_1 to lava_5, form the frame array in that order.
			Texture[] frameList = {
				resources.GetValueOption(ResourceNames.lava_1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.lava_2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.lava_3.ToString()).Get(),
				resources.GetValueOption(ResourceNames.lava_4.ToString()).Get(),
				resources.GetValueOption(ResourceNames.lava_5.ToString()).Get(),
			};

			// The lava frames go to SpriteAnimation with arguments 0.1 and 3.0, and the coroutine
			// is owned by this component.
			SpriteAnimation spriteAnimation = new SpriteAnimation(lava, frameList, 0.1f, 3.0f);
			StartCoroutine(spriteAnimation.Animation());

		}
	}
}
