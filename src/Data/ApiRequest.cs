/*
 * Builds and sends API calls over BestHTTP and reports each outcome to a pluggable handler.
 * ApiRequestBase.Send first calls the handler's OnSendBefore and fails fast when the device is
 * offline. Otherwise it copies its parameters and headers into an HttpRequestBuilder, whose build
 * stamps a User-Agent from the stored account and the last login time. The HTTP callback wraps the
 * reply in an ApiResponse parsed by P, sorts the request state into success, API failure or
 * transport error, and forwards the result to the handler. The authenticated subclass adds a
 * Bearer header before sending; on a 401 expired_token reply it refreshes the token and resends,
 * within a retry budget.
 */
using System;
using System.Text;
using System.Collections.Generic;
using BestHTTP;
using JsonFx.Json;
using Selririx.Framework;
using UnityEngine;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data
{
  /// <summary>
  /// HTTPリクエスト生成作成クラス
  /// Fluent Interfaceを用いたビルダーパターン
  /// </summary>
  public class HttpRequestBuilder
  {
    /// <summary>
    /// Each builder owns one fresh HTTPRequest; every fluent call changes that object, and build
    /// hands it out.
    /// </summary>
    private HTTPRequest request;

    /// <summary>
    /// Initializes a new instance of the <see cref="HttpRequestBuilder"/> class.
    /// </summary>
    /// <param name="uri">URI</param>
    private HttpRequestBuilder (Uri uri)
    {
      request = new HTTPRequest (uri);
    }

    /// <summary>
    /// メソッドの設定
    /// </summary>
    /// <returns>HttpRequestBuilder</returns>
    /// <param name="method">HTTPメソッド</param>
    public HttpRequestBuilder Method (ApiRequestHttpMethod method)
    {
      // Maps by member name, so every ApiRequestHttpMethod name must also exist in HTTPMethods, or
      // Enum.Parse throws ArgumentException.
      request.MethodType = (HTTPMethods)Enum.Parse (typeof(HTTPMethods), method.ToString ());
      return this;
    }

    /// <summary>
    /// プログレスの登録
    /// </summary>
    /// <returns>HttpRequestBuilder</returns>
    /// <param name="call">ダウンロードの進捗状況を受けるためのコールバック</param>
    public HttpRequestBuilder OnProgress (OnDownloadProgressDelegate call)
    {
      request.OnProgress = call;
      return this;
    }

    /// <summary>
    /// リクエストを終了したときのイベントを受ける
    /// </summary>
    /// <returns>The finish.</returns>
    /// <param name="call">コールバック</param>
    public HttpRequestBuilder OnFinish (OnRequestFinishedDelegate call)
    {
      request.Callback = call;
      return this;
    }

    /// <summary>
    /// Add Header Field
    /// </summary>
    /// <returns>HttpRequestBuilder</returns>
    /// <param name = "key">Key名</param>
    /// <param name = "value">Value値</param>
    public HttpRequestBuilder AddHeader (string key, string value)
    {
      request.AddHeader (key, value);
      return this;
    }

    /// <summary>
    /// Post/Get/Put/Delete時に送るパラメータを登録
    /// </summary>
    /// <returns>HttpRequestBuilder</returns>
    /// <param name = "key">Key名</param>
    /// <param name = "value">Value値</param>
    public HttpRequestBuilder AddParam (string key, string value)
    {
      // Parameters are added as UTF-8 encoded form fields of the request.
      request.AddField (key, value, Encoding.UTF8);
      return this;
    }

    /// <summary>
    /// リクエストを作成して返却する
    /// </summary>
    /// <returns>リクエスト</returns> 
    public HTTPRequest build ()
    {
      //リクエストに情報を設定
      var accountDao = new Dao.AccountDao();
      // With no saved account a blank Account is used, so the User-Agent gets that default's
      // resourceVersion instead of the build failing.
      var account = accountDao.Load().GetOrElse(new Models.Entities.Account());
      var lastLoginTime = ApplicationSelririxMonoBehaviour<Managers.MemoryStorageManager>.Instance.Load<DateTime>(Managers.MemoryStorageManager.StorageKey.LastLoginTime);
      var loginTimeString = string.Empty;
      // When memory storage holds no last login time, the final bracket stays empty, giving "...
      // (Android) ()".
      if (lastLoginTime.IsDefined())
      {
        loginTimeString = lastLoginTime.GetOrException().ToString("yyyy-MM-dd HH:mm:ss");
      }
      // SetHeader rather than AddHeader, so this value replaces any User-Agent supplied through
      // AddHeader.
      request.SetHeader("User-Agent", string.Format("MonsterMusume/{0}/{1} (Android) ({2})",Managers.GlobalSetting.ApplicationVersion,account.resourceVersion,loginTimeString));
      
      return request;
    }

    /// <summary>
    /// リクエスト作成ファクトリ
    /// </summary>
    /// <returns>ReqestBuilder</returns>
    /// <param name="uri">URI</param>
    public static HttpRequestBuilder Create (Uri uri)
    {
      return new HttpRequestBuilder (uri);
    }
  }

  /// <summary>
  /// API通信を行うためのリクエストの実装
  /// </summary>        
  public abstract class ApiRequestBase<P, T> : ApiRequest<T> where P : ApiResponseParser<T>, new()
  {
    /// <summary>
    /// DoOnSuccess, DoOnProgress and DoOnFailure read this field directly, so they rely on the
    /// property getter having run first, which Send does at its first step.
    /// </summary>
    private ApiRequestHandler<T> apiRequestHandler;

    /// <summary>
    /// API通信ハンドラの設定
    /// </summary>
    /// <value>APIリクエスト完了時の副次処理</value>
    public ApiRequestHandler<T> ApiRequestHandler {
      set { apiRequestHandler = value; }
      get {
        // Falls back lazily to ApiRequestHandlerBasic, so a request with no assigned handler still
        // reports its results.
        apiRequestHandler = apiRequestHandler ?? new ApiRequestHandlerBasic<T> ();
        return apiRequestHandler;
      }
    }

    /// <summary>
    /// URI
    /// </summary>
    protected Uri uri;
        
    /// <summary>
    /// HTTPメソッド
    /// </summary>
    protected ApiRequestHttpMethod method;

    /// <summary>
    /// リクエスト・レスポンスパラメータ
    /// </summary>
    protected Dictionary<string, string> parameters = new Dictionary<string, string> ();

    /// <summary>
    /// リクエスト・レスポンスのヘッダー
    /// </summary>
    /// <remarks>
    /// ヘッダーは一つのキーに対して複数のvalueを設定することが可能です。よって2次元配列で登録します。
    /// </remarks>
    protected List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>> ();

    /// <summary>
    /// Apiのレスポンス
    /// </summary>
    protected ApiResponse<T> response;
        
    /// <summary>
    /// リクエストのエラー状況
    /// </summary>
    protected RequestError requestError;
        
    /// <summary>
    /// システムで判定可能なHTTPコードかどうかを返す
    /// </summary>
    /// <returns>List<HTTPCode></returns>
    protected abstract List<int> GetApiSuccessStatusCodes ();

    /// <summary>
    /// Initializes a new instance of the <see cref="ApiRequestBase{P, T}"/> class.
    /// </summary>
    protected ApiRequestBase ()
    {
    }

    /// <summary>
    /// リクエストエラーが発生したかどうかをかえす
    /// </summary>
    public bool IsError ()
    {
      // Only the transport outcomes (offline, error, abort, timeouts) set requestError; a reply
      // with a non-success status does not touch it, and ApiRequestHandlerBasic.OnFailure uses
      // this to tell the two kinds apart.
      return requestError != RequestError.None;
    }

    /// <summary>
    /// リクエストエラーの原因を返す
    /// </summary>
    public RequestError GetRequestError ()
    {
      return requestError;
    }

    /// <summary>
    /// リクエストを投げる
    /// </summary>
    public virtual void Send ()
    {
      // Reading the property here makes apiRequestHandler non-null for every later callback.
      ApiRequestHandler.OnSendBefore ();

      // Connectivity is checked before anything is built; when offline, no HTTP request is made
      // and response is not replaced.
      if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
      {
        requestError = RequestError.OffLine;
        DoOnFailure (this);
        apiRequestHandler.OnFinish ();
      }
      else
      {
        // These are static BestHTTP settings, so they apply to every request made through
        // HTTPManager, not only this one.
        HTTPManager.ConnectTimeout = TimeSpan.FromSeconds(20);
        HTTPManager.RequestTimeout = TimeSpan.FromSeconds(120);

        var requestBuilder = HttpRequestBuilder.Create (uri).Method (method)
                                               .OnFinish (OnFinishRequest)
                                               .OnProgress (OnProgress);

        // Parameters and headers are copied afresh on every Send, so a resend picks up any header
        // changes made in between, such as a refreshed Authorization value.
        foreach (var kv in parameters)
        {
          requestBuilder.AddParam (kv.Key, kv.Value);
        }

        foreach (var kv in headers)
        {
          requestBuilder.AddHeader (kv.Key, kv.Value);
        }

        // build runs at send time, so the User-Agent reflects the account and login time as they
        // are at this moment.
        requestBuilder.build ().Send ();
      }
    }

    /// <summary>
    /// プログレスイベント受信時のデフォルト実装
    /// </summary>
    /// <param name="req">リクエスト</param>
    /// <param name="downloaded">ダウンロードサイズ</param>
    /// <param name="downloadLength">ダウンロード合計</param>
    protected virtual void OnProgress (HTTPRequest req, int downloaded, int downloadLength)
    {
      DoOnProgress (this, downloaded, downloadLength);
    }
        
    /// <summary>
    /// リクエスト終了時のデフォルト実装
    /// </summary>
    /// <param name="req">リクエスト</param>
    /// <param name="res">レスポンス</param>
    protected virtual void OnFinishRequest (HTTPRequest req, HTTPResponse res)
    {
      // The response is wrapped before the state is inspected, so GetApiResponse returns an object
      // for every state handled below, transport errors included.
      response = new ApiResponse<T> (res, new P ());
            
      // Only Finished looks at status codes; each listed error state maps to one RequestError
      // value, and any other state notifies the handler of nothing.
      switch (req.State)
      {
        case HTTPRequestStates.Finished:
          // The subclass hooks OnApiSuccess and OnApiFailure run before the handler is told, so
          // the handler already sees response.Error and the related fields filled in.
          if (IsApiSuccess ())
          {
            Debug.Log ("res: success, status: " + res.StatusCode);
            OnApiSuccess ();
            DoOnSuccess (this);
          }
          else
          {
            Debug.Log ("res: failed, status: " + res.StatusCode);
            OnApiFailure ();
            DoOnFailure (this);
          }
          break;
        case HTTPRequestStates.Error:
          requestError = RequestError.Error;
          DoOnFailure (this);
          break;
        case HTTPRequestStates.Aborted:
          requestError = RequestError.Aborted;
          DoOnFailure (this);
          break;
        case HTTPRequestStates.ConnectionTimedOut:
          requestError = RequestError.ConnectionTimedOut;
          DoOnFailure (this);
          break;
        case HTTPRequestStates.TimedOut:
          requestError = RequestError.TimedOut;
          DoOnFailure (this);
          break;
      }
    }
        
    /// <summary>
    /// 通信で得られた結果を返す
    /// </summary>
    /// <returns>ApiResponse</returns>
    public ApiResponse<T> GetApiResponse ()
    {
      return response;
    }

    /// <summary>
    /// レスポンスがあるかどうかを返す
    /// </summary>
    /// <returns><c>true</c> if this instance has response; otherwise, <c>false</c>.</returns>
    public bool HasResponse ()
    {
      return GetApiResponse () != null;
    }

    /// <summary>
    /// APIリクエストの結果として通信が成功と判定したかを返す
    /// </summary>
    /// <returns>bool</returns>
    protected virtual bool IsApiSuccess ()
    {
      // Success means the status is in the subclass list; with codes {200, 201}, for example, a
      // 204 reply counts as an API failure.
      return GetApiSuccessStatusCodes ().Contains (response.StatusCode);
    }

    /// <summary>
    /// Apiの通信成功時の処理
    /// </summary>
    protected virtual void OnApiSuccess ()
    {
    }

    /// <summary>
    /// Apiの通信失敗時の処理
    /// </summary>
    protected virtual void OnApiFailure ()
    {
      Debug.Log ("OnApiFailure:: Call :: " + response.StatusCode);
      // Only 400 and 401 fill in error details; any other status leaves Error, ErrorTitle and
      // ErrorDescription as they were.
      if (response.StatusCode == 400)
      {
        try
        {
        // The 400 body is parsed as JSON three times; a body that is not valid JSON leaves no error code.
        response.Error = JsonReader.Deserialize<ApiDataBadRequest>(response.ContentAsText).error;
        string error_title = JsonReader.Deserialize<ApiDataBadRequest>(response.ContentAsText).error_title;
        // A missing title or description becomes None rather than null, so callers can test
        // whether it is defined.
        if(error_title != null){
          response.ErrorTitle = new Utils.Some<string>(error_title);
        }else{
          response.ErrorTitle = new Utils.None<string>();
        }
        string error_description = JsonReader.Deserialize<ApiDataBadRequest>(response.ContentAsText).error_description;
        if(error_description != null){
          response.ErrorDescription = new Utils.Some<string>(error_description);
        }else{
          response.ErrorDescription = new Utils.None<string>();
        }
        Debug.Log ("OnApiFailure:: 400 Call :: " + response.Error + " :: "+response.ErrorTitle + " :: "+response.ErrorDescription);
        }
        catch (Exception)
        {
          // When parsing throws, both optional fields are reset to None; Error keeps whatever the
          // first parse set, if that parse got far enough.
          response.ErrorTitle = new Utils.None<string>();
          response.ErrorDescription = new Utils.None<string>();
        }
      }
      else if (response.StatusCode == 401)
      {
        Debug.Log ("OnApiFailure:: 401 Call :: " + response.BearerError);
        // For 401 the error code comes from the WWW-Authenticate Bearer error, not from the body.
        response.Error = response.BearerError;
      }
    }

    /// <summary>
    /// Apiリクエストのハンドラにリクエスト完了を通知
    /// </summary>
    /// <param name="req">ApiRequest</param>
    protected void DoOnSuccess (ApiRequest<T> req)
    {
      apiRequestHandler.OnSuccess (req);
    }

    /// <summary>
    /// 受信時のプログレスをAPIリクエストのハンドラにを通知
    /// </summary>
    /// <param name="req">ApiRequest</param>
    /// <param name="downloaded">ダウンロードしたサイズ</param>
    /// <param name="downloadLength">ダウンロードするサイズ</param>
    protected void DoOnProgress (ApiRequest<T> req, int downloaded, int downloadLength)
    {
      apiRequestHandler.OnProgress (req, downloaded, downloadLength);
    }

    /// <summary>
    /// Apiリクエストのハンドラにリクエスト失敗を通知
    /// </summary>
    /// <param name="req">>ApiRequest</param>
    protected void DoOnFailure (ApiRequest<T> req)
    {
      apiRequestHandler.OnFailure (req);
    }
  }

  /// <summary>
  /// 認証付きのAPI通信を行うためのリクエストの実装
  /// </summary>
  /// <typeparam name="P">パースのフォーマットタイプ</typeparam>
  /// <typeparam name="T">返却値の型</typeparam>
  public abstract class ApiRequestBaseWithAuthentication<P, T> : ApiRequestBase<P, T> where P : ApiResponseParser<T>, new()
  {
    private Dao.AccountDao accountDao;
    /// <summary>
    /// Remaining expired-token refreshes for this request object; IsAuthenticationError decrements
    /// it and nothing restores it, so the budget covers every send of the instance.
    /// </summary>
    protected int restExpiredTokenRetry = 2;

    /// <summary>
    /// 認証ヘッダの名称
    /// </summary>
    protected string AuthorizationHeaderName = "Authorization";

    public ApiRequestBaseWithAuthentication()
    {
      accountDao = new Dao.AccountDao ();
    }

    /// <summary>
    /// Reads the current access token at call time; it is called again after a refresh so the new
    /// token is picked up.
    /// </summary>
    private KeyValuePair<string, string> GetAuthorizationHeader ()
    {
      var account = accountDao.LoadOrException ();
      return new KeyValuePair<string, string> (AuthorizationHeaderName, string.Format ("Bearer {0}", account.accessToken));
    }

    public override void Send ()
    {
      // An Authorization header already in the list, set by a subclass or left from an earlier
      // send, is kept as it is.
      if (!headers.Exists (l => l.Key == AuthorizationHeaderName))
      {
        headers.Add (GetAuthorizationHeader ());
      }

      base.Send ();
    }

    /// <summary>
    /// リクエスト終了時のデフォルト実装
    /// 認証エラーの場合は、自動的に認証リクエストを実行し、認証を取得します。
    /// また、base.OnFinishRequest (req, res)を実行すると、Impl.csのメソッドが呼ばれるが、
    /// 認証エラーの時は、その実装をさせないように、if文で条件付けています。
    /// </summary>
    /// <param name="req">リクエスト</param>
    /// <param name="res">レスポンス</param>
    protected override void OnFinishRequest (HTTPRequest req, HTTPResponse res)
    {
      //ネットワークエラー以外の認証エラーの場合は、認証リクエストをします
      if (req.State == HTTPRequestStates.Finished && IsAuthenticationError (req, res))
      {
        // The refresh runs as its own request with a RefreshRequestHandler; the original req and
        // res are held in the closures until the refresh ends.
        var refreshApi = new Moefan.Data.Api.RefreshApi ();

        refreshApi.ApiRequestHandler = new RefreshRequestHandler<Selririx.Moefan.Models.Auth> (
          (ApiRequest<Selririx.Moefan.Models.Auth> ar) => {
            // Success
            // 再取得したアクセストークンで更新して再実行
            headers = headers.Filter (i => i.Key != AuthorizationHeaderName);
            // Old Authorization entries were dropped just above, so this is the only one, and Send
            // will not keep the expired token.
            headers.Add (GetAuthorizationHeader ());
            // The resend goes through the full Send path again, so OnSendBefore fires a second
            // time on the same handler.
            this.Send ();
          }, 
          (ApiRequest<Selririx.Moefan.Models.Auth> request) => {
            // Failure
            base.OnFinishRequest (req, res);
          }
        );
        // If the refresh fails, the failure closure hands the original 401 to the base flow, which
        // fills response.Error from the Bearer error and notifies this request's handler.
        refreshApi.Send ();
      }
      else
      {
        base.OnFinishRequest (req, res);
      }
    }

    /// <summary>
    /// 認証エラーの場合にtrueを返します
    /// </summary>
    /// <returns><c>true</c>, if Api success was a authenticationed, <c>false</c> otherwise.</returns>
    /// <param name="req">Req.</param>
    /// <param name="res">Res.</param>
    private bool IsAuthenticationError (HTTPRequest req, HTTPResponse res)
    {
      var error = ParseBearerError (res);
      // The conditions short-circuit, so the budget drops only for a Finished 401 with
      // expired_token; starting from 2 the checks see 2, then 1 (both refresh), then 0, which
      // sends the reply to normal failure handling.
      return req.State == HTTPRequestStates.Finished && res.StatusCode == 401 && error == "expired_token" && restExpiredTokenRetry-- > 0;
    }

    /// <summary>
    /// Bearer-Errorを足がすヘッダを抽出して返す
    /// </summary>
    /// <returns>string</returns>
    /// <param name="res">HTTPResponse</param>
    private string ParseBearerError(HTTPResponse res)
    {
      var errorHeader = res.GetFirstHeaderValue ("WWW-Authenticate");
      if (errorHeader != null)
      {
        // Anchored at both ends, so the header must start with Bearer error=" and end with a
        // quote; when it does not match, the method returns null and the reply never counts as
        // expired_token.
        var regex = new System.Text.RegularExpressions.Regex ("^Bearer error=\"(?<error>.+?)\"$");
        var match = regex.Match (errorHeader);
        if (match.Success)
        {
          return match.Groups ["error"].Value;
        }
      }
      return null;
    }
  }
}
