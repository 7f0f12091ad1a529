/*
 * Handler implementations that ApiRequestBase calls: OnSendBefore at the start of Send, OnProgress
 * during download, then OnSuccess or OnFailure, each ending with OnFinish. ApiRequestHandlerBasic
 * holds optional callbacks and turns failures into popups. Transport errors get a retry or
 * scene-reload dialog; HTTP failures are sorted by status code and server error code, mostly
 * ending at the title scene. PlainApiRequestHandler and ApiRequestHandlerWithLoadingIndicator show
 * the global load indicator before sending and hide it on completion. RefreshRequestHandler keeps
 * the basic success path but replaces failure with a caller-supplied action.
 */
using System;
using Selririx.Framework;
using UnityEngine;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.UI.PopupWindow;

namespace Selririx.Moefan.Data
{
  /// <summary>
  /// A minimal handler with no error dialogs at all: it runs only the optional callbacks and shows
  /// and hides the load indicator.
  /// </summary>
  public class PlainApiRequestHandler<T> :ApiRequestHandler<T>
  {
    private Action<ApiRequest<T>> onSuccess;

    private Action<ApiRequest<T>> onFailure;

    public PlainApiRequestHandler(Action<ApiRequest<T>> onSuccess = null, Action<ApiRequest<T>> onFailure = null)
    {
      this.onSuccess = onSuccess;
      this.onFailure = onFailure;
    }
    public void OnSendBefore()
    {
      ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
    }
    /// <summary>
    /// Progress is ignored.
    /// </summary>
    public void OnProgress(ApiRequest<T> req, int downloaded, int downloadLength) { }

    public void OnSuccess(ApiRequest<T> req)
    {
      if (this.onSuccess != null)
      {
        this.onSuccess(req);
      }
      // The indicator is hidden after the callback returns, on success and on failure alike.
      this.OnFinish();
    }

    public void OnFailure(ApiRequest<T> req)
    {
      if (this.onFailure != null)
      {
        this.onFailure(req);
      }
      this.OnFinish();
    }

    public void OnFinish()
    {
      ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
    }
  }
  /// <summary>
  /// リフレッシュAPI用のハンドラ
  /// リフレッシュAPIの失敗のみカスタムして、ログイン失敗処理に渡すように実装
  /// </summary>
  public class RefreshRequestHandler<T> : ApiRequestHandlerBasic<T>
  {
    /// <summary>
    /// Only failure is customised; success goes to the base onSuccess callback passed through the
    /// constructor.
    /// </summary>
    private Action<ApiRequest<T>> onFailure;

    /// <summary>
    /// Initializes a new instance of the <see cref="Selririx.Moefan.Data.RefreshRequestHandler`1">Selririx.Moefan.Data.RefreshRequestHandler`1</see> class.
    /// </summary>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onFailure">On failure.</param>
    public RefreshRequestHandler (Action<ApiRequest<T>> onSuccess = null, Action<ApiRequest<T>> onFailure = null):base(onSuccess)
    {
      this.onFailure = onFailure;
    }

    /// <summary>
    /// API失敗のデフォルト実装
    /// </summary>
    /// <param name="request">Request.</param>
    public override void OnFailure(ApiRequest<T> request)
    {
      // With no failure action this method does nothing: no popup and no OnFinish call.
      if (this.onFailure != null)
      {
        onFailure(request);
        this.OnFinish();   
      }
    }
  }
  /// <summary>
  /// Apiリクエストのための基本的なハンドラ
  /// </summary>
  public class ApiRequestHandlerBasic<T> : ApiRequestHandler<T>
  {
    /// <summary>
    /// On success.
    /// </summary>
    protected Action<ApiRequest<T>> onSuccess;

    /// <summary>
    /// On bad request.
    /// </summary>
    protected Func<ApiRequest<T>, bool> onBadRequest;

    /// <summary>
    /// On progress.
    /// </summary>
    protected Action<ApiRequest<T>, int, int> onProgress;

    /// <summary>
    /// On finish.
    /// </summary>
    protected Action onFinish;

    /// <summary>
    /// Initializes a new instance of the <see cref="Selririx.Moefan.Data.ApiRequestHandlerBasic`1">Selririx.Moefan.Data.ApiRequestHandlerBasic`1</see> class.
    /// </summary>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onBadRequest">On bad request.</param>
    /// <param name="onProgress">On progress.</param>
    /// <param name="onFinish">On finish.</param>
    public ApiRequestHandlerBasic (Action<ApiRequest<T>> onSuccess = null, Func<ApiRequest<T>, bool> onBadRequest = null, Action<ApiRequest<T>, int, int> onProgress = null, Action onFinish = null)
    {
      this.onSuccess = onSuccess;
      this.onBadRequest = onBadRequest;
      this.onProgress = onProgress;
      this.onFinish = onFinish;
      // Retry and single-popup mode are off by default; callers turn them on through the
      // properties after construction.
      UseRetry = false;
      EnableSinglePopup = false;
    }

    /// <summary>
    /// 通信エラー時のリトライを有効にするかどうか
    /// </summary>
    /// <value><c>true</c> if use retry; otherwise, <c>false</c>.</value>
    public bool UseRetry { get; set; }

    /// <summary>
    /// ポップアップを一つだけ表示する
    /// </summary>
    /// <value><c>true</c> if enable single popup; otherwise, <c>false</c>.</value>
    public bool EnableSinglePopup { get; set; }

    /// <summary>
    /// APIの結果が成功の場合のデフォルト実装
    /// </summary>
    /// <param name="req">Request.</param>
    public virtual void OnSuccess (ApiRequest<T> req)
    {
      if (this.onSuccess != null) {
        this.onSuccess (req);
      }
      this.OnFinish ();
    }

    /// <summary>
    /// 受信時のデフォルト実装
    /// </summary>
    /// <param name="req">Request.</param>
    /// <param name="downloaded">Downloaded.</param>
    /// <param name="downloadLength">Download length.</param>
    public virtual void OnProgress (ApiRequest<T> req, int downloaded, int downloadLength)
    {
      if (this.onProgress != null) {
        this.onProgress (req, downloaded, downloadLength);
      }
    }
    
    /// <summary>
    /// API失敗もしくはエラーのデフォルト実装
    /// </summary>
    /// <param name="request">Request.</param>
    public virtual void OnFailure (ApiRequest<T> request)
    {
      // True only for the transport failures set by ApiRequestBase (offline, error, abort,
      // timeouts); those never reach the status-code branch below.
      if (request.IsError ()) {
        var message = TextManager.GetTextByRequestError (request.GetRequestError ());

        if (UseRetry) {
          // With EnableSinglePopup on, the dialog is skipped whenever any popup window is already
          // open; with it off, a dialog always opens.
          if (!EnableSinglePopup || !ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ExistsPopupWindows ()) {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow ("エラー", message + "\nリトライします。", () => {
              // Retrying resends the same request object, which calls OnSendBefore again and in
              // time reaches this handler once more.
              request.Send ();
            });
          }
        } else {
          if (!EnableSinglePopup || !ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ExistsPopupWindows ()) {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow ("エラー", message, () => {
              // Without retry, the current scene reloads once the dialog is confirmed.
              ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Reload ();
            });
          }
        }
        // OnFinish runs right after the dialog opens, not when the user confirms it.
        this.OnFinish ();
      }
      // 通信成功(Bad Request)でエラーメッセージのみ表示するパターン
      else {
        var response = request.GetApiResponse ();
        // The bad-request callback runs only for 400; returning false means it handled the error
        // and handling ends here, while returning true continues to the default 400 popup.
        if (response.StatusCode == 400 && this.onBadRequest != null && !this.onBadRequest (request)) {
          // ここでリターンさせるのは、サーバからエラーが返却されたとしても
          // 通信ハンドラ側で独自処理を書いている場合を考えて。
          // 個別処理を書かずにここに到達したのなら、ここで終了してよい。
          this.OnFinish ();
          return;
        }

        switch (response.StatusCode) {
        // 401 opens no popup and only finishes.
        case 401:
          break;
        case 400:
          if (!EnableSinglePopup || !ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ExistsPopupWindows ()) {
            // The popup depends on the server error code that OnApiFailure parsed from the 400
            // body; a null or unknown code falls to the default dialog.
            switch (response.Error) {
            case "unsupported_app_version":
              {
                var text = TextManager.GetTextByErrorCode (response.Error);
                // The back key stays blocked while this popup is up and is unblocked only by the
                // store action, so the user must take that path.
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction ();
                var popupView = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow ();
                popupView.Initialize ("アップデートのお知らせ", text, PopupWindowStyle.NormalWithMiddleCenter);
                popupView.AddAction (new PopupWindowAction (PopupWindowActionType.AppStore, (PopupWindowView view, UnityEngine.GameObject content) => {
                  ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction ();
                  view.Dismiss ();
                  // The store link opens and the title scene loads in the same action.
                  UnityEngine.Application.OpenURL (GlobalSetting.StoreURL);
                  ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Title);
                }));
                popupView.Show (true);
                break;
              }
            // Resource and master version mismatches share the same update dialog, and both return
            // to the title scene.
            case "unsupported_resource_version":
              {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow ("更新のお知らせ", TextManager.GetTextByErrorCode (response.Error), () => {
                  ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Title);
                });
                break;
              }
            case "unsupported_master_version":
              {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow ("更新のお知らせ", TextManager.GetTextByErrorCode (response.Error), () => {
                  ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Title);
                });
                break;
              }
            default:
              {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow ("エラー", TextManager.GetTextByErrorCode (response.Error), () => {
                  ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Title);
                });
                break;
              }
            }
          }
          break;
        case 500:
          if (!EnableSinglePopup || !ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ExistsPopupWindows ()) {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow ("エラー", TextManager.GetTextByErrorCode (response.Error), () => {
              ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Title);
            });
          }
          break;
        case 503:
          // The 503 body is read as a maintenance notice; if parsing it or building the popup
          // throws, a generic communication-error dialog is shown instead.
          try{
            if (!EnableSinglePopup || !ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ExistsPopupWindows ()) {
              // Parsing happens inside the single-popup check, so the body is not read at all when
              // that check blocks the popup.
              var message = JsonFx.Json.JsonReader.Deserialize<ApiDataMaintenace>(response.ContentAsText).message;
              ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction ();
              var popupView = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow ();
              popupView.Initialize ("メンテナンスのお知らせ", message, PopupWindowStyle.NormalWithMiddleCenter);
              popupView.AddAction (new PopupWindowAction (PopupWindowActionType.OfficialSite, (PopupWindowView view, UnityEngine.GameObject content) => {
                ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction ();
                view.Dismiss ();
                UnityEngine.Application.OpenURL (GlobalSetting.OfficialSiteURL);
                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Title);
              }));
              popupView.Show (true);
            }
          }
          catch(Exception e){
            Debug.Log("Error. " +e.Message);
            if (!EnableSinglePopup || !ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ExistsPopupWindows ()) {
              ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow ("エラー", "通信エラーが発生しました。\nタイトルに戻ります。", () => {
                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Title);
              });
            }
          }
          break;
        // Any other status, such as 404 or 502, gets a generic unexpected-error dialog and then
        // the title scene.
        default:
          if (!EnableSinglePopup || !ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ExistsPopupWindows ()) {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow ("エラー", "予期せぬエラーが発生しました", () => {
              ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Title);
            });
          }
          break;
        }

        // Reached by every status case, 401 included, right after any popup opens.
        this.OnFinish ();
      }
    }

    /// <summary>
    /// 処理前のデフォルト実装
    /// </summary>
    public virtual void OnSendBefore ()
    {
      Debug.Log("OnSendBefore....Called.");
    }

    /// <summary>
    /// 処理後のデフォルト実装
    /// </summary>
    public virtual void OnFinish ()
    {
      Debug.Log("OnFinish....Called.");

      // The optional onFinish callback runs on every completion path that reaches this method,
      // success or failure.
      if (this.onFinish != null) {
        this.onFinish ();
      }
    }
  }

  /// <summary>
  /// ローディングを表示するハンドラ
  /// </summary>
  public class ApiRequestHandlerWithLoadingIndicator<T> : ApiRequestHandlerBasic<T>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Selririx.Moefan.Data.ApiRequestHandlerWithLoadingIndicator`1">Selririx.Moefan.Data.ApiRequestHandlerWithLoadingIndicator`1</see> class.
    /// </summary>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onBadReuqest">On bad reuqest.</param>
    /// <param name="onFinish">On finish.</param>
    public ApiRequestHandlerWithLoadingIndicator(Action<ApiRequest<T>> onSuccess = null, Func<ApiRequest<T>, bool> onBadReuqest = null, Action onFinish = null) : base(onSuccess, onBadReuqest, null ,onFinish)
    {
    }

    /// <summary>
    /// 処理前にローディングを表示する
    /// </summary>
    public override void OnSendBefore ()
    {
      // Shown before Send checks connectivity, so the indicator also appears, then hides, on the
      // offline path.
      ApplicationSelririxMonoBehaviour <GlobalMenuManager>.Instance.ShowLoadIndicator ();
      base.OnSendBefore ();
    }

    /// <summary>
    /// 処理完了時にローディングを隠す
    /// </summary>
    /// <param name="req">Request.</param>
    public override void OnSuccess (ApiRequest<T> req)
    {
      // Hidden before the base logic runs, so the success callback, and on failure any popup, runs
      // with the indicator already gone.
      ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator ();
      base.OnSuccess (req);
    }

    /// <summary>
    /// 処理完了時にローディングを隠す
    /// </summary>
    /// <param name="request">Request.</param>
    public override void OnFailure (ApiRequest<T> request)
    {
      ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator ();
      base.OnFailure (request);
    }
  }
}
