// Rewritten from its callers: wraps a value where callers map into Option or List.
namespace Selririx.Moefan.Utils
{
	public static class StructUtil
	{
		public static T Wrap<T>(this T value)
		{
			return value;
		}
	}
}
