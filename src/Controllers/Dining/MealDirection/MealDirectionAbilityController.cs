/*
 * Plays the reveal of one food ability. Initialize stores the ability, caches the BasicTweenPlayer
 * on the same object and sets up the star row and ability cell, so it must run before Render or
 * Show. Render fades the panel in, waits half a second and animates the stars; only then does it
 * fill in the name and description and call onFinish. Show fills the same stars and texts at once,
 * without animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Controllers.Common;

namespace Selririx.Moefan.Controllers.Dining.MealDirection {
    public class MealDirectionAbilityController : SelririxMonoBehaviour {

        public MealDirectionStartsController startsController;

        public BasicTweenPlayer coverTweenPlayer;

        public FoodAbilityCellController abiltyCellController;

        public Text foodAbilityNameText;

        public Text foodAbilityDescriptionText;

        FoodAbility ability;
        BasicTweenPlayer rootTweenPlayer;
        public void Initialize (FoodAbility ability) {

            this.ability = ability;

            rootTweenPlayer = GetComponent<BasicTweenPlayer> ();

            startsController.Initialize (ability.level);

            abiltyCellController.SetFoodAbility (this.ability);
        }

        public void Render (Action onFinish) {
            StartCoroutine (RenderCoroutine (onFinish));
        }

        public IEnumerator RenderCoroutine (Action onFinish) {
            rootTweenPlayer.Play ("FadeIn");
            coverTweenPlayer.Play ("Off");
            yield return new WaitForSeconds (0.5f);
            var starWait = true;
            startsController.Render(() => { starWait = false; });
            // Polls once per frame until the star animation's callback clears the flag, so the
            // texts and onFinish wait for the last star.
            while(starWait == true ) {
                yield return new WaitForEndOfFrame();
            }
            foodAbilityNameText.text = ability.name;
            foodAbilityDescriptionText.text = ability.description;
            onFinish();
        }

        public void Show() {
            startsController.Show();
            foodAbilityNameText.text = ability.name;
            foodAbilityDescriptionText.text = ability.description;
        }
    }
}
