/*
 * Builds this area's boss background. Back and middle are static layers, and a three-frame lava
 * sprite animation plays on its own image. LoadResourceTargets lists every ResourceNames member,
 * and OnLoaded reads each of them back from the loaded dictionary.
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
    public class RoseWorldBossController : BackgroundController
    {
        private enum ResourceNames
        {
            back,
            middle,
            lava1,
            lava2,
            lava3,
        }

        public Image back;
        public Image middle;
        public Image lavaAnimation;

        protected override AreaResourceManager.BackgroundType GetBackgroundType()
        {
            return AreaResourceManager.BackgroundType.Boss;
        }

        protected override List<string> LoadResourceTargets()
        {
            var result = new List<string>();
            // The list comes from the enum, so adding a member adds its name here automatically.
            foreach (var value in Utils.Enum<ResourceNames>.GetValues())
                result.Add(value.ToString());
            return result;
        }

        protected override void OnLoaded(Dictionary<string, Texture> resources)
        {
            SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
            SetImageByTexture(middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());

            // Frames run lava1 to lava3 in order, with no return leg, unlike the globe sequences
            // in the MagicCity backgrounds.
            var lavaAnimationTextures = new[]
            {
                resources.GetValueOption(ResourceNames.lava1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.lava2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.lava3.ToString()).Get()
            };
            // The local variable hides the field of the same name, so this.lavaAnimation picks the
            // target Image.
            var lavaAnimation = new SpriteAnimation(this.lavaAnimation, lavaAnimationTextures, 0.2f);
            StartCoroutine(lavaAnimation.Animation());
        }
    }
}
