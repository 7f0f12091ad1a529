/*
 * Builds the frozen world's normal background, a single still image: LoadResourceTargets requests
 * only the texture named back, and OnLoaded sets it on the back image.
 */
namespace Selririx.Moefan.Controllers.Background {
    using System.Collections.Generic;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Utils.Extensions;
    using UnityEngine;
    using UnityEngine.UI;
    public class FrozenWorldNormalController : BackgroundController {
        public Image back;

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
            // The key comes from the same enum member that LoadResourceTargets turned into the
            // request, so the request and the lookup stay matched.
            this.SetImageByTexture(this.back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
        }

        private enum ResourceNames {
            back,
        }
    }
}
