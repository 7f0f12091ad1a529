/*
 * Sets up this area's boss background. LoadResourceTargets lists one texture name for each
 * ResourceNames member, and OnLoaded reads those names back out of the loaded dictionary. OnLoaded
 * paints the static back, magic and light images and starts a sprite animation on the globe. It
 * then starts a coroutine that begins the light's tweens after a delay. From then on the light
 * switches between two tweens through LightAnimationCallback, and lightCurrentTween is the only
 * state the coroutine and the callback share.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utils = Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Background
{
    public class MagicCityBossController : BackgroundController
    {
        /// <summary>
        /// Each member's name is also the key OnLoaded looks up, so renaming a member changes both
        /// the requested name and the texture read.
        /// </summary>
        private enum ResourceNames
        {
            back,
            light1,
            magic1,
            globe1,
            globe2,
            globe3,
            globe4,
        }

        public Image back;
        public Image globe;
        public Image light;
        public Image magic;

        protected override AreaResourceManager.BackgroundType GetBackgroundType()
        {
            return AreaResourceManager.BackgroundType.Boss;
        }

        protected override List<string> LoadResourceTargets()
        {
            var result = new List<string>();
            // Because the list is built from the enum, any member added to ResourceNames is added
            // here without editing this method.
            foreach (var value in Utils.Enum<ResourceNames>.GetValues())
                result.Add(value.ToString());
            return result;
        }

        protected override void OnLoaded(Dictionary<string, Texture> resources)
        {
            SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
            SetImageByTexture(magic, resources.GetValueOption(ResourceNames.magic1.ToString()).Get());
            SetImageByTexture(light, resources.GetValueOption(ResourceNames.light1.ToString()).Get());

            // Seven frames, globe1 up to globe4 and back down to globe1, so the globe steps out
            // and back instead of jumping from globe4 to globe1.
            var globeTextures = new[]
            {
                resources.GetValueOption(ResourceNames.globe1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.globe2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.globe3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.globe4.ToString()).Get(),
                resources.GetValueOption(ResourceNames.globe3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.globe2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.globe1.ToString()).Get(),
            };
            var globeAnimation = new SpriteAnimation(globe, globeTextures, 0.2f);
            StartCoroutine(globeAnimation.Animation());

            StartCoroutine(DoStartLightAnimation());
        }

        /// <summary>
        /// Holds "UP" or "DOWN", the name of the tween last started; LightAnimationCallback reads
        /// it to pick the other one.
        /// </summary>
        private string lightCurrentTween;
        private IEnumerator DoStartLightAnimation()
        {
            yield return new WaitForSeconds(1.0f);

            // The light's GameObject must carry a BasicTweenPlayer, because the component is
            // fetched here and not added.
            var tweenPlayer = light.gameObject.GetComponent<BasicTweenPlayer>();
            lightCurrentTween = "UP";
            tweenPlayer.Play(lightCurrentTween, LightAnimationCallback);
        }

        private void LightAnimationCallback()
        {
            // Flipping the name and passing this same method as the callback makes the light run
            // UP, DOWN, UP and so on, for as long as the player keeps invoking the callback.
            if (lightCurrentTween == "UP")
                lightCurrentTween = "DOWN";
            else
                lightCurrentTween = "UP";

            var tweenPlayer = light.gameObject.GetComponent<BasicTweenPlayer>();
            tweenPlayer.Play(lightCurrentTween, LightAnimationCallback);
        }
    }
}
