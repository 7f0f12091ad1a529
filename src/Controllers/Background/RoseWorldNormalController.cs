/*
 * Builds this area's normal background from a static back image and a three-frame lava sprite
 * animation. Unlike the boss version, it has no middle layer. LoadResourceTargets lists every
 * ResourceNames member, and OnLoaded reads them from the loaded dictionary.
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
    public class RoseWorldNormalController : BackgroundController
    {
        private enum ResourceNames
        {
            back,
            lava1,
            lava2,
            lava3,
        }

        public Image back;
        public Image lavaAnimation;

        protected override AreaResourceManager.BackgroundType GetBackgroundType()
        {
            return AreaResourceManager.BackgroundType.Normal;
        }

        protected override List<string> LoadResourceTargets()
        {
            var result = new List<string>();
            // The list comes from the enum, so a member added to ResourceNames is added here too.
            foreach (var value in Utils.Enum<ResourceNames>.GetValues())
                result.Add(value.ToString());
            return result;
        }

        protected override void OnLoaded(Dictionary<string, Texture> resources)
        {
            SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());

            // Three frames, lava1 to lava3, in order.
            var lavaAnimationTextures = new[]
            {
                resources.GetValueOption(ResourceNames.lava1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.lava2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.lava3.ToString()).Get()
            };
            // The local variable hides the field of the same name, hence this.lavaAnimation as the
            // Image to animate.
            var lavaAnimation = new SpriteAnimation(this.lavaAnimation, lavaAnimationTextures, 0.2f);
            StartCoroutine(lavaAnimation.Animation());
        }
    }
}
