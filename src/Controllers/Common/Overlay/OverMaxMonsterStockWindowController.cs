/*
 * Overlay shown when the character slot limit is reached. It can send the player to enhancement,
 * to the sell-mode monster list, or through a flow that extends the slot limit with stones. Open
 * blocks the Android back key, and every exit path unblocks it again before leaving. The extend
 * flow closes this window, confirms the cost, sends players without enough stones to a purchase
 * window, and otherwise calls the extend service. After it succeeds, it shows the before and after
 * values and invokes the onExtended callback given to Open.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Views.UI.PopupWindow;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.Overlay
{
  /// <summary>
  /// 獲得数最大数超過で売却を保留した場合。
  /// </summary>
  public class OverMaxMonsterStockWindowController : OverlayWindowContentController
  {
    //UI

    public Text description;

    //==================================================

    //external resource

    private BasicTweenPlayer tweenPlayer;

    private UserMaxMonsterStockExtendService userMaxMonsterStockExtendService;

    private Action onExtended;

    private ConfigurationDao configurationDao;

    //==================================================

    void Awake()
    {
      //ビュー
      tweenPlayer = GetComponent<BasicTweenPlayer>();
      //ロジック
      configurationDao = new ConfigurationDao();
      // The service and this controller share one ConfigurationDao instance.
      userMaxMonsterStockExtendService
        = new UserMaxMonsterStockExtendService(configurationDao);
    }

    //==================================================

    public enum InitMode
    {
      /// <summary>
      /// Saved to memory storage by GoToSellMonster before the MonsterList scene is loaded.
      /// </summary>
      Sell,
    }

    public void SetContextName(string context)
    {
      // The context text goes into the {0} slot of a fixed two-line message.
      description.text = string.Format(
          "キャラクター枠が一杯のため、{0}。\n"
          + "キャラクター枠を拡張するか、キャラクターを整理してください。", context);
    }

    public void Open(Action onExtended)
    {
      // The back key stays blocked until one of the action handlers unblocks it.
      ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();
      this.onExtended = onExtended;
      tweenPlayer.Play("FadeIn", null);
    }

    public void ExtendMaxMonster()
    {
      ExtendMaxMonsterStock();
    }

    public void GoToEnhancement()
    {
      ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
      ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.EnhancementMonster);
      Close();
    }

    //売却タップ
    public void GoToSellMonster()
    {
      ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
      // The mode is stored before the scene load so it is already in storage when MonsterList
      // loads.
      ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance
        .Save(
          MemoryStorageManager.StorageKey.MonsterListInitMode,
          InitMode.Sell);
      ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.MonsterList);
      Close();
    }

    private void ExtendMaxMonsterStock()
    {
      // Unblocked at the start, so the key is free again whichever popup follows.
      ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();

      var user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
      var configuration = configurationDao.LoadOrException();
      int stone = configuration.extendMaxMonsterStockStone;
      long userStone = user.wallet.GetTotal();
      int maxMonsterStockCount = user.maxMonsterStockCount;

      // At or above the configured limit, only an informational dialog is shown and nothing is
      // extended.
      if (maxMonsterStockCount >= configuration.limitMaxMonsterStock)
      {
        //おそらく発生し得ないエラー処理
          ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
              .OpenDialogPopupWindow(
                  PopupWindowStyle.NormalWithMiddleCenter
                  , "確認"
                  , "これ以上拡張できません"
                  , okAction: () =>
                  {
                      return;
                  }
              );

          return;
      }
            

      // Placeholders {2} → {3} are the current limit and the limit plus the configured step; for
      // example, 100 and a step of 10 give "100 → 110". {0} is the stone count the user holds and
      // {1} is the cost.
      string message
        = string.Format(
          "魔鉱石を使ってキャラクター枠を拡張しますか？\n"
            + "\n"
            + "キャラクター枠：{2} → {3}\n"
            + "\n"
            + "所持魔鉱石：{0}\n"
            + "必要魔鉱石：{1}\n",
            userStone,
            stone,
            maxMonsterStockCount,
            maxMonsterStockCount + configuration.extendMaxMonsterStockCount);

      // This window is closed before the confirm popup opens, so the popups appear without it.
      Close();

      ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
          .OpenConfirmPopupWindow(
              PopupWindowStyle.NormalWithMiddleCenter
              , "確認"
              , message
              , okAction: () =>
              {
                  //石が足りなければ、商品購入画面へ遷移できれば親切
                  if (stone > userStone)
                  {
                      // The stone check uses the values read when the player tapped. When stones
                      // are short, the player is offered a purchase and no extension happens in
                      // this pass.
                      ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                          .OpenConfirmPopupWindow(
                              PopupWindowStyle.NormalWithMiddleCenter
                              , "確認"
                              , "魔鉱石が足りません。購入しますか？"
                              , okAction: () =>
                              {
                                  //購入画面

                                  ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                                      .OpenPaymentWindow(
                                          onSuccess: () =>
                                          {
                                              return;
                                          },
                                          onFailed: () =>
                                          {
                                              // A failed payment loads the Title scene, while a
                                              // successful one does nothing further here.
                                              ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                                              return;
                                          },
                                          onClose: null
                                      );
                              },
                              cancelAction: null
                          );
                      return;
                  }

                  //拡張処理
                  userMaxMonsterStockExtendService.Extend(
                      onSuccess: (beforeUser, afterUser) =>
                      {
                          // The message uses the before and after users returned by the service.
                          // onExtended runs only after the player dismisses this dialog.
                          string message2
                              = string.Format(
                                  "拡張しました\n\n"
                                  + "{0} → {1}",
                                  beforeUser.maxMonsterStockCount,
                                  afterUser.maxMonsterStockCount);
                          ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance
                              .OpenDialogPopupWindow(
                                  PopupWindowStyle.NormalWithMiddleCenter
                                  , "完了"
                                  , message2
                                  , okAction: () =>
                                  {
                                      onExtended();
                                  }
                              );
                      });
              }
              , cancelAction: null
          );
    }
  }
}
