/*
 * @desc 背景処理(温泉ワールド：ノーマル)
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
	/// 温泉ワールド/ノーマルの背景
	/// </summary>
	public class SpaWorldNormalController : BackgroundController{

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
		/// 水飛沫
		/// </summary>
		public Image wave;


		/// <summary>
		/// Identifiers double as the requested names and the lookup keys; wave_1 to wave_7 are
		/// splash frames, while fore, back and steam are single textures.
		/// </summary>
		private enum ResourceNames{
			fore,
			back,
			steam,
			wave_1,
			wave_2,
			wave_3,
			wave_4,
			wave_5,
			wave_6,
			wave_7,
		}

		/// <summary>
		/// バックグラウンディの種類を取得
		/// </summary>
		/// <returns>背景の情報</returns>
		protected override AreaResourceManager.BackgroundType GetBackgroundType(){
			// A constant: the Normal type is returned whatever the area.
			return AreaResourceManager.BackgroundType.Normal;
		}

		/// <summary>
		/// リソース取得場所の取得
		/// </summary>
		/// <returns>リソースのパスリスト</returns>
		protected override List<string> LoadResourceTargets(){
			List<string> urlList = new List<string>();
			// Ten members produce ten names, e.g. "wave_7".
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
			// The fore and back images each get their single texture through the base-class
			// helper.
			SetImageByTexture(fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());
			SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
			steam.material.mainTexture = resources.GetValueOption(ResourceNames.steam.ToString()).Get();
			// Repeat wraps UV coordinates past 1 back into the texture instead of clamping them,
			// which a scrolling offset on the steam relies on; the setting is stored on the
			// texture object.
			steam.material.mainTexture.wrapMode = TextureWrapMode.Repeat;

			// A new component is attached to the steam every time OnLoaded runs, with speed 0.01
			// horizontally, 0 vertically and a starting offset of 0,0.
			ImageMaterialOffsetAnimation imageMaterialOffsetAnimation = steam.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
			imageMaterialOffsetAnimation.uSpeed = 0.01f;
			imageMaterialOffsetAnimation.vSpeed = 0.0f;
			imageMaterialOffsetAnimation.defaultU = 0.0f;
			imageMaterialOffsetAnimation.defaultV = 0.0f;

			// The seven wave textures, wave_1 to wave_7, are listed in that order as the splash
			// frames.
			Texture[] frameList = {
				resources.GetValueOption(ResourceNames.wave_1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.wave_2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.wave_3.ToString()).Get(),
				resources.GetValueOption(ResourceNames.wave_4.ToString()).Get(),
				resources.GetValueOption(ResourceNames.wave_5.ToString()).Get(),
				resources.GetValueOption(ResourceNames.wave_6.ToString()).Get(),
				resources.GetValueOption(ResourceNames.wave_7.ToString()).Get(),
			};

			// The frames go to SpriteAnimation with arguments 0.1 and 3.0, and the coroutine runs
			// on this component and stops with it.
			SpriteAnimation spriteAnimation = new SpriteAnimation(wave, frameList, 0.1f, 3.0f);
			StartCoroutine(spriteAnimation.Animation());

		}
	}
}
