/*
 * A confirmation window for adding a kitchen space. Initialize registers a back-key action that
 * closes the window, stores the cost, the current space count and the callback, reads the wallet
 * total as the owned amount, and renders. Render shows both amounts and a description of the pot
 * count going from current to current+1. When the owned amount is too low, it adds a purchase
 * prompt and switches to the insufficient colour. OnTapExec runs the callback when the amount is
 * enough, and otherwise opens the payment window.
 */
using System;
using Selririx.Framework; 
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Managers;  
using Selririx.Moefan.Utils; 
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Kitchen
{
  /// <summary>
  /// キッチンスペース拡張の確認画面のコントローラ
  /// </summary>
  public class KitchenSpaceExtendConfirmWindowController : OverlayWindowContentController
  {

    /// <summary>
    /// 説明文
    /// </summary>
    public Text descriptionText;

    /// <summary>
    /// 必要数テキスト
    /// </summary>
    public Text needCountText;

    /// <summary>
    /// 持ち数テキスト
    /// </summary>
    public Text ownedCountText;

    /// <summary>
    /// 必要魔鉱石が足りている場合の色
    /// </summary>
    public Color sufficientColor;

    /// <summary>
    /// 必要魔鉱石が足りない場合の色
    /// </summary>
    public Color insufficientColor;

    /// <summary>
    /// 拡張処理
    /// </summary>
 System.Action onExec;

    /// <summary>
    /// 現在のキッチンスペース数
    /// </summary>
    int currentSpaceNumber;

    /// <summary>
    /// 必要な魔鉱石数
    /// </summary>
    long needCount;

    /// <summary>
    /// 持っている魔鉱石数
    /// </summary>
    long ownedCount;

    /// <summary>
    /// キッチンスペースを拡張する
    /// </summary>
    public void Initialize(long needCount, int currentSpaceNumber, System.Action onExec)
    {
      // The Android back key closes the window. OnCloseButton removes this entry with
      // DeleteFirstBackKeyAction after closing.
      ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() =>
      {
        this.Close();
      });

      this.currentSpaceNumber = currentSpaceNumber;
      this.needCount = needCount;
      this.ownedCount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.GetTotal();
      this.onExec = onExec;
      Render();
    }

    /// <summary>
    /// 表示を更新する
    /// </summary>
    void Render()
    {
      needCountText.text = StringExtensions.Formats("{0}", needCount);
      ownedCountText.text = StringExtensions.Formats("{0}", ownedCount);

      // For example, need 100, owned 80 and current 2 gives the purchase prompt, the insufficient
      // colour and a pot count of 2 → 3.
      if (IsSufficient())
      {
       
        descriptionText.text = StringExtensions.Formats("魔鉱石を消費して、鍋の数を増やすことができます。" +
          "\n同時に調理できる数が増加します。" +
          "\n\n\n鍋の数: {0} → {1}",
          currentSpaceNumber, currentSpaceNumber + 1);

        this.needCountText.color = sufficientColor;
      }
      else
      {

        descriptionText.text = StringExtensions.Formats("魔鉱石を消費して、鍋の数を増やすことができます。" +
          "\n同時に調理できる数が増加します。" +
          "\n魔鉱石が足りません。購入しますか？" +
          "\n\n鍋の数: {0} → {1}",
          currentSpaceNumber, currentSpaceNumber + 1);

        this.needCountText.color = insufficientColor;
      }
    }

    /// <summary>
    /// 魔鉱石が足りているかどうか
    /// </summary>
    bool IsSufficient()
    {
      // An equal amount counts as sufficient, for example 100 owned against 100 needed.
      return ownedCount >= needCount;
    }

    /// <summary>
    /// 画面を閉じるボタン押下時の処理
    /// </summary>
    public void OnCloseButton()
    {
      this.Close();
      ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
    }

    /// <summary>
    /// 決定ボタン押下時の処理
    /// </summary>
    public void OnTapExec()
    {
      // This method does not close the window or pop the back-key entry itself when the callback
      // runs.
      if (IsSufficient())
      {
        if (onExec != null)
        {
          onExec();
        }
      }
      else
      {
        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPaymentWindow(
          () => 
          {
            // After a purchase, the wallet total is read again so the counts and colour reflect
            // the new balance.
            ownedCount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.GetTotal();
            Render();
          },
          () => 
          {
            // The second payment-window callback sends the user back to the title scene.
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
          },
          null);
      }
    }
  }
}
