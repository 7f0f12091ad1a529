/*
 * Shows a food ability's level as a row of stars. Initialize hides every star and gives each one
 * its own copy of the star material at zero alpha. Render then reveals the first rarity stars one
 * by one with a fade-in, a sound and a flash particle, while Show reveals them at once without
 * effects. rarity must not exceed starImages.Length, or the indexing throws.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Dining.MealDirection {
    public class MealDirectionStartsController : SelririxMonoBehaviour {

        public Sprite starSprite;
        public Material starMaterial;
        public Image[] starImages;

        int rarity;
        int soundCount;

        public GameObject flashPrefab;
        

        public void Initialize (int rarity) {
            this.rarity = rarity;
            var color = Color.white;
            color.a = 0.0f;

            foreach (var starImage in starImages) {
                starImage.enabled = false;

                
                // A copy per star keeps changes made to one star's material off the shared asset
                // and off the other stars.
                starImage.material = new Material (starMaterial);
                starImage.color = color;
                starImage.sprite = starSprite;
            }
        }

        public void Render (Action callback = null) {

            StartCoroutine (RenderAnimation (callback));
        }

        IEnumerator RenderAnimation (Action callback) {
            // Counts completed fade-ins for this run; it is reset so that a repeated Render picks
            // its sounds from the start again.
            soundCount = 0;
            for (int i = 1; i <= rarity; i++) {//レアリティ分回ります
                Image starImage = starImages[i - 1];
                starImage.enabled = true;

                var tweenPlayer = starImage.GetComponent<BasicTweenPlayer> ();
                tweenPlayer.Play ("FadeIn", () => {
                    PlayStarSound();
                }
                ); //星を見えるように

                //パーティクルを生成して、星の子に登録しておく（パーティクルが星を元に大きさとかを変更したいので親子関係を作る）
                var flashObj = Instantiate (flashPrefab) as GameObject;
                starImage.gameObject.AppendChild (flashObj, false);

                // For example, rarity 3 waits 0.1 s after each star, so the callback fires about
                // 0.3 s after the start; with rarity 6 the final pause is 0.3 s.
                if(i == 6) {//6つ目の星は時間をかける。他は少しの時差
                    yield return new WaitForSeconds (0.3f);
                } else {
                    yield return new WaitForSeconds (0.1f);             //between wait each frame
                }
            }
            if (callback != null){
                callback();
            }
        }

        void PlayStarSound(){
            // The seventh completed fade-in (count 6) plays the cooking star sound, and every
            // other one plays the gacha sound.
            if(soundCount == 6){
                Debug.Log("7");
                AudioManager.PlayForSE(SEKey.CookingStar);
            }else{
                Debug.Log("not 7");
                AudioManager.PlayForSE(SEKey.GachaSE3);
            }
            soundCount++;
        }
        
        public void Show() {
            for (int i = 1; i <= rarity; i++) {//レアリティ分回ります
                Image starImage = starImages[i - 1];

                
                starImage.color = new Color (starImage.color.r, starImage.color.g, starImage.color.b, 1.0f);
                
                starImage.enabled = true;
            }
        }


    }
}
