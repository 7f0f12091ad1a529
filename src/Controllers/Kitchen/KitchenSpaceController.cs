/*
 * Drives the display of one kitchen space slot from its UserKitchenSpace record. Initilaize stores
 * the configuration, service, space and completion callback, then Render works out the status with
 * GetStatus and shows or hides the display objects and buttons to match. While cooking, a
 * coroutine refreshes the remaining time text, the slider and the skip cost every 0.5 seconds.
 * When the remaining time string becomes empty, it re-renders, fires cookingCompleted and stops
 * the countdown. Taps go to onTapButton with the current status and the space wrapped as Some, or
 * None when there is no space.
 */
using System;
using System.Collections;
using Selririx.Framework; 
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils; 
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Kitchen
{
  /// <summary>
  /// キッチン空間の制御クラス
  /// </summary>
  public class KitchenSpaceController : SelririxMonoBehaviour
  {
    /// <summary>
    /// ボタンを押下したときの処理
    /// </summary>
    public Action<KitchenSpaceStatus, Option<UserKitchenSpace>> onTapButton;

    /// <summary>
    /// アイコン表示エリア
    /// </summary>
    public GameObject iconImageAreaGameObject;

    /// <summary>
    /// 残り時間表示テキスト
    /// </summary>
    public Text remainingTimeText;

    /// <summary>
    /// 残り時間シークバー
    /// </summary>
    public Slider remainingSlider;

    /// <summary>
    /// 調理終了表示
    /// </summary>
    public Image cookingFinishedImage;

    /// <summary>
    /// 受け取りボタン
    /// </summary>
    public Button receiveButton;

    /// <summary>
    /// スキップボタン
    /// </summary>
    public Button skipButton;

    /// <summary>
    /// 調理開始ボタン
    /// </summary>
    public Button startCookingButton;

    /// <summary>
    /// 空間拡張ボタン
    /// </summary>
    public Button extendButton;

    /// <summary>
    /// 鍋アイコンオブジェクト
    /// </summary>
    public GameObject potGameObject;

    /// <summary>
    /// 空間が開かれいない文字列
    /// </summary>
    public GameObject spaceNotFoundTextGameObject;

    /// <summary>
    /// 空間が開かれていない際のポットのアイコンオブジェクト
    /// </summary>
    public GameObject spaceNotFoundPotGameObject;

    /// <summary>
    /// 解放ボタンに必要な魔鉱石数
    /// </summary>
    public Text extendButtonStoneValueText;

    /// <summary>
    /// スキップボタンのストーン数
    /// </summary>
    public Text skipButtonStoneValueText;

    /// <summary>
    /// 鍋フード用プレハブ
    /// </summary>
    public GameObject foodCellPrefab;

    /// <summary>
    /// キッチンサービス
    /// </summary>
    KitchenService kitchenService;

    /// <summary>
    /// ユーザのキッチンスペース
    /// </summary>
    UserKitchenSpace userKitchenSpace;

    /// <summary>
    /// 料理完了（鍋の調理）時の処理
    /// </summary>
    Action cookingCompleted;

    /// <summary>
    /// キッチンスペースの状態
    /// </summary>
    public enum KitchenSpaceStatus { CookingStarted, CookingFinished, Empty, Locked };

    /// <summary>
    /// キッチンスペースのステータス
    /// </summary>
    KitchenSpaceStatus kitchenSpaceStatus;

    /// <summary>
    /// コンフィグ情報
    /// </summary>
    Configuration configuration;

    /// <summary>
    /// 残時間のカウントダウンを行うかどうか
    /// </summary>
    public bool NeedRemainingTimeCountDown { get { return needRemainingTimeCountDown; } set { needRemainingTimeCountDown = value; } }
    /// <summary>
    /// Loop condition of UpdateRemainingTimeCoroutine: setting it to false ends the loop after the
    /// current half-second wait.
    /// </summary>
    bool needRemainingTimeCountDown = true;

    /// <summary>
    /// 強制的に調理完了表示にするかどうか
    /// </summary>
    bool fourceCookingFinishedMode = false;

    /// <summary>
    /// カウントダウンコルーチン
    /// </summary>
    Coroutine updateRemainingTimeCoroutine;

    /// <summary>
    /// キッチンスペースの初期化を行う
    /// </summary>
    public void Initilaize(Configuration configuration, KitchenService kitchenService, Option<UserKitchenSpace> maybeUserKitchenSpace, Action cookingCompleted)
    {
      // A null space is what makes GetStatus report Locked, so the None case must clear any space
      // from an earlier call.
      this.configuration = configuration;
      this.kitchenService = kitchenService;
      if (maybeUserKitchenSpace.IsDefined())
      {
        this.userKitchenSpace = maybeUserKitchenSpace.Get();
      }
      else
      {
        userKitchenSpace = null;
      }
      this.cookingCompleted = cookingCompleted;
      // Render has to come after the assignments because GetStatus and the display steps read
      // userKitchenSpace and kitchenService.
      Render();
    }

    /// <summary>
    /// ボタンの表示を切り替える
    /// </summary>
    void ChangeButton(bool receive, bool skip, bool start, bool extend)
    {
      receiveButton.gameObject.SetActive(receive);
      skipButton.gameObject.SetActive(skip);
      startCookingButton.gameObject.SetActive(start);
      extendButton.gameObject.SetActive(extend);
    }

    /// <summary>
    /// 調理完了として表示する
    /// </summary>
    public void SetCookingFinishedMode()
    {
      // Only the finished image, the pot, the food icon in its enabled colour and the receive
      // button stay visible. SetFoodImage reads userKitchenSpace.cookingRecipeId, so a space must
      // already be set.
      this.remainingTimeText.gameObject.SetActive(false);
      this.remainingSlider.gameObject.SetActive(false);
      this.cookingFinishedImage.gameObject.SetActive(true);
      this.potGameObject.SetActive(true);
      this.spaceNotFoundTextGameObject.SetActive(false);
      this.spaceNotFoundPotGameObject.SetActive(false);
      SetFoodImage(true);
      ChangeButton(true, false, false, false);
    }

    /// <summary>
    /// ダンジョン・クエストで料理を見たいがために強制で完成モードにしたいときのやつ
    /// </summary>
    public void SetForceCookingFninshedMode()
    {
      // Once the flag is set, GetStatus returns CookingFinished no matter what the space holds, so
      // later Render calls and taps report finished too. No shown code clears it.
      SetCookingFinishedMode();
      fourceCookingFinishedMode = true;
    }

    /// <summary>
    /// 表示を更新する
    /// </summary>
    void Render()
    {
      // The status is cached in the field because SetReminingTimeText checks it before updating
      // the skip cost.
      kitchenSpaceStatus = GetStatus();

      // The four checks are separate ifs, but the status is a single value, so exactly one branch
      // runs.
      if (kitchenSpaceStatus == KitchenSpaceStatus.Locked)
      {
        this.remainingTimeText.gameObject.SetActive(false);
        this.remainingSlider.gameObject.SetActive(false);
        this.cookingFinishedImage.gameObject.SetActive(false);
        this.potGameObject.SetActive(false);
        this.spaceNotFoundTextGameObject.SetActive(true);
        this.spaceNotFoundPotGameObject.SetActive(true);
        // Exactly one opened space uses spaceReleaseOneNeedStone. Any other count, including zero
        // or more than one, uses spaceReleaseTwoNeedStone. For example, with one space opened the
        // text becomes "x" followed by the first value.
        int openedCount = this.kitchenService.GetOpenedSpaceCount();
        if (openedCount == 1)
        {
          this.extendButtonStoneValueText.text = StringExtensions.Formats("x{0}", configuration.spaceReleaseOneNeedStone);
        }
        else
        {
          this.extendButtonStoneValueText.text = StringExtensions.Formats("x{0}", configuration.spaceReleaseTwoNeedStone);
        }

        ChangeButton(false, false, false, true);
      }
      if (kitchenSpaceStatus == KitchenSpaceStatus.Empty)
      {
        this.remainingTimeText.gameObject.SetActive(false);
        this.remainingSlider.gameObject.SetActive(false);
        this.cookingFinishedImage.gameObject.SetActive(false);
        this.potGameObject.SetActive(true);
        this.spaceNotFoundTextGameObject.SetActive(false);
        this.spaceNotFoundPotGameObject.SetActive(false);

        // An empty space has no recipe, so icons left from an earlier render are removed.
        ClearFoodImages();
        ChangeButton(false, false, true, false);
      }
      if (kitchenSpaceStatus == KitchenSpaceStatus.CookingFinished)
      {
        SetCookingFinishedMode();
      }
      if (kitchenSpaceStatus == KitchenSpaceStatus.CookingStarted)
      {
        this.remainingTimeText.gameObject.SetActive(true);
        this.remainingSlider.gameObject.SetActive(true);
        this.cookingFinishedImage.gameObject.SetActive(false);
        this.potGameObject.SetActive(true);
        this.spaceNotFoundTextGameObject.SetActive(false);
        this.spaceNotFoundPotGameObject.SetActive(false);
        // The text is filled before the countdown starts, so the slot does not show a blank time
        // for the first half second.
        SetReminingTimeText();
        SetFoodImage(false);

        // Only the skip button is shown, and after this the countdown coroutine is (re)started.
        ChangeButton(false, true, false, false);

        //　残時間更新
        StartUpdateRemainingTime();
      }
    }

    /// <summary>
    /// アイコン表示エリアのフードを削除する
    /// </summary>
    void ClearFoodImages()
    {
      // Unity's Destroy is deferred to the end of the frame, so the children stay in the hierarchy
      // while this loop enumerates them.
      foreach (Transform child in this.iconImageAreaGameObject.transform)
      {
        Destroy(child.gameObject);
      }
    }

    /// <summary>
    /// フード情報を設定する
    /// </summary>
    void SetFoodImage(bool enable)
    {
      ClearFoodImages();
      // Looks up the food for the space's recipe. If none is found, the icon area is left empty
      // after the clear above.
      var food = kitchenService.GetCookingRecipeFood(userKitchenSpace.cookingRecipeId);
      if (food.IsDefined())
      {
        // Existing children are removed first, and a new food cell is added under the icon area.
        var prefab = Instantiate<GameObject>(foodCellPrefab);
        var controller = prefab.GetComponent<FoodCellController>();
        // With worldPositionStays set to false, the cell keeps its prefab-local layout inside the
        // icon area.
        prefab.transform.SetParent(this.iconImageAreaGameObject.transform, false);
        controller.Initialize(food.Get());
        // Finished mode passes true for the enabled colour, and cooking passes false for the
        // disabled colour.
        if (enable)
        {
          controller.SetEnableColor();
        }
        else
        {
          controller.SetDisableColor();
        }
      }
    }

    /// <summary>
    /// 空間を押下したときの処理を呼び出す
    /// </summary>
    public void OnTapButton()
    {
      // The status is recomputed here rather than read from the cached field, so it reflects the
      // current time and the force flag.
      var status = GetStatus();

      if (onTapButton != null)
      {
        // A null space is wrapped as None, mirroring the Option that Initilaize accepts.
        if (userKitchenSpace != null)
        {
          this.onTapButton(status, new Some<UserKitchenSpace>(userKitchenSpace));
        }
        else
        {
          this.onTapButton(status, new None<UserKitchenSpace>());
        }
      }
    }

    /// <summary>
    /// 今の状態を取得する
    /// </summary>
    public KitchenSpaceStatus GetStatus()
    {
      // The checks run in priority order: the force flag, then no space means Locked, then recipe
      // id 0 means Empty, then finished if the stored seconds are 0 or the remaining time string
      // at DateTime.Now is empty, and otherwise cooking.
      if (fourceCookingFinishedMode)
      {
        return KitchenSpaceStatus.CookingFinished;
      }

      if (userKitchenSpace == null)
      {
        return KitchenSpaceStatus.Locked;
      }

      if (userKitchenSpace.cookingRecipeId == 0)
      {
        return KitchenSpaceStatus.Empty;
      }

      if (userKitchenSpace.cookingEndRemainingSeconds == 0 || userKitchenSpace.GetRemainingTimeString(DateTime.Now) == string.Empty)
      {
        return KitchenSpaceStatus.CookingFinished;
      }
      else
      {
        return KitchenSpaceStatus.CookingStarted;
      }
    }

    /// <summary>
    /// 残時間のカウントダウン
    /// </summary>
    void StartUpdateRemainingTime()
    {
      // Stopping the previous coroutine first keeps two loops from updating the same slot when
      // Render runs again.
      if (updateRemainingTimeCoroutine != null)
      {
        StopCoroutine(updateRemainingTimeCoroutine);
      }
      updateRemainingTimeCoroutine = StartCoroutine(UpdateRemainingTimeCoroutine());
    }

    /// <summary>
    /// 残時間を更新するコルーチン
    /// </summary>
    IEnumerator UpdateRemainingTimeCoroutine()
    {
      // 0.5秒おきに更新
      while (NeedRemainingTimeCountDown)
      {
        // 残時間表示の更新
        this.SetReminingTimeText();

        // The display is refreshed about twice a second.
        yield return new WaitForSeconds(0.5f);
      }

      // This runs only when the loop ends normally. After StopCoroutine the field keeps the old
      // handle, which StartUpdateRemainingTime stops again before starting a new one.
      updateRemainingTimeCoroutine = null;
    }

    /// <summary>
    /// 残時間表示を更新する
    /// </summary>
    void SetReminingTimeText()
    {
      var nowDatetime = DateTime.Now;
        
      // An empty string marks the end of cooking. GetStatus uses the same test, so the Render
      // below switches to the finished display.
      var remainingTimeStirng = this.userKitchenSpace.GetRemainingTimeString(nowDatetime);
      if (remainingTimeStirng == string.Empty)
      {
        // Order here: re-render to finished, notify the owner, then stop the countdown that is
        // usually the caller of this method.
        Render();
        if (this.cookingCompleted != null)
        {
          this.cookingCompleted();
        }
        if (updateRemainingTimeCoroutine != null)
        {
          StopCoroutine(updateRemainingTimeCoroutine);
        }
      }
      else
      {
        // The slider runs from 0 to the recipe time in seconds, and the diff time is clamped into
        // that range. For example, requireMinutes 5 gives a max of 300, and a diff of 320 seconds
        // shows as 300.
        var diffTime = this.userKitchenSpace.GetDiffTime(nowDatetime);
        var cookingRecipe = kitchenService.GetCookingRecipe(userKitchenSpace.cookingRecipeId);
        if (cookingRecipe.IsDefined())
        {
          remainingSlider.minValue = 0.0f;
          remainingSlider.maxValue = cookingRecipe.Get().requireMinutes * 60;
          remainingSlider.value = (float)diffTime.TotalSeconds;

          if (remainingSlider.value > remainingSlider.maxValue)
          {
            remainingSlider.value = remainingSlider.maxValue;
          }
          else if (remainingSlider.value < 0.0f)
          {
            remainingSlider.value = 0.0f;
          }
        }
        remainingTimeText.text = StringExtensions.Formats("{0}", remainingTimeStirng);

        // The skip cost is the diff time in minutes rounded up. For example, 90 seconds is 1.5
        // minutes, which becomes 2 and shows "x2".
        if (kitchenSpaceStatus == KitchenSpaceStatus.CookingStarted)
        {
          var ceildMinutes = Mathf.CeilToInt((float)diffTime.TotalMinutes);
          skipButtonStoneValueText.text = StringExtensions.Formats("x{0}", ceildMinutes);
        }
      }
    }

    /// <summary>
    /// ユーザのキッチンスペースかどうか
    /// </summary>
    public bool IsUserKitchenSpace(UserKitchenSpace userKitchenSpace)
    {
      // Two missing spaces count as the same. Otherwise, spaces are matched by id, not by
      // reference.
      if (this.userKitchenSpace == null)
      {
        return userKitchenSpace == null;
      }

      return this.userKitchenSpace.id == userKitchenSpace.id;
    }

    /// <summary>
    /// 開始ボタンを取得する
    /// </summary>
    public Button GetStartCookingButton()
    {
      // Exposed so callers can reach the start and receive buttons directly.
      return this.startCookingButton;
    }

    /// <summary>
    /// 受取ボタンを取得する
    /// </summary>
    public Button GetRecieveButton()
    {
      return this.receiveButton;
    }
  }
}
