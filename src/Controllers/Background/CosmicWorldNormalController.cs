/*
 * Builds the cosmic world's normal background from still, scrolling and flashing layers. OnLoaded
 * places fore, dialog and monitorMain as still images. It puts the earth and space textures
 * straight onto their images' materials and scrolls them with ImageMaterialOffsetAnimation, and it
 * makes monitorSub flash. Every texture is fetched by the ResourceNames identifier that
 * LoadResourceTargets also requested.
 */
namespace Selririx.Moefan.Controllers.Background {
    using System.Collections.Generic;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Utils.Extensions;
    using Selririx.Moefan.Views;
    using UnityEngine;
    using UnityEngine.UI;
    public class CosmicWorldNormalController : BackgroundController {
        public Image earth;
        public Image space;
        public Image fore;
        public Image dialog;
        public Image monitorMain;
        public Image monitorSub;

        private enum ResourceNames {
            fore,
            space,
            earth,
            dialog,
            monitor1,
            monitor2,
        }

        protected override AreaResourceManager.BackgroundType GetBackgroundType() {
            return AreaResourceManager.BackgroundType.Normal;
        }

        protected override List<string> LoadResourceTargets() {
            var list = new List<string>();

            foreach (var v in Enum<ResourceNames>.GetValues()) {
                list.Add(v.ToString());
            }

            return list;
        }

        protected override void OnLoaded(Dictionary<string, Texture> resources) {
            this.SetImageByTexture(this.fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());
            this.SetImageByTexture(this.dialog, resources.GetValueOption(ResourceNames.dialog.ToString()).Get());

            // Earth and space go onto the image's material texture, which the offset component
            // attached below works on. The still layers instead go through SetImageByTexture.
            this.earth.material.mainTexture = resources.GetValueOption(ResourceNames.earth.ToString()).Get();
            const float earthSpeed = 0.003f;
            var earthAnim = this.earth.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            earthAnim.uSpeed = earthSpeed;
            earthAnim.vSpeed = 0.000f;
            earthAnim.defaultU = 0.000f;
            earthAnim.defaultV = 0.000f;

            this.space.material.mainTexture = resources.GetValueOption(ResourceNames.space.ToString()).Get();
            // Space's u speed of 0.005f is 5/3 of earth's 0.003f, so the two layers drift at
            // different rates. Both v speeds and both start offsets are zero.
            const float spaceSpeed = 0.005f;
            var spaceAnim = this.space.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            spaceAnim.uSpeed = spaceSpeed;
            spaceAnim.vSpeed = 0.000f;
            spaceAnim.defaultU = 0.000f;
            spaceAnim.defaultV = 0.000f;

            this.SetImageByTexture(this.monitorMain, resources.GetValueOption(ResourceNames.monitor1.ToString()).Get());

            this.SetImageByTexture(this.monitorSub, resources.GetValueOption(ResourceNames.monitor2.ToString()).Get());
            // Only monitorSub flashes, at the same 512f as the boss background's overlays.
            // monitorMain stays still.
            const float flashSpeed = 512f;
            var monitorSubAnim = this.monitorSub.gameObject.AddComponent<ImageFlashAnimation>();
            monitorSubAnim.flashSpeed = flashSpeed;
        }
    }
}
