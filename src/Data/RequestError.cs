// Rewritten from its callers: request failure kinds and HTTP methods. None must stay first: an
// untouched request's error field is the default value, which IsError reads as no error.
// ApiRequestHttpMethod names are parsed as BestHTTP's HTTPMethods.
namespace Selririx.Moefan.Data
{
  public enum RequestError
  {
    None,
    Error,
    OffLine,
    Aborted,
    ConnectionTimedOut,
    TimedOut
  }

  public enum ApiRequestHttpMethod
  {
    Get,
    Head,
    Post,
    Put,
    Delete,
    Patch
  }
}
