/*
 * @desc 背景処理(スイーツワールド：ボス)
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
	/// スイーツワールド/ボスの背景
	/// </summary>
	public class SweetsWolrdBossController : BackgroundController{

		/// <summary>
		/// 背景
		/// </summary>
		public Image back;

		/// <summary>
		/// ゼリーの奥側
		/// </summary>
		public Image jellyBack;

		/// <summary>
		/// ゼリーの手前側
		/// </summary>
		public Image jellyFore;

		/// <summary>
		/// 真ん中の背景
		/// </summary>
		public Image middle;

		/// <summary>
		/// お菓子
		/// </summary>
		public Image fore;


		/// <summary>
		/// 魚のアニメーション
		/// </summary>
		public Image fishs;

		/// <summary>
		/// ゼリーのアニメーション
		/// </summary>
		public Image jellies;
			

		/// <summary>
		/// Fourteen members: back, fore and middle are static layers, back_jelly_back and
		/// back_jelly_fore are the two jelly layers, back_jelly_1 to back_jelly_3 feed the jelly
		/// animation, and fish_0 to fish_5 feed the fish animation; each identifier is both the
		/// requested name and the lookup key.
		/// </summary>
		private enum ResourceNames{
			back,
			fore,
			middle,
			back_jelly_back,
			back_jelly_fore,
			back_jelly_1,
			back_jelly_2,
			back_jelly_3,
			fish_0,
			fish_1,
			fish_2,
			fish_3,
			fish_4,
			fish_5,
		}

		/// <summary>
		/// バックグラウンディの種類を取得
		/// </summary>
		/// <returns>背景の情報</returns>
		protected override AreaResourceManager.BackgroundType GetBackgroundType(){
			// Always Boss; this controller does not vary its type.
			return AreaResourceManager.BackgroundType.Boss;
		}

		/// <summary>
		/// リソース取得場所の取得
		/// </summary>
		/// <returns>リソースのパスリスト</returns>
		protected override List<string> LoadResourceTargets(){
			List<string> urlList = new List<string>();
			// Each of the fourteen members adds its identifier text, e.g. "back_jelly_fore".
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
			// Five images get a single texture each through the base-class helper; the fishs and
			// jellies images are filled only by the animations below.
			SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
			SetImageByTexture(jellyBack, resources.GetValueOption(ResourceNames.back_jelly_back.ToString()).Get());
			SetImageByTexture(jellyFore, resources.GetValueOption(ResourceNames.back_jelly_fore.ToString()).Get());
			SetImageByTexture(middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());
			SetImageByTexture(fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());

			// The six fish textures are listed in name order, fish_0 to fish_5.
			Texture[] fishFrameList = {
				resources.GetValueOption(ResourceNames.fish_0.ToString()).Get(),
				resources.GetValueOption(ResourceNames.fish_1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.fish_2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.fish_3.ToString()).Get(),
				resources.GetValueOption(ResourceNames.fish_4.ToString()).Get(),
				resources.GetValueOption(ResourceNames.fish_5.ToString()).Get(),
			};

			// The fish animation uses arguments 0.1 and 3.0, and its coroutine is owned by this
			// component.
			SpriteAnimation fishAnimation = new SpriteAnimation(fishs, fishFrameList, 0.1f, 3.0f);
			StartCoroutine(fishAnimation.Animation());

			// Six entries come from only three textures: the sequence 1, 2, 3, 2, 3, 1 uses each
			// of back_jelly_1, back_jelly_2 and back_jelly_3 twice, so the repeats need no extra
			// resource names.
			Texture[] jellyFrameList = {
				resources.GetValueOption(ResourceNames.back_jelly_1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.back_jelly_2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.back_jelly_3.ToString()).Get(),
				resources.GetValueOption(ResourceNames.back_jelly_2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.back_jelly_3.ToString()).Get(),
				resources.GetValueOption(ResourceNames.back_jelly_1.ToString()).Get(),
			};
			// Unlike the fish animation, this call passes 6.0 instead of 3.0 plus a fifth
			// argument, true; both coroutines run side by side on this component and stop together
			// when it is disabled or destroyed.
			SpriteAnimation jellyAnimation = new SpriteAnimation(jellies, jellyFrameList, 0.1f, 6.0f, true);
			StartCoroutine(jellyAnimation.Animation());

		}
	}
}
