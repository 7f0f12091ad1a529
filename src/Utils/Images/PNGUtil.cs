using System.Globalization;

namespace Selririx.Moefan.Utils.Images
{
	/// <summary>
	/// PNG用ユーティリティクラス
	/// </summary>
	public class PNGUtil
	{

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PNGUtil () { }

		/// <summary>
		/// バイト列解析メソッド
		/// </summary>
		/// <param name="bytes">解析対象のバイト列</param>
		public static PNG parse(byte[] bytes) { return new PNG(bytes); }
	}

	/// <summary>
	/// PNG形式の画像データ
	/// </summary>
	public class PNG
	{
		private HeaderInfo header;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="bytes">画像のバイト列</param>
		public PNG (byte[] bytes) 
		{
			header = new HeaderInfo (bytes); 
		}

		/// ヘッダ情報
		public HeaderInfo Header { get { return header; } }

		/// <summary>
		/// PNG width and height are the first fields of IHDR, after the 8-byte signature and the
		/// chunk's length and type.
		/// </summary>
		private static readonly int HeaderWidthIndex = 16;
		private static readonly int HeaderWidthLength = 4;
		private static readonly int HeaderHeightIndex = 20;
		private static readonly int HeaderHeightLength = 4;

		/// <summary>
		/// バイト列から整数に変換する
		/// </summary>
		/// <returns>整数</returns>
		/// <param name="bytes">バイト列</param>
		/// <param name="index">変換開始位置</param>
		/// <param name="length">変換する長さ</param>
		private static int ReadAsInt(byte[] bytes, int index, int length) {

			string result = string.Empty;
			// Reads big-endian: 00 00 01 E0 becomes "000001E0", which is 480.
			for (int i = index; i < index + length; i++) {
				result += string.Format ("{0:X2}", bytes [i]);
			}

			return int.Parse (result, NumberStyles.HexNumber);
		}

		/// <summary>
		/// PNGファイルのヘッダ情報を取得する
		/// </summary>
		public class HeaderInfo
		{
			private int width;
			private int height;

			/// <summary>
			/// ヘッダ情報の読み込み
			/// </summary>
			/// <param name="bytes">Bytes.</param>
			public HeaderInfo (byte[] bytes) {
				// The signature is not checked; fewer than 24 bytes throws
				// IndexOutOfRangeException.
				width = PNG.ReadAsInt (bytes, PNG.HeaderWidthIndex, PNG.HeaderWidthLength);
				height = PNG.ReadAsInt (bytes, PNG.HeaderHeightIndex, PNG.HeaderHeightLength);
			}

			// 幅
			public int Width { get { return width; } }
			// 高さ
			public int Height { get { return height; } }
		}
	}
}
