/*
 * Builds the cosmic world's boss background: a still back layer plus three overlays (warning,
 * monitor and side monitor). Each overlay gets a texture and then an ImageFlashAnimation
 * component. Textures are requested by their ResourceNames identifiers and read back from the
 * loaded dictionary under the same strings.
 */
namespace Selririx.Moefan.Controllers.Background {
    using System.Collections.Generic;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Utils.Extensions;
    using Selririx.Moefan.Views;
    using UnityEngine;
    using UnityEngine.UI;
    public class CosmicWorldBossController : BackgroundController {
        public Image back;
        public Image warning;
        public Image monitor;
        public Image sideMonitor;

        /// <summary>
        /// Identifiers such as warning4 and side_monitor3 are the exact resource names loaded. The
        /// image fields they fill have different names, and only OnLoaded fixes which texture goes
        /// where.
        /// </summary>
        private enum ResourceNames {
            back,
            warning4,
            monitor4,
            side_monitor3,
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

            this.SetImageByTexture(this.warning, resources.GetValueOption(ResourceNames.warning4.ToString()).Get());
            // All three overlays use 512f, but each has its own constant, so changing one flash
            // speed leaves the other two unchanged.
            const float warningOverlapAnimationFlashSpeed = 512f;
            // The flash component goes onto the same GameObject whose image just got its texture.
            // A repeat run of OnLoaded would add a second one.
            var warningOverlapAnimation = this.warning.gameObject.AddComponent<ImageFlashAnimation>();
            warningOverlapAnimation.flashSpeed = warningOverlapAnimationFlashSpeed;

            this.SetImageByTexture(this.monitor, resources.GetValueOption(ResourceNames.monitor4.ToString()).Get());
            const float monitorOverlapAnimationFlashSpeed = 512f;
            var monitorOverlapAnimation = this.monitor.gameObject.AddComponent<ImageFlashAnimation>();
            monitorOverlapAnimation.flashSpeed = monitorOverlapAnimationFlashSpeed;

            this.SetImageByTexture(this.sideMonitor, resources.GetValueOption(ResourceNames.side_monitor3.ToString()).Get());
            const float sideMonitorOverlapAnimationFlashSpeed = 512f;
            var sideMonitorOverlapAnimation = this.sideMonitor.gameObject.AddComponent<ImageFlashAnimation>();
            sideMonitorOverlapAnimation.flashSpeed = sideMonitorOverlapAnimationFlashSpeed;
        }
    }
}
