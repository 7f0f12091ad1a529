// Stand-in for Unity's UnityEngine.WWW: not Unity; only the static URL escaping (form encoding: space as '+').
using System.Net;

namespace UnityEngine
{
	public class WWW
	{
		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
		public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
	}
}
