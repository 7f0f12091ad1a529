/*
 * Builds the tropical-world normal background. It asks for seven textures through ResourceNames.
 * Once they arrive, it fills the back, middle and front images, attaches a material offset
 * component to the cloud with uSpeed 0.002, and starts a three-frame wave animation as a
 * coroutine. GetBackgroundType returns Normal; otherwise the steps are the same as in
 * TropicalWorldBossController.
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
    public class TropicalWorldNormalController : BackgroundController
    {
        #region Public assign
        public Image back;
        public Image cloud;
        public Image middle;
        public Image waveAnimation;
        public Image front;
        #endregion

        /// <summary>
        /// ライブラリ読込対象の背景画像名が網羅された列挙体
        ///
        /// 列挙型の名前は、SetImageByTexture()メソッドの引数に指定するImageクラスのフィールド名と同様にすること
        /// </summary>
        private enum ResourceNames
        {
            /// <summary>
            /// Member names are the load keys. OnLoaded looks each one up by its ToString, so the
            /// two methods stay matched through this enum alone.
            /// </summary>
            back, cloud, middle, wave1, wave2, wave3, front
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
            SetImageByTexture(middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());
            SetImageByTexture(front, resources.GetValueOption(ResourceNames.front.ToString()).Get());

            // The cloud texture is written to the Image's material main texture. AddComponent then
            // adds another ImageMaterialOffsetAnimation to the cloud's GameObject on every
            // OnLoaded call.
            cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();
            ImageMaterialOffsetAnimation imageMaterial = cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            imageMaterial.uSpeed = 0.002f;
            imageMaterial.vSpeed = 0;
            imageMaterial.defaultU = 0;
            imageMaterial.defaultV = 0;

            // The frames follow the order wave1, wave2, wave3. Reordering this array changes the
            // playback order.
            Texture[] textures = {
                resources.GetValueOption(ResourceNames.wave1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.wave2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.wave3.ToString()).Get(),
            };

            SpriteAnimation spriteAnimation = new SpriteAnimation(waveAnimation, textures, 0.5f);
            StartCoroutine(spriteAnimation.Animation());
        }
    }
}
