using MsgPack;

namespace Selririx.Moefan.Data
{
  /// <summary>
  /// MessagePackでパースするクラス
  /// </summary>
  public class MessagePackParser<T> : ApiResponseParser<T>
  {
    public MessagePackParser ()
    {
    }

    /// <summary>
    /// byte配列からTへパースする
    /// </summary>
    /// <returns>T</returns>
    /// <param name="bytes">byte配列</param>
    public T Parse (byte[] bytes)
    {
      // A new ObjectPacker is made on every call, so one parser instance holds no unpacking state
      // between responses.
      var packer = new ObjectPacker ();
      return packer.Unpack<T> (bytes);
    }
  }
}
