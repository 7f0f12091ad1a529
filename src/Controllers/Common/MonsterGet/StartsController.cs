/*
 * Shows a rarity as a row of star images, one star per rarity point, revealed one after another.
 * Initialize must run first: it stores the rarity, picks one sprite tier for all stars, and hides
 * every star with a transparent colour. Render then starts a coroutine that enables each star,
 * plays its fade-in with a sound effect, and adds a flash effect as a child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common.MonsterGet
{
  public class StartsController : SelririxMonoBehaviour
  {
    //==================================================

    public Sprite normalSprite;
    public Sprite rareSprite;
    public Sprite superRareSprite;

    public Material starMaterial;

    public Image[] starImages;

    public GameObject flashPrefab;

    private int rarity;

    //==================================================

    public void Initialize(int rarity)
    {
      this.rarity = rarity;

      var sprite = SelectStarSprite(rarity);
      var color = Color.white;
      color.a = 0f;

      foreach (var star in starImages)
      {
        star.enabled = false;
        // Gives each star its own copy of starMaterial instead of sharing the one asset.
        star.material = new Material(starMaterial);
        star.color = color;
        star.sprite = sprite;
      }
    }

    public void Render(Action callback = null)
    {
      StartCoroutine(RenderAnimation(callback));
    }

    //==================================================

    private IEnumerator RenderAnimation(Action callback)
    {
      // Stars 1..rarity map to indexes 0..rarity-1, so rarity must not exceed starImages.Length.
      for (int i = 1; i <= rarity; i++)
      {
        var starImage = starImages[i - 1];
        starImage.enabled = true;

        var tweenPlayer = starImage.GetComponent<BasicTweenPlayer>();
        tweenPlayer.Play("FadeIn", () =>
        {
          AudioManager.PlayForSE(SEKey.GachaSE6);
        });

        GameObject flashObj = Instantiate(flashPrefab);
        starImage.gameObject.AppendChild(flashObj);

        // The 0.3 s wait spaces the stars. The callback runs after the last wait and does not wait
        // for the last fade to finish.
        yield return new WaitForSeconds(0.3f);
      }

      if (callback != null)
      {
        callback();
      }
    }

    private Sprite SelectStarSprite(int rarity)
    {
      // Rarity 5 or more uses the super-rare sprite, 3–4 the rare sprite, and anything lower the
      // normal sprite.
      if (rarity > 4)
      {
        return this.superRareSprite;
      } else if (rarity > 2)
      {
        return this.rareSprite;
      } else
      {
        return this.normalSprite;
      }
    }
  }
}
