/*
 * Confirmation overlay for selling monsters. Initialize fills a grid with one monster cell per
 * selected target and adds an owned-count label under each cell. It also shows the gold and
 * currency-item totals, switches on a warning area when any target has non-normal rarity, and then
 * fades the window in. OnOk and OnCancel call the callbacks passed to Initialize.
 */
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.MonsterList;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Selririx.Moefan.Controllers.Common.Overlay
{

  public class MonsterSellConfirmOverlayWindowController : OverlayWindowContentController
  {

    //==================================================

    public GameObject userMonsterCellPrefab;
    public GameObject ownedCountTextPrefab;
    public GameObject userMonsterGridObject;

    public Text goldValue;
    public Text currencyItemCountValue;

    public GameObject rareWarrningAreaObject;

    //==================================================

    private System.Action onOk;
    private System.Action onCancel;
    private BasicTweenPlayer tweenPlayer;

    //==================================================

    public void Initialize(List<MonsterCatalogSellController.SelectedTarget> targetList, long gold, long currencyItemCount, UserMonsterDao userMonsterDao, System.Action onOk, System.Action onCancel)
    {
      this.onOk = onOk;
      this.onCancel = onCancel;
      tweenPlayer = GetComponent<BasicTweenPlayer>();

      bool existsRare = false;
      for (int i = 0; i < targetList.Count; i++)
      {
        var selectedTarget = targetList[i];

        var userMonsterCell = Instantiate(userMonsterCellPrefab);
        UserMonsterCellController controller = userMonsterCell.GetComponent<UserMonsterCellController>();
        userMonsterCell.transform.SetParent(userMonsterGridObject.transform, false);
        controller.AutoImageLoad = true;
        controller.SetMonster(selectedTarget.monster);
        // Only stock targets show rarity plus a selected-count badge set from
        // selectedTarget.count. Other targets keep the cell's default info type.
        if (selectedTarget.stock)
        {
          controller.InfoType = UserMonsterCellController.Info.Rarity;
          controller.SelectedCountChecked = true;
          controller.SetSelectedCount(selectedTarget.count);
        }
        controller.UpdateInfo();

        var ownedCountText = Instantiate(ownedCountTextPrefab);
        var content = ownedCountText.GetComponent<Text>();
        ownedCountText.transform.SetParent(userMonsterCell.transform, false);

        // The owned count comes from the DAO by monster id, so every target of the same monster
        // shows the same number.
        var ownedCount = userMonsterDao.Count(selectedTarget.monster.Monster.id).ToString();
        content.text = "所持数: {0}".Formats(ownedCount);

        // Once any target is found with non-normal rarity the flag stays true, and later targets
        // are not checked.
        if (!existsRare)
        {
          existsRare = !Monster.IsNormalRarity(selectedTarget.monster.Monster.rarity);
        }
      }

      goldValue.text = NumberUtil.ToStringWithComma(gold);
      currencyItemCountValue.text = NumberUtil.ToStringWithComma(currencyItemCount);
      // The warning area is visible only when at least one target is rare.
      rareWarrningAreaObject.SetActive(existsRare);
      tweenPlayer.Play("FadeIn", null);
    }

    //==================================================

    public void OnOk()
    {

      onOk();
    }

    public void OnCancel()
    {
      onCancel();
    }

    //==================================================

  }

}
