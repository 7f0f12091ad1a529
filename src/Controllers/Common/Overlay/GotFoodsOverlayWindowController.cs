/*
 * Overlay window that lists obtained foods. Initialize stores the food list, the OK callback and
 * the description text, and Open then adds one food cell per entry with a short delay between
 * each. OnOk forwards the button press to the stored callback when one was given.
 */
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.Overlay
{
  public class GotFoodsOverlayWindowController : OverlayWindowContentController
  {
    public GameObject foodCellPrefab;
    public GameObject foodCellContainer;
    public Text descriptionText;

    private BasicTweenPlayer tweenPlayer;
    private List<UserFood> gotFoods;
    private Action onOk;

    //==================================================

    public void Initialize(string description, List<UserFood> gotFoods, Action onOk)
    {
      // The tween player is fetched here rather than in Awake.
      tweenPlayer = GetComponent<BasicTweenPlayer>();
      this.gotFoods = gotFoods;
      this.onOk = onOk;

      descriptionText.text = description;
      Debug.Log("---------------- size: " + gotFoods.Count);
    }

    public void Open()
    {
      StartCoroutine(OpenCoroutine());
    }

    private IEnumerator OpenCoroutine()
    {
      // New cells are added to the container each time Open runs, at 0.05 s intervals, with their
      // food id and count.
      foreach (var gotFood in gotFoods)
      {
        var cell = Instantiate(foodCellPrefab);
        cell.transform.SetParent(foodCellContainer.transform, false);

        var controller = cell.GetComponent<FoodWithCountCellController>();
        controller.Initialize(gotFood.foodId);
        controller.SetCount(gotFood.itemCount);

        yield return new WaitForSeconds(0.05f);
      }
    }

    public void OnOk()
    {
      // A null onOk simply makes the button do nothing.
      if (onOk != null)
      {
        onOk();
      }
    }
  }
}
