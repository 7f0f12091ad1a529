/*
 * Builds this area's normal background in layers. LoadResourceTargets lists every ResourceNames
 * member, and OnLoaded paints the fore, back and middle images from the loaded dictionary. It puts
 * the cloud texture on the cloud image's material and attaches an ImageMaterialOffsetAnimation to
 * that GameObject. Last, it runs a four-frame fountain sprite animation as a coroutine.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utils = Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Background
{
    public class PandemoniumNormalController : BackgroundController
    {
        private enum ResourceNames
        {
            fore,
            back,
            cloud,
            middle,
            fountain_1,
            fountain_2,
            fountain_3,
            fountain_4,
        }

        public Image back;
        public Image middle;
        public Image fore;
        public Image cloud;
        public Image fountainAnimation;

        protected override AreaResourceManager.BackgroundType GetBackgroundType()
        {
            return AreaResourceManager.BackgroundType.Normal;
        }

        protected override List<string> LoadResourceTargets()
        {
            var result = new List<string>();
            // Taking the names from the enum means every listed member, including the four
            // fountain frames, is in the list without naming each one here.
            foreach (var value in Utils.Enum<ResourceNames>.GetValues())
                result.Add(value.ToString());
            return result;
        }

        protected override void OnLoaded(Dictionary<string, Texture> resources)
        {
            SetImageByTexture(fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());
            SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
            SetImageByTexture(middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());

            // The cloud texture goes onto the image's material, not through SetImageByTexture, and
            // the component added next is given offset settings for that material.
            cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();
            var cloudMaterialAnimation = cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            // A U speed of 0.01, a V speed of 0 and both defaults at 0 set motion along U only,
            // starting from offset 0,0.
            cloudMaterialAnimation.uSpeed = 0.01f;
            cloudMaterialAnimation.vSpeed = 0.00f;
            cloudMaterialAnimation.defaultU = 0.0f;
            cloudMaterialAnimation.defaultV = 0.0f;

            var fountainAnimationTextures = new[]
            {
                resources.GetValueOption(ResourceNames.fountain_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.fountain_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.fountain_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.fountain_4.ToString()).Get(),
            };
            // Passes 0.1f, half the 0.2f the other backgrounds' sprite animations pass; the local
            // hides the field, hence this.fountainAnimation.
            var fountainAnimation = new SpriteAnimation(this.fountainAnimation, fountainAnimationTextures, 0.1f);
            StartCoroutine(fountainAnimation.Animation());
        }
    }
}
