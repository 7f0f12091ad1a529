// Rewritten from its callers: an int kept scrambled in memory with GlobalSetting.EncKey.
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Utils
{
	public class EncryptInt
	{
		private int scrambled;

		public EncryptInt(int value)
		{
			Value = value;
		}

		public int Value
		{
			// XOR with the same key twice gives the value back, so Value reads exactly what was
			// last set.
			get { return scrambled ^ GlobalSetting.EncKey; }
			set { scrambled = value ^ GlobalSetting.EncKey; }
		}
	}

	public class EncryptLong
	{
		/// <summary>
		/// Copies the int key into both 32-bit halves; the uint cast stops a negative key from
		/// filling the high half with ones.
		/// </summary>
		private static readonly long Key = ((long)GlobalSetting.EncKey << 32) | (uint)GlobalSetting.EncKey;

		private long scrambled;

		public EncryptLong() : this(0)
		{
		}

		public EncryptLong(long value)
		{
			Value = value;
		}

		public long Value
		{
			get { return scrambled ^ Key; }
			set { scrambled = value ^ Key; }
		}
	}
}
