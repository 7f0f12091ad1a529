/*
 * Builds the cherry blossom world's boss background from four still layers. ResourceNames lists
 * back, castle, left and right, and LoadResourceTargets turns each member into a name to load.
 * OnLoaded puts each loaded texture on the image field of the same name, with no animation.
 */
namespace Selririx.Moefan.Controllers.Background {
    using System.Collections.Generic;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Utils.Extensions;
    using UnityEngine;
    using UnityEngine.UI;
    public class CherryBlossomWorldBossController : BackgroundController {
        public Image back;
        public Image castle;
        public Image left;
        public Image right;

        private enum ResourceNames {
            back,
            castle,
            left,
            right,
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

        /// <summary>
        /// Each lookup key is the enum member's ToString, which is its identifier, so it matches a
        /// name produced by LoadResourceTargets.
        /// </summary>
        protected override void OnLoaded(Dictionary<string, Texture> resources) {
            this.SetImageByTexture(this.back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
            this.SetImageByTexture(this.castle, resources.GetValueOption(ResourceNames.castle.ToString()).Get());
            this.SetImageByTexture(this.left, resources.GetValueOption(ResourceNames.left.ToString()).Get());
            this.SetImageByTexture(this.right, resources.GetValueOption(ResourceNames.right.ToString()).Get());
        }
    }
}
