// Stand-in for Unity's Texture, Texture2D and RenderTexture: not Unity; sizes and settings only, no pixels (LoadImage reads a PNG's or JPEG's size).
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		protected Texture() { }

		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public sealed class Texture2D : Texture
	{
		internal Texture2D() { }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		public TextureFormat format { get; private set; }
		public bool isReadable { get; private set; } = true;

		/// <summary>
		/// Only the readable flag changes in this stub, and nothing is uploaded; Unity sends the
		/// pixel data to the GPU here.
		/// </summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
		{
			if (makeNoLongerReadable) isReadable = false;
		}

		// Takes the image's size from a PNG (IHDR) or JPEG (SOF) header; false when the data is neither.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') {
				width = BigEndian(data, 16, 4);
				height = BigEndian(data, 20, 4);
				return true;
			}
			if (data[0] != 0xFF || data[1] != 0xD8) return false;
			for (int i = 2; i + 9 < data.Length;) {
				if (data[i] != 0xFF) return false;
				int marker = data[i + 1], length = BigEndian(data, i + 2, 2);
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
					height = BigEndian(data, i + 5, 2);
					width = BigEndian(data, i + 7, 2);
					return true;
				}
				i += 2 + length;
			}
			return false;
		}

		static int BigEndian(byte[] d, int at, int count)
		{
			int v = 0;
			for (int i = 0; i < count; i++) v = (v << 8) | d[at + i];
			return v;
		}
	}

	public class RenderTexture : Texture
	{
		internal RenderTexture() { }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public int depth { get; set; }
		public static RenderTexture active { get; set; }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
		/// <summary>
		/// Does nothing in this stub, and GetTemporary always makes a new texture; Unity keeps a
		/// pool of temporary textures for reuse.
		/// </summary>
		public static void ReleaseTemporary(RenderTexture temp) { }
	}
}
