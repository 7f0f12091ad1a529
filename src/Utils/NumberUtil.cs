// Rewritten from its callers: number formatting for display.
using System.Globalization;

namespace Selririx.Moefan.Utils
{
	public static class NumberUtil
	{
		// 1234567 gives "1,234,567".
		public static string ToStringWithComma(long value)
		{
			return value.ToString("#,0", CultureInfo.InvariantCulture);
		}
	}
}
