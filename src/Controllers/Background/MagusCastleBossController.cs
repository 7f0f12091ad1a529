/*
 * Builds this area's boss background from one static back image and a four-frame light sprite
 * animation. LoadResourceTargets returns the five texture names, and OnLoaded looks each one up in
 * the loaded dictionary. It paints back, then runs the animation coroutine on the lightAnimation
 * image.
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
    public class MagusCastleBossController : BackgroundController
    {
        private enum ResourceNames
        {
            back,
            light1,
            light2,
            light3,
            light4,
        }

        public Image back;
        public Image lightAnimation;

        protected override AreaResourceManager.BackgroundType GetBackgroundType()
        {
            return AreaResourceManager.BackgroundType.Boss;
        }

        protected override List<string> LoadResourceTargets()
        {
            // Names are listed by hand here, so a member added to ResourceNames is not in the list
            // until it is also added in this method.
            var result = new List<string>();
            result.Add(ResourceNames.back.ToString());
            result.Add(ResourceNames.light1.ToString());
            result.Add(ResourceNames.light2.ToString());
            result.Add(ResourceNames.light3.ToString());
            result.Add(ResourceNames.light4.ToString());
            return result;
        }

        protected override void OnLoaded(Dictionary<string, Texture> resources)
        {
            SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());

            // Frames play light1 to light4 in order, with no return leg.
            var lightAnimationTextures = new[]
            {
                resources.GetValueOption(ResourceNames.light1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.light2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.light3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.light4.ToString()).Get(),
            };
            // The local variable hides the field of the same name, which is why
            // this.lightAnimation is needed to reach the target Image.
            var lightAnimation = new SpriteAnimation(this.lightAnimation, lightAnimationTextures, 0.2f);
            StartCoroutine(lightAnimation.Animation());
        }
    }
}
