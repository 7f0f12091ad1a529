/*
 * Builds the sweets-world normal background. It requests fifteen textures named by ResourceNames.
 * Once they are loaded, it places five fixed layers, gives the cloud layer a material offset
 * component and starts two frame animations as coroutines. LoadResourceTargets and OnLoaded share
 * the same enum member names as dictionary keys, so a key only lines up on both sides while the
 * lookups use those members. GetBackgroundType reports this background as Normal.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Background
{
    public class SweetsWolrdNormalController : BackgroundController
    {
        #region Public assign
        public Image back;
        public Image jellyBack;
        public Image jellyFore;
        public Image cloud;
        public Image middle;
        public Image fore;
        public Image fishs;
        public Image jellies;
        #endregion

        /// <summary>
        /// ライブラリ読込対象の背景画像名が網羅された列挙体
        ///
        /// 列挙型の名前は、SetImageByTexture()メソッドの引数に指定するImageクラスのフィールド名と同様にすること
        /// </summary>
        private enum ResourceNames
        {
            /// <summary>
            /// Each member's string form is both a requested texture name and the key OnLoaded
            /// reads. Renaming a member changes both at once.
            /// </summary>
            back, back_cloud, fore, middle, back_jelly_back, back_jelly_fore, back_jelly_1, back_jelly_2, back_jelly_3,
            fish_0, fish_1, fish_2, fish_3, fish_4, fish_5
        }

        /// <summary>
        /// 該当背景の背景種別を返す
        /// </summary>
        protected override AreaResourceManager.BackgroundType GetBackgroundType()
        {
            return AreaResourceManager.BackgroundType.Normal;
        }

        /// <summary>
        /// 読み込み対象となる画像情報の名称リストを返す
        /// </summary>
        protected override List<string> LoadResourceTargets()
        {
            var ret = new List<string>();
            // Every member is requested. Adding a member here is enough to have it loaded, but
            // OnLoaded still has to read it to show it.
            foreach (ResourceNames name in Enum<ResourceNames>.GetValues())
            {
                ret.Add(name.ToString());
            }

            return ret;
        }

        /// <summary>
        /// 画像情報が読み込まれた際の処理
        /// </summary>
        /// <param name="resources">LoadResourceTargetsで指定した情報</param>
        protected override void OnLoaded(Dictionary<string, Texture> resources)
        {
            SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
            SetImageByTexture(jellyBack, resources.GetValueOption(ResourceNames.back_jelly_back.ToString()).Get());
            SetImageByTexture(jellyFore, resources.GetValueOption(ResourceNames.back_jelly_fore.ToString()).Get());
            SetImageByTexture(middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());
            SetImageByTexture(fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());

            // The cloud texture goes onto the Image's material instead of through
            // SetImageByTexture. AddComponent attaches a new ImageMaterialOffsetAnimation to the
            // cloud object each time OnLoaded runs. Only uSpeed is non-zero here, at 0.005.
            cloud.material.mainTexture = resources.GetValueOption(ResourceNames.back_cloud.ToString()).Get();
            ImageMaterialOffsetAnimation imageMaterial = cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            imageMaterial.uSpeed = 0.005f;
            imageMaterial.vSpeed = 0;
            imageMaterial.defaultU = 0;
            imageMaterial.defaultV = 0;

            {
                // Six fish frames, fish_0 through fish_5 in that order, feed one SpriteAnimation
                // on the fishs image. StartCoroutine ties its Animation routine to this
                // controller, so the routine stops when the controller is disabled or destroyed.
                Texture[] textures = {
                    resources.GetValueOption(ResourceNames.fish_0.ToString()).Get(),
                    resources.GetValueOption(ResourceNames.fish_1.ToString()).Get(),
                    resources.GetValueOption(ResourceNames.fish_2.ToString()).Get(),
                    resources.GetValueOption(ResourceNames.fish_3.ToString()).Get(),
                    resources.GetValueOption(ResourceNames.fish_4.ToString()).Get(),
                    resources.GetValueOption(ResourceNames.fish_5.ToString()).Get(),
                };

                SpriteAnimation spriteAnimation = new SpriteAnimation(fishs, textures, 0.1f, 3f);
                StartCoroutine(spriteAnimation.Animation());
            }
            {
                // Three loaded textures are reused to build six frames in the order 1, 2, 3, 2, 3,
                // 1. The frame list therefore starts and ends on the same image.
                Texture[] textures = {
                    resources.GetValueOption(ResourceNames.back_jelly_1.ToString()).Get(),
                    resources.GetValueOption(ResourceNames.back_jelly_2.ToString()).Get(),
                    resources.GetValueOption(ResourceNames.back_jelly_3.ToString()).Get(),
                    resources.GetValueOption(ResourceNames.back_jelly_2.ToString()).Get(),
                    resources.GetValueOption(ResourceNames.back_jelly_3.ToString()).Get(),
                    resources.GetValueOption(ResourceNames.back_jelly_1.ToString()).Get(),
                };

                SpriteAnimation spriteAnimation = new SpriteAnimation(jellies, textures, 0.1f, 6, true);
                StartCoroutine(spriteAnimation.Animation());
            }
        }
    }
}
