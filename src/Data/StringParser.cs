using System.Text;

namespace Selririx.Moefan.Data
{
  /// <summary>
  /// 文字列でパースするクラス
  /// </summary>
  public class StringParser : ApiResponseParser<string>
  {
    public StringParser ()
    {
    }

    /// <summary>
    /// byte配列をstringへパースする
    /// </summary>
    /// <returns>string</returns>
    /// <param name="bytes">Bytes.</param>
    public string Parse (byte[] bytes)
    {
      // The whole body is decoded as UTF-8, and a null array is not checked here.
      return Encoding.UTF8.GetString (bytes);
    }
  }
}
