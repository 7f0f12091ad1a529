/*
 * Sets up this area's normal background, matching the boss version except that GetBackgroundType
 * returns Normal. LoadResourceTargets lists one texture name for each ResourceNames member, and
 * OnLoaded paints the back, magic and light images from the loaded dictionary. It also starts a
 * globe sprite animation and a coroutine that begins the light's tweens after a delay. After that,
 * LightAnimationCallback keeps swapping the light between its "UP" and "DOWN" tweens, using
 * lightCurrentTween as the state shared with the coroutine.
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
    public class MagicCityNormalController : BackgroundController
    {
        /// <summary>
        /// Member names double as dictionary keys in OnLoaded, so a rename changes both the name
        /// requested and the name read.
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
            return AreaResourceManager.BackgroundType.Normal;
        }

        protected override List<string> LoadResourceTargets()
        {
            var result = new List<string>();
            // Building the list from the enum puts any new member into it without editing this
            // method.
            foreach (var value in Utils.Enum<ResourceNames>.GetValues())
                result.Add(value.ToString());
            return result;
        }

        protected override void OnLoaded(Dictionary<string, Texture> resources)
        {
            SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
            SetImageByTexture(magic, resources.GetValueOption(ResourceNames.magic1.ToString()).Get());
            SetImageByTexture(light, resources.GetValueOption(ResourceNames.light1.ToString()).Get());

            // Seven frames, globe1 to globe4 and back to globe1, give an out-and-back sequence in
            // place of a jump from globe4 to globe1.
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
        /// Holds "UP" or "DOWN", the name of the tween last started, which LightAnimationCallback
        /// reads to choose the next one.
        /// </summary>
        private string lightCurrentTween;
        private IEnumerator DoStartLightAnimation()
        {
            // The first light tween starts one second after OnLoaded starts this coroutine.
            yield return new WaitForSeconds(1.0f);

            var tweenPlayer = light.gameObject.GetComponent<BasicTweenPlayer>();
            lightCurrentTween = "UP";
            tweenPlayer.Play(lightCurrentTween, LightAnimationCallback);
        }

        private void LightAnimationCallback()
        {
            // Each completion flips the name and replays with this method as the callback again,
            // so the two tweens keep alternating.
            if (lightCurrentTween == "UP")
                lightCurrentTween = "DOWN";
            else
                lightCurrentTween = "UP";

            var tweenPlayer = light.gameObject.GetComponent<BasicTweenPlayer>();
            tweenPlayer.Play(lightCurrentTween, LightAnimationCallback);
        }
    }
}
