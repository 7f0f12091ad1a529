/*
 * @desc 背景処理(スカイツリー：ボス)
 * 
 * 
 * 
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;
using Selririx.Moefan.Controllers.Background;
using UnityEngine.UI;


namespace Selririx.Moefan.Controllers.Background{

	/// <summary>
	/// スカイツリー/ボスの背景
	/// </summary>
	public class SkyTreeWorldBossController : BackgroundController{

		/// <summary>
		/// 前景
		/// </summary>
		public Image fore;

		/// <summary>
		/// 背景
		/// </summary>
		public Image back;

		/// <summary>
		/// 雲
		/// </summary>
		public Image cloud;

		/// <summary>
		/// 真ん中の背景
		/// </summary>
		public Image middle;

		/// <summary>
		/// アニメーションの下オブジェ
		/// </summary>
		public Image waterfallBase;

		/// <summary>
		/// アニメーション
		/// </summary>
		public Image waterfallAnimation;

		/// <summary>
		/// Each identifier is both the name requested and the dictionary key read back in OnLoaded;
		/// the four waterfall_n members supply animation frames and the other five supply single
		/// images or the cloud.
		/// </summary>
		private enum ResourceNames{
			fore,
			back,
			cloud,
			middle,
			waterfall_base,
			waterfall_1,
			waterfall_2,
			waterfall_3,
			waterfall_4,
		}

		/// <summary>
		/// バックグラウンディの種類を取得
		/// </summary>
		/// <returns>背景の情報</returns>
		protected override AreaResourceManager.BackgroundType GetBackgroundType(){
			return AreaResourceManager.BackgroundType.Boss;
		}

		/// <summary>
		/// リソース取得場所の取得
		/// </summary>
		/// <returns>リソースのパスリスト</returns>
		protected override List<string> LoadResourceTargets(){
			List<string> urlList = new List<string>();
			// Nine members give nine requested names, e.g. the member waterfall_base is requested
			// as the text "waterfall_base".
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
			// The static layers fore, back, middle and waterfall_base each receive one texture
			// through the base-class helper.
			SetImageByTexture(fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());
			SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
			SetImageByTexture(middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());
			SetImageByTexture(waterfallBase, resources.GetValueOption(ResourceNames.waterfall_base.ToString()).Get());

			cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();
			// Repeat makes UV coordinates past 1 wrap back into the texture instead of stretching
			// its edge pixels, so a moving material offset keeps showing cloud; the setting lives
			// on the texture object, so it holds wherever that texture is used.
			cloud.material.mainTexture.wrapMode = TextureWrapMode.Repeat;

			// A new component is added on every OnLoaded call, with horizontal speed 0.01,
			// vertical speed 0 and a starting offset of 0,0.
			ImageMaterialOffsetAnimation imageMaterialOffsetAnimation = cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
			imageMaterialOffsetAnimation.uSpeed = 0.01f;
			imageMaterialOffsetAnimation.vSpeed = 0.0f;
			imageMaterialOffsetAnimation.defaultU = 0.0f;
			imageMaterialOffsetAnimation.defaultV = 0.0f;

			// The four waterfall textures are gathered in name order, 1 to 4, into one array for
			// SpriteAnimation.
			Texture[] frameList = {
				resources.GetValueOption(ResourceNames.waterfall_1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.waterfall_2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.waterfall_3.ToString()).Get(),
				resources.GetValueOption(ResourceNames.waterfall_4.ToString()).Get(),
			};

			SpriteAnimation spriteAnimation = new SpriteAnimation(waterfallAnimation, frameList, 0.2f, 0.0f);
			// Animation() runs as a coroutine owned by this component, so it stops when this
			// GameObject is deactivated or destroyed; no field keeps the SpriteAnimation, only the
			// coroutine refers to it.
			StartCoroutine(spriteAnimation.Animation());

		}
	}
}
