/*
 * Builds the cat world's normal background the same way as the boss version, with two small cats
 * added. ResourceNames supplies every texture name to load. OnLoaded sets five still layers,
 * scrolls the cloud through a material offset and starts three frame coroutines: the big cat's
 * body and each small cat's tail. Every texture is read from the dictionary by its enum member's
 * name, so the enum and the lookups must stay in step.
 */
namespace Selririx.Moefan.Controllers.Background {
    using System.Collections.Generic;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Utils.Extensions;
    using Selririx.Moefan.Views;
    using UnityEngine;
    using UnityEngine.UI;
    public class CatWorldNormalController : BackgroundController {
        public Image trimingImage;
        public Image back;
        public Image cloud;
        public Image bigCat;
        public Image bigCatBody;
        public Image fore;
        public Image catA;
        public Image catB;
        public Image catATail;
        public Image catBTail;

        protected override AreaResourceManager.BackgroundType GetBackgroundType() {
            return AreaResourceManager.BackgroundType.Normal;
        }

        /// <summary>
        /// The request list is built from ResourceNames, so adding a texture means adding an enum
        /// member whose identifier matches the resource name exactly.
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
            this.SetImageByTexture(this.back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
            // The bigCat image gets the big_cat_body texture. The bigCatBody image is animated
            // separately below.
            this.SetImageByTexture(this.bigCat, resources.GetValueOption(ResourceNames.big_cat_body.ToString()).Get());
            this.SetImageByTexture(this.catA, resources.GetValueOption(ResourceNames.cat_a.ToString()).Get());
            this.SetImageByTexture(this.catB, resources.GetValueOption(ResourceNames.cat_b.ToString()).Get());

            this.cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();
            // Repeat wrapping makes the cloud tile while its material offset scrolls, instead of
            // smearing its edge pixels outside the 0 to 1 range.
            this.cloud.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
            // Each run of OnLoaded adds another offset component and starts new coroutines, so it
            // is meant to run once per controller.
            var cloudAnim = this.cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            cloudAnim.uSpeed = 0.005f;
            cloudAnim.vSpeed = 0.000f;
            cloudAnim.defaultU = 0.000f;
            cloudAnim.defaultV = 0.000f;

            // The frames run 1, 2, 3, 2, so repeating the list moves the body back through frame 2
            // instead of jumping from 3 to 1.
            var bigCatBodyTexs = new[] {
                resources.GetValueOption(ResourceNames.big_cat_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.big_cat_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.big_cat_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.big_cat_2.ToString()).Get(),
            };
            var bigCatBodyAnim = new SpriteAnimation(this.bigCatBody, bigCatBodyTexs, 0.3f);
            this.StartCoroutine(bigCatBodyAnim.Animation());

            // The six frames run 1, 2, 3, 4, 3, 2, so repeating the list swings the tail out to
            // frame 4 and back with no jump from 4 to 1.
            var catATailTexs = new[] {
                resources.GetValueOption(ResourceNames.cat_a_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.cat_a_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.cat_a_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.cat_a_4.ToString()).Get(),
                resources.GetValueOption(ResourceNames.cat_a_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.cat_a_2.ToString()).Get(),
            };
            // The two tail animations share the 0.1f value and differ only in the last argument:
            // 3f here and 6f for cat B.
            var catATailAnim = new SpriteAnimation(this.catATail, catATailTexs, 0.1f, 3f);
            this.StartCoroutine(catATailAnim.Animation());

            var catBTailTexs = new[] {
                resources.GetValueOption(ResourceNames.cat_b_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.cat_b_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.cat_b_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.cat_b_4.ToString()).Get(),
                resources.GetValueOption(ResourceNames.cat_b_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.cat_b_2.ToString()).Get(),
            };
            var catBTailAnim = new SpriteAnimation(this.catBTail, catBTailTexs, 0.1f, 6f);
            this.StartCoroutine(catBTailAnim.Animation());
        }

        private enum ResourceNames {
            back,
            cloud,
            fore,
            big_cat_body,
            big_cat_1,
            big_cat_2,
            big_cat_3,
            cat_a,
            cat_b,
            cat_a_1,
            cat_a_2,
            cat_a_3,
            cat_a_4,
            cat_b_1,
            cat_b_2,
            cat_b_3,
            cat_b_4,
        }
    }
}
