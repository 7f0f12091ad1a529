/*
 * Sets up an emote character on a canvas and loads its emote data asynchronously. Initialize
 * caches the sibling components, sets the layered renderer's layer and sorting order, sets the
 * relative position and marks the instance initialized. PlayEmotion and AnsyncLoad do nothing
 * before that. AnsyncLoad requests emote bytes for the monster's image id from
 * MonsterResourceManager. On arrival it loads them into the EmotePlayer, applies the bust scale
 * from the configuration, sets the starting timeline label and gives the canvas to the scaler and
 * positioner.
 */
using System;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Framework;
using UnityEngine;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Views.UI;

namespace Selririx.Moefan.Controllers.Common
{
    public class CanvasEmoteCharacterController : SelririxMonoBehaviour
    {
        private BasicTweenPlayer tweenPlayer;
        private LayeredRenderer layeredRenderer;
        private EmotePlayer emotePlayer;
        private CanvasRelativePositioner positioner;
        private CanvasRelativeScaler scaler;
        private Canvas canvas;
        private Monster monster;
        private Configuration configuration;
        private bool initialized;

        public void PlayEmotion(string label)
        {
            if(!initialized || emotePlayer == null){
                return;
            }

            // Sets the timeline label the EmotePlayer plays; it is ignored until Initialize has
            // found an EmotePlayer.
            emotePlayer.mainTimelineLabel = label;
        }

        /// <summary>
        /// Only the first call takes effect. The canvas is stored here but reaches the scaler and
        /// positioner only when emote data arrives in AnsyncLoad.
        /// </summary>
        public void Initialize(Canvas canvas, string layerName, int sortingOrder, Vector2 position,
            Configuration configuration)
        {
            if (initialized) return;

            this.tweenPlayer = GetComponent<BasicTweenPlayer>();
            this.layeredRenderer = GetComponent<LayeredRenderer>();
            this.emotePlayer = GetComponent<EmotePlayer>();
            this.positioner = GetComponent<CanvasRelativePositioner>();
            this.scaler = GetComponent<CanvasRelativeScaler>();

            this.canvas = canvas;
            this.configuration = configuration;

            layeredRenderer.layerName = layerName;
            layeredRenderer.sortingOrder = sortingOrder;
            layeredRenderer.Set();

            positioner.relativePosition = position;

            initialized = true;
        }

        public void SetMaterialColor(Color color)
        {
            Renderer mesh = GetComponent<Renderer>();
            // Reading Renderer.material gives this renderer its own material instance, so the tint
            // changes only this character.
            mesh.material.SetColor("_TintColor", color);
        }

        public void FadeIn(Action callback = null)
        {
            // Uses the tween player cached in Initialize, so it must be called after Initialize.
            tweenPlayer.Play("FadeIn", callback);
        }

        public void AnsyncLoad(Monster monster, Action callback = null)
        {
            if (!initialized) return;

            this.monster = monster;
            ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.AnSyncReadEmote(
                monster.GetImageId(), false, (bytes) =>
                {
                    // Unity's overloaded comparison makes this != null false once the object is
                    // destroyed, so a late response skips the component setup; the callback still
                    // runs.
                    if (this != null && emotePlayer != null)
                    {
                        emotePlayer.LoadData(bytes);
                        emotePlayer.bustScale = configuration.EmoteBustActionScale;
                        emotePlayer.mainTimelineLabel = "ニュートラル";
                        scaler.canvas = canvas;
                        positioner.canvas = canvas;
                    }
                    if (callback != null) callback();
                }
            );
        }
    }
}
