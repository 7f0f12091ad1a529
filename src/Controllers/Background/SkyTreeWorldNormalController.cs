/*
 * @desc 背景処理(スカイツリー：ノーマル)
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
	/// スカイツリー/ノーマルの背景
	/// </summary>
	public class SkyTreeWorldNormalController : BackgroundController{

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
		/// Identifiers serve as resource names for both the request list and the lookup in
		/// OnLoaded; waterfall_1 to waterfall_4 are animation frames, the rest single textures.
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
			return AreaResourceManager.BackgroundType.Normal;
		}

		/// <summary>
		/// リソース取得場所の取得
		/// </summary>
		/// <returns>リソースのパスリスト</returns>
		protected override List<string> LoadResourceTargets(){
			List<string> urlList = new List<string>();
			// One name per member, nine in all; the text is the identifier itself, e.g.
			// "waterfall_3".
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
			// Four layers (fore, back, middle, waterfall_base) are filled by the base-class
			// helper, one texture each.
			SetImageByTexture(fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());
			SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
			SetImageByTexture(middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());
			SetImageByTexture(waterfallBase, resources.GetValueOption(ResourceNames.waterfall_base.ToString()).Get());
			// Only the material's main texture is set for the cloud; the texture's wrap mode is
			// left as it was when loaded.
			cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();

			// This adds a fresh offset component to the cloud each time OnLoaded runs, configured
			// for a horizontal speed of 0.01, no vertical speed and a start at 0,0.
			ImageMaterialOffsetAnimation imageMaterialOffsetAnimation = cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
			imageMaterialOffsetAnimation.uSpeed = 0.01f;
			imageMaterialOffsetAnimation.vSpeed = 0.0f;
			imageMaterialOffsetAnimation.defaultU = 0.0f;
			imageMaterialOffsetAnimation.defaultV = 0.0f;

			// The frame array holds waterfall_1 to waterfall_4 in that order.
			Texture[] frameList = {
				resources.GetValueOption(ResourceNames.waterfall_1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.waterfall_2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.waterfall_3.ToString()).Get(),
				resources.GetValueOption(ResourceNames.waterfall_4.ToString()).Get(),
			};

			// The waterfall frames go to SpriteAnimation with arguments 0.1 and 0.0, and the
			// coroutine is owned by this component, so it ends along with it.
			SpriteAnimation spriteAnimation = new SpriteAnimation(waterfallAnimation, frameList, 0.1f, 0.0f);
			StartCoroutine(spriteAnimation.Animation());

		}
	}
}
