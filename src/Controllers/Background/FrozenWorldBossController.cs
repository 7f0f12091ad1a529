/*
 * Builds the frozen world's boss background: a still back layer and a cross-fade between the anim1
 * and anim2 textures. The cross-fade is drawn on the anime and animeSub images and driven by a
 * coroutine started on this controller.
 */
namespace Selririx.Moefan.Controllers.Background {
    using System.Collections.Generic;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Utils.Extensions;
    using Selririx.Moefan.Views;
    using UnityEngine;
    using UnityEngine.UI;
    public class FrozenWorldBossController : BackgroundController {
        public Image back;
        public Image anime;
        public Image animeSub;

        private enum ResourceNames {
            back,
            anim1,
            anim2,
            anim3,
        }

        protected override AreaResourceManager.BackgroundType GetBackgroundType() {
            return AreaResourceManager.BackgroundType.Boss;
        }

        protected override List<string> LoadResourceTargets() {
            var list = new List<string>();

            foreach (var v in Enum<ResourceNames>.GetValues()) {
                list.Add(v.ToString());
            }

            return list;
        }

        protected override void OnLoaded(Dictionary<string, Texture> resources) {
            this.SetImageByTexture(this.back, resources.GetValueOption(ResourceNames.back.ToString()).Get());

            var animationTextures = new[] {
                resources.GetValueOption(ResourceNames.anim1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.anim2.ToString()).Get(),
            };
            const float interval = 1.25f;
            // overlapInterval 0.625f is exactly half of interval 1.25f. Both go to
            // CrossFadeSpriteAnimation together, so changing one alone breaks that ratio.
            const float overlapInterval = 0.625f;
            var anim = new CrossFadeSpriteAnimation(this.anime, this.animeSub, animationTextures,
                interval, overlapInterval);
            // StartCoroutine ties the animation to this MonoBehaviour, so it stops when the
            // controller's GameObject is deactivated or destroyed.
            this.StartCoroutine(anim.Animation());
        }
    }
}
