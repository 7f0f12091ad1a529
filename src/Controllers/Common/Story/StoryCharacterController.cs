/*
 * Controls a story character. Awake finds the BasicTweenPlayer and EmotePlayer on the same object
 * and loads the configuration. SetCharacter feeds emote data to the EmotePlayer with the
 * configured bust scale. The other methods change the material's _TintColor, the z depth, the
 * fade-in animation and the emotion label.
 */
using UnityEngine;
using Selririx.Moefan.Views.Tween.Player;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using System;

namespace Selririx.Moefan.Controllers.Common.Story
{
    public class StoryCharacterController : Selririx.Framework.SelririxMonoBehaviour
    {
        private BasicTweenPlayer animationPlayer;
        private EmotePlayer emotePlayer;
        private Configuration configuration;

        void Awake(){
            animationPlayer = GetComponent<BasicTweenPlayer> ();
            emotePlayer = GetComponent<EmotePlayer> ();

            var dao = new ConfigurationDao();
            // Loaded once here, so SetCharacter needs Awake to have run to read the bust scale.
            configuration = dao.LoadOrException(null);
        }

        public void SetCharacter(byte[] emoteData){        
            emotePlayer.LoadData(emoteData);
            emotePlayer.bustScale = configuration.EmoteBustActionScale;
        }

        public void SetDisplay(bool display){
            // The gray RGB is the same either way; only the tint alpha changes, 0.5 when shown and
            // 0 when hidden.
            float a = 0.5f;
            if(!display){
                a = 0.0f;
            }
            Color color = new Color (0.5f, 0.5f, 0.5f, a);
            this.renderer.material.SetColor ("_TintColor", color);
        }

        public void FadeIn(Action callback = null){
            animationPlayer.Play ("FadeIn", callback);
        }

        public void Focus(bool focus){
            Color color = new Color (0.5f, 0.5f, 0.5f, 0.5f);
            // A focused character gets the brighter 0.5 tint at z -1, an unfocused one the darker
            // 0.25 tint at z 0.
            float z = -1.0f;
            if (!focus) {
                color = new Color (0.25f, 0.25f, 0.25f, 0.5f);
                z = 0.0f;
            }
            this.renderer.material.SetColor ("_TintColor", color);
            transform.localPosition = new Vector3 (transform.localPosition.x, transform.localPosition.y, z);
        }

        public void PlayEmotion(string label){
            emotePlayer.mainTimelineLabel = label;
        }

        public void PlayEmotionIfNull(string label){
            // Sets a label only when none is set, so a label already chosen with PlayEmotion is
            // kept.
            if (emotePlayer.mainTimelineLabel == null || emotePlayer.mainTimelineLabel == string.Empty) {
                emotePlayer.mainTimelineLabel = label;
            }
        }
    }
}
