/*
 * Builds the usual-world normal background. It requests ten textures listed in ResourceNames. On
 * load it sets back, cloud and middle as fixed images, attaches an offset component with uSpeed
 * 0.005 to the airplane's material, and starts two independent three-frame TV animations as
 * separate coroutines. GetBackgroundType reports Normal. Unlike UsualWorldBossController, which
 * drives one TV image, this variant drives two.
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
    public class UsualWorldNormalController : BackgroundController
    {
        #region Public assign
        public Image back;
        public Image cloud;
        public Image middle;
        public Image airplane;
        public Image tv1Animation;
        public Image tv2Animation;
        #endregion

        /// <summary>
        /// ライブラリ読込対象の背景画像名が網羅された列挙体
        ///
        /// 列挙型の名前は、SetImageByTexture()メソッドの引数に指定するImageクラスのフィールド名と同様にすること
        /// </summary>
        private enum ResourceNames
        {
            /// <summary>
            /// The string forms of these ten members are both the requested names and the keys
            /// OnLoaded reads. The tv1_ and tv2_ prefixes keep the two TV frame sets apart.
            /// </summary>
            airplane, back, cloud, middle, tv1_1, tv1_2, tv1_3, tv2_1, tv2_2, tv2_3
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
            SetImageByTexture(cloud, resources.GetValueOption(ResourceNames.cloud.ToString()).Get());
            SetImageByTexture(middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());

            // The airplane texture is placed on the Image's material, not set through
            // SetImageByTexture. A new ImageMaterialOffsetAnimation is added on every call, with
            // only uSpeed non-zero at 0.005.
            airplane.material.mainTexture = resources.GetValueOption(ResourceNames.airplane.ToString()).Get();
            ImageMaterialOffsetAnimation imageMaterial = airplane.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            imageMaterial.uSpeed = 0.005f;
            imageMaterial.vSpeed = 0;
            imageMaterial.defaultU = 0;
            imageMaterial.defaultV = 0;

            {
                // The first TV animation uses frames tv1_1, tv1_2 and tv1_3 in that order on
                // tv1Animation. The braces keep its local textures and spriteAnimation separate
                // from the second block.
                Texture[] textures = {
                    resources.GetValueOption(ResourceNames.tv1_1.ToString()).Get(),
                    resources.GetValueOption(ResourceNames.tv1_2.ToString()).Get(),
                    resources.GetValueOption(ResourceNames.tv1_3.ToString()).Get(),
                };

                SpriteAnimation spriteAnimation = new SpriteAnimation(tv1Animation, textures, 1f);
                StartCoroutine(spriteAnimation.Animation());
            }
            {
                // The second TV animation takes the tv2_ frames on tv2Animation. It runs as its
                // own coroutine, so the two TVs cycle independently of each other.
                Texture[] textures = {
                    resources.GetValueOption(ResourceNames.tv2_1.ToString()).Get(),
                    resources.GetValueOption(ResourceNames.tv2_2.ToString()).Get(),
                    resources.GetValueOption(ResourceNames.tv2_3.ToString()).Get(),
                };

                SpriteAnimation spriteAnimation = new SpriteAnimation(tv2Animation, textures, 1f);
                StartCoroutine(spriteAnimation.Animation());
            }
        }
    }
}
