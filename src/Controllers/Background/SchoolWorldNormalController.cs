/*
 * @desc 背景処理(りんりんランド：ノーマル)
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
	/// 光ヶ丘りんりんランド/ノーマルの背景
	/// </summary>
	public class SchoolWorldNormalController : BackgroundController{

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
		/// Each member's identifier doubles as a resource name: LoadResourceTargets requests the
		/// ToString text of every member and OnLoaded looks textures up by the same text, so
		/// renaming a member changes both the request and the lookup.
		/// </summary>
		private enum ResourceNames{
			fore,
			cloud,
			back,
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
			// This adds one entry per enum member, so the names fore, cloud and back are
			// requested; adding a member adds a request.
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
			// The fore and back layers get their textures through the base-class helper, while the
			// cloud texture below is placed on the Image's material instead.
			SetImageByTexture(fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());
			SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
			cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();
			// A new offset animation component is attached to the cloud on each OnLoaded call,
			// with horizontal speed 0.01, no vertical speed and a starting offset of 0,0.
			ImageMaterialOffsetAnimation imageMaterialOffsetAnimation = cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
			imageMaterialOffsetAnimation.uSpeed = 0.01f;
			imageMaterialOffsetAnimation.vSpeed = 0.0f;
			imageMaterialOffsetAnimation.defaultU = 0.0f;
			imageMaterialOffsetAnimation.defaultV = 0.0f;
		}

	}
}
