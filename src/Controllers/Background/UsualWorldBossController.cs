/*
 * Builds the usual-world boss background. It requests seven textures listed in ResourceNames.
 * After loading, back, cloud and middle are fixed images. The airplane layer gets its texture on
 * its material and a newly added offset component with uSpeed 0.005. Three TV frames are handed to
 * a SpriteAnimation started as a coroutine. GetBackgroundType reports Boss.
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
    public class UsualWorldBossController : BackgroundController
    {
        #region Public assign
        public Image back;
        public Image cloud;
        public Image middle;
        public Image airplane;
        public Image tvAnimation;
        #endregion

        /// <summary>
        /// ライブラリ読込対象の背景画像名が網羅された列挙体
        ///
        /// 列挙型の名前は、SetImageByTexture()メソッドの引数に指定するImageクラスのフィールド名と同様にすること
        /// </summary>
        private enum ResourceNames
        {
            /// <summary>
            /// Each member name is sent as a load target and read back as a dictionary key in
            /// OnLoaded. Renaming one keeps both sides matched.
            /// </summary>
            airplane, back, cloud, middle, tv_1, tv_2, tv_3
        }

        /// <summary>
        /// 該当背景の背景種別を返す
        /// </summary>
        protected override AreaResourceManager.BackgroundType GetBackgroundType()
        {
            return AreaResourceManager.BackgroundType.Boss;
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

            // In this world the airplane layer gets the material texture and the offset component,
            // while cloud goes through SetImageByTexture. The settings are uSpeed 0.005 with
            // vSpeed and both defaults at 0.
            airplane.material.mainTexture = resources.GetValueOption(ResourceNames.airplane.ToString()).Get();
            ImageMaterialOffsetAnimation imageMaterial = airplane.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            imageMaterial.uSpeed = 0.005f;
            imageMaterial.vSpeed = 0;
            imageMaterial.defaultU = 0;
            imageMaterial.defaultV = 0;

            // The TV frames run tv_1, tv_2, tv_3. SpriteAnimation gets 1f, where the tropical
            // waves use 0.5f.
            Texture[] textures = {
                resources.GetValueOption(ResourceNames.tv_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.tv_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.tv_3.ToString()).Get(),
            };

            SpriteAnimation spriteAnimation = new SpriteAnimation(tvAnimation, textures, 1f);
            StartCoroutine(spriteAnimation.Animation());
        }
    }
}
