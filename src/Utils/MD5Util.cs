/*
 * Returns an MD5 digest as 32 lowercase hex characters, two per byte, for a byte array or for a
 * stream read from its current position to its end.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Selririx.Moefan.Utils
{
    //
    // MD5ハッシュ値生成
    //
    public class MD5Util
    {
		public MD5Util () { }

        public static string digest(byte[] orgBytes)
        {
            MD5 md5 = MD5.Create();
            byte[] checkBytes = md5.ComputeHash(orgBytes);

            // The x2 format pads each byte, so 0x0A becomes "0a".
            var md5str = from x in checkBytes select string.Format("{0:x2}", x);
			return string.Concat(md5str.ToArray());
        }

        public static string digest(Stream io)
        {
            MD5 md5 = MD5.Create();
            byte[] checkBytes = md5.ComputeHash(io);

            var md5str = from x in checkBytes select string.Format("{0:x2}", x);
			return string.Concat(md5str.ToArray());
        }
    }
}
