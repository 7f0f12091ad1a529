/*
 * Builds the cat world's boss background. The ResourceNames enum names its textures,
 * LoadResourceTargets returns those names, and OnLoaded takes the dictionary of loaded textures
 * and assigns them to the image fields. The fore, middle, back and bigCat layers each get one
 * still texture. The cloud layer scrolls through a material offset component, and the bigCatBody
 * image cycles through frames in a coroutine.
 */
namespace Selririx.Moefan.Controllers.Background {
    using System.Collections.Generic;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Utils.Extensions;
    using Selririx.Moefan.Views;
    using UnityEngine;
    using UnityEngine.UI;
    public class CatWorldBossController : BackgroundController {
        public Image trimingImage;
        public Image back;
        public Image cloud;
        public Image bigCat;
        public Image bigCatBody;
        public Image middle;
        public Image fore;

        protected override AreaResourceManager.BackgroundType GetBackgroundType() {
            return AreaResourceManager.BackgroundType.Boss;
        }

        /// <summary>
        /// An enum member's ToString is its identifier, so the members are the literal resource
        /// names requested. OnLoaded looks textures up by the same strings, so renaming a member
        /// changes both the request and the lookup.
        /// </summary>
        protected override List<string> LoadResourceTargets() {
            var list = new List<string>();

            foreach (var v in Enum<ResourceNames>.GetValues()) {
                list.Add(v.ToString());
            }

            return list;
        }

        protected override Image GetImage() {
            return this.trimingImage;
        }

        protected override void OnLoaded(Dictionary<string, Texture> resources) {
            this.SetImageByTexture(this.fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());
            this.SetImageByTexture(this.middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());
            this.SetImageByTexture(this.back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
            // The bigCat image gets the big_cat_body texture. The separate bigCatBody image is the
            // one animated below.
            this.SetImageByTexture(this.bigCat, resources.GetValueOption(ResourceNames.big_cat_body.ToString()).Get());

            this.cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();
            // Repeat wrapping lets the cloud texture tile as its offset scrolls past the 0 to 1
            // range, instead of stretching its edge pixels.
            this.cloud.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
            var cloudAnim = this.cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            cloudAnim.uSpeed = 0.005f;
            cloudAnim.vSpeed = 0.000f;
            cloudAnim.defaultU = 0.000f;
            cloudAnim.defaultV = 0.000f;

            // The frames run a, b, c, b, so when the list repeats the cat swings back through b
            // rather than jumping from c to a.
            var bigCatBodyTexs = new[] {
                resources.GetValueOption(ResourceNames.big_cat_a.ToString()).Get(),
                resources.GetValueOption(ResourceNames.big_cat_b.ToString()).Get(),
                resources.GetValueOption(ResourceNames.big_cat_c.ToString()).Get(),
                resources.GetValueOption(ResourceNames.big_cat_b.ToString()).Get(),
            };
            var bigCatBodyAnim = new SpriteAnimation(this.bigCatBody, bigCatBodyTexs, 0.3f);
            this.StartCoroutine(bigCatBodyAnim.Animation());
        }

        private enum ResourceNames {
            back,
            cloud,
            middle,
            fore,
            big_cat_body,
            big_cat_a,
            big_cat_b,
            big_cat_c,
        }
    }
}
