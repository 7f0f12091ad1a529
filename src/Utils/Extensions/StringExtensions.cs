/*
 * String helpers: Format with the receiver as the format string, null-or-empty checks under three
 * names, UTF-8 bytes and an MD5 hex digest of them, and a full-width to half-width converter.
 * Being extension methods, the checks also accept a null receiver.
 */
using System.Text;

namespace Selririx.Moefan.Utils.Extensions
{
    public static class StringExtensions
    {
        // string.Format with the receiver as the format: "{0}/{1}".Formats(a, b)
        public static string Formats(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// IsEmpty is true for null too, exactly like IsNullOrEmpty.
        /// </summary>
        public static bool IsEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static bool IsDefined(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }

        public static byte[] ToBytes(this string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        public static string ToMD5HexDigest(this string s)
        {
            return MD5Util.digest(s.ToBytes());
        }

        // Full-width ASCII (！..～) and the ideographic space become their half-width forms.
        public static string ConvertToHalfWidth(this string s)
        {
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                // Full-width forms sit 0xFEE0 above their ASCII forms, so 'Ａ' (U+FF21) becomes 'A'
                // (U+0041); any other character passes through unchanged.
                sb.Append(c >= '\uFF01' && c <= '\uFF5E' ? (char)(c - 0xFEE0) : c == '\u3000' ? ' ' : c);
            }
            return sb.ToString();
        }
    }
}
