/*
 * Drives a story scene's background: a tinted Image that shows either a loaded sprite or a flat
 * color, an optional area background prefab placed under an anchor object, and iTween shakes of
 * the background root. Setting a background image or color also destroys any area prefab, and
 * SetBackgroundArea replaces the previous one. Shakes record the root's local position first and
 * restore it when stopped, so each shake entry point stops any running shake before recording.
 * Impact runs a half-second shake, then calls the caller's callback through StopImpactShake.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Common.Story
{
    public class StoryBackgroundController : SelririxMonoBehaviour
    {
        public GameObject backgroundRootObject;
        public Image image;
        public GameObject backgroundPrefabPositionObject;

        /// <summary>
        /// Area prefab instance made by SetBackgroundArea; destroyed when replaced or when a plain
        /// image or color is set.
        /// </summary>
        private GameObject backgroundObject;
        private Action impactCallback;
        /// <summary>
        /// Resting local position of the root, written back after every shake so a stopped shake
        /// leaves no offset.
        /// </summary>
        private Vector3 backgroundObjectLocalPosition;

        private readonly string ShakeAnimationName = "StoryBackground.ShakeStart";
        private readonly string ImpactShakeAnimationName = "StoryBackground.ImactShake";

        public void OnEnable(){
            // Records a starting position so StopShake has a value to restore even before any
            // shake has run.
            backgroundObjectLocalPosition = backgroundRootObject.transform.localPosition;
        }
        
        public void SetImage(string path){
            Sprite sprite = ResourceManager.Instance.Load<Sprite> (path);
            image.sprite = sprite;
            // A white tint draws the sprite in its own colors.
            image.color = Color.white;
        }

        public void SetColor(Color color){
            // With no sprite the Image draws the color as a solid fill.
            image.sprite = null;
            image.color = color;
        }

        public void SetBackgroundImage(string path){
            SetImage (path);
            RemoveBackgroundArea ();
        }

        public void SetBackgroundColor(Color color){
            SetColor (color);
            RemoveBackgroundArea ();
        }

        public void SetBackgroundColorBlack(){
            SetBackgroundColor (Color.black);
        }

        /// <summary>
        /// With the default alpha of 0 this is fully transparent black; the half-transparent
        /// variant passes 0.5.
        /// </summary>
        public void SetBackgroundColorTransparent(float alpha = 0.0f){
            SetBackgroundColor (new Color (0, 0, 0, alpha));
        }

        public void SetBackgroundColorHalfTransparent(){
            SetBackgroundColorTransparent (0.5f);
        }

        public void SetBackgroundArea(long backgroundImageId, string type = "normal"){
            // Clears the old prefab first so only one area background stays attached.
            RemoveBackgroundArea ();
            backgroundObject = QuestResourceManager.Instance.ReadAreaBackground (backgroundImageId, type);
            backgroundPrefabPositionObject.AppendChild (backgroundObject,false);
        }
        
        public void RemoveBackgroundArea(){
            if (backgroundObject != null) {
                Destroy(backgroundObject);
            }
        }

        // 振動開始
        public void StartShake(StoryBackgroundController.ShakePower power){
            // Stopping first puts the root back at rest, so the position recorded next is not a
            // mid-shake offset.
            StopAllShake ();
            backgroundObjectLocalPosition = backgroundRootObject.transform.localPosition;

            float x = 0;
            float y = 0;
            // Weak gives amplitude (0.05, 0.30) and Strong gives (0.05, 1.00); any other value
            // leaves both at 0.
            switch (power) {
            case StoryBackgroundController.ShakePower.Weak:
                x = 0.05f;
                y = 0.30f;
                break;
            case StoryBackgroundController.ShakePower.Strong:
                x = 0.05f;
                y = 1.00f;
                break;
            }

            // Loops in 10-second cycles until StopShake or a new shake stops it.
            iTween.ShakePosition (backgroundRootObject, iTween.Hash ("name", ShakeAnimationName, "x", x, "y", y, "time", 10.0f, "looptype", "loop"));
        }

        // 振動停止
        public void StopShake(){
            if (backgroundRootObject != null) {
                // Stops every iTween running on the root, not only the named shake.
                iTween.Stop(backgroundRootObject);
            }
            backgroundRootObject.transform.localPosition = backgroundObjectLocalPosition;
        }

        // 衝撃を与えることで半秒だけ振動する 
        public void Impact(Action callback){
            StopAllShake ();
            backgroundObjectLocalPosition = backgroundRootObject.transform.localPosition;

            float x = 1.0f;
            float y = 1.0f;
            // After 0.5 s iTween sends StopImpactShake to this object with callback as its
            // argument, which resets the position and then invokes the callback.
            iTween.ShakePosition (backgroundRootObject, iTween.Hash ("name", ImpactShakeAnimationName, "x", x, "y", y, "time", 0.5f, "oncomplete", "StopImpactShake", "oncompletetarget", gameObject, "oncompleteparams", callback));
        }

        private void StopImpactShake(Action callback = null){
            if (backgroundRootObject != null) {
                iTween.Stop (backgroundRootObject);
            }
            backgroundRootObject.transform.localPosition = backgroundObjectLocalPosition;

            // StopAllShake calls this with no argument, so the callback runs only on the Impact
            // path.
            if (callback != null) {
                callback();
            }
        }

        private void StopAllShake(){
            // Both stops restore the same recorded position, so the root ends at rest whichever
            // shake was running.
            StopShake ();
            StopImpactShake ();
        }

        public enum ShakePower{
            Weak,
            Strong,
        }
    }
}
