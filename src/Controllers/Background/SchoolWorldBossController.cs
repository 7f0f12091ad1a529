/*
 * Builds this area's boss background. It paints static fore and back layers and scrolls a cloud
 * through its material offset. It also runs two cross-fade sprite animations, one for the blue
 * object and one for the symbol. LoadResourceTargets lists every ResourceNames member, and
 * OnLoaded reads them from the loaded dictionary. Each cross-fade animation gets a main image and
 * its Sub image. OnLoaded first shows the first frame on the main image and then hands both images
 * to CrossFadeSpriteAnimation.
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
    public class SchoolWorldBossController : BackgroundController
    {
        private enum ResourceNames
        {
            fore,
            cloud,
            back,
            blue_object_1,
            blue_object_2,
            blue_object_3,
            symbol_1,
            symbol_2,
            symbol_3,
        }

        public Image fore;
        public Image back;
        public Image cloud;
        /// <summary>
        /// Each animated object comes as a pair, a main image and a Sub image, and both images of a
        /// pair go to the same CrossFadeSpriteAnimation.
        /// </summary>
        public Image blueObject;
        public Image blueObjectSub;
        public Image symbolObject;
        public Image symbolObjectSub;

        protected override AreaResourceManager.BackgroundType GetBackgroundType()
        {
            return AreaResourceManager.BackgroundType.Boss;
        }

        protected override List<string> LoadResourceTargets()
        {
            var result = new List<string>();
            // Taking the names from the enum puts all nine textures, the object and symbol frames
            // included, in the list.
            foreach (var value in Utils.Enum<ResourceNames>.GetValues())
                result.Add(value.ToString());
            return result;
        }

        protected override void OnLoaded(Dictionary<string, Texture> resources)
        {
            SetImageByTexture(fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());
            SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());

            // These set blue_object_1 and symbol_1, the same textures the two frame sequences
            // below begin with.
            SetImageByTexture(blueObject, resources.GetValueOption(ResourceNames.blue_object_1.ToString()).Get());
            SetImageByTexture(symbolObject, resources.GetValueOption(ResourceNames.symbol_1.ToString()).Get());

            // As in the Pandemonium background, the cloud texture is set on the material, and the
            // added component gets a U speed of 0.01, a V speed of 0 and a start of 0,0.
            cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();
            var cloudMaterialAnimation = cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            cloudMaterialAnimation.uSpeed = 0.01f;
            cloudMaterialAnimation.vSpeed = 0.00f;
            cloudMaterialAnimation.defaultU = 0.0f;
            cloudMaterialAnimation.defaultV = 0.0f;

            // Five frames, 1, 2, 3, 3, 2: the sequence climbs to blue_object_3, lists it twice,
            // and steps back to blue_object_2, while blue_object_1 appears only once.
            var blueObjectTextures = new[]
            {
                resources.GetValueOption(ResourceNames.blue_object_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.blue_object_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.blue_object_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.blue_object_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.blue_object_2.ToString()).Get(),
            };
            // blobObjectAnimation is the blue object's animator; it passes 1f and 0.5f as its last
            // two arguments.
            var blobObjectAnimation = new CrossFadeSpriteAnimation(blueObject, blueObjectSub, blueObjectTextures, 1f, 0.5f);
            StartCoroutine(blobObjectAnimation.Animation());

            // Same five-frame pattern as the blue object, 1, 2, 3, 3, 2, using the symbol
            // textures.
            var symbolObjectTextures = new[]
            {
                resources.GetValueOption(ResourceNames.symbol_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.symbol_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.symbol_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.symbol_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.symbol_2.ToString()).Get(),
            };
            // Passes 2f where the blue object's animation passes 1f; the other arguments follow
            // the same layout.
            var symbolObjectAnimation = new CrossFadeSpriteAnimation(symbolObject, symbolObjectSub, symbolObjectTextures, 2f, 0.5f);
            StartCoroutine(symbolObjectAnimation.Animation());
        }
    }
}
