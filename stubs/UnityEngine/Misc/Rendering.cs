// Stand-in for Unity's UnityEngine.GL and Graphics: not Unity; nothing is drawn, so clears and blits change no pixels.
namespace UnityEngine
{
	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { }
	}
}
