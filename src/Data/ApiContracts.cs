namespace Selririx.Moefan.Data
{
  /// <summary>
  /// APIリクエスト (ApiRequestBase が実装する)
  /// </summary>
  public interface ApiRequest<T>
  {
    ApiResponse<T> GetApiResponse ();

    bool IsError ();

    RequestError GetRequestError ();

    void Send ();
  }

  /// <summary>
  /// APIリクエスト完了時の副次処理
  /// </summary>
  public interface ApiRequestHandler<T>
  {
    void OnSendBefore ();

    void OnFinish ();

    void OnSuccess (ApiRequest<T> req);

    void OnProgress (ApiRequest<T> req, int downloaded, int downloadLength);

    void OnFailure (ApiRequest<T> req);

    // PlainApiRequestHandler has no retry; ApiRequestHandlerBasic's own property implements this.
    bool UseRetry { get { return false; } set { } }
  }

  /// <summary>
  /// レスポンスのパーサ
  /// </summary>
  public interface ApiResponseParser<T>
  {
    T Parse (byte[] bytes);
  }

  /// <summary>
  /// APIレスポンスの基底
  /// </summary>
  public class ApiData
  {
  }
}
