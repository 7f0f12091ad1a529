/*
 * Builds a Unity sprite from PNG bytes: the PNG header gives the texture and sprite size, the
 * bytes are decoded into a texture without mipmaps, and the whole texture becomes the sprite. The
 * shorter overloads fill in defaults and pass down to the full one.
 */
using System.IO;

namespace Selririx.Moefan.Utils.Images
{
    /// <summary>
    /// スプライトをPNGから生成する
    /// </summary>
    public class SpriteUtil
    {
        public static readonly UnityEngine.TextureFormat DefaultTextureFormat = UnityEngine.TextureFormat.RGBA32;
        public static readonly UnityEngine.Vector2 DefaultPivot = new UnityEngine.Vector2(0.5f, 0.5f);
        /// <summary>
        /// Pixels per world unit, so a 216x108 PNG becomes a 2x1 unit sprite.
        /// </summary>
        public static readonly float DefaultPixcelPerUnit = 108;

        public static UnityEngine.Sprite CreateSpriteFromPngBytes(byte[] pngBytes)
        {
            return CreateSpriteFromPngBytes(pngBytes, DefaultTextureFormat, DefaultPivot, DefaultPixcelPerUnit);
        }

        public static UnityEngine.Sprite CreateSpriteFromPngBytes(
            byte[] pngBytes,
            UnityEngine.TextureFormat textureFormat,
            UnityEngine.Vector2 pivot,
            float pixelPerUnit,
            UnityEngine.SpriteMeshType meshType = UnityEngine.SpriteMeshType.Tight)
        {
            // An empty option leaves the texture's filter mode unchanged.
            return CreateSpriteFromPngBytes(pngBytes, textureFormat, pivot, pixelPerUnit, new None<UnityEngine.FilterMode>(), meshType);
        }

        public static UnityEngine.Sprite CreateSpriteFromPngBytes(
            byte[] pngBytes,
            UnityEngine.TextureFormat textureFormat,
            UnityEngine.Vector2 pivot,
            float pixelPerUnit,
            Option<UnityEngine.FilterMode> overridedFilterMode,
            UnityEngine.SpriteMeshType meshType = UnityEngine.SpriteMeshType.Tight)
        {
            var png = PNGUtil.parse(pngBytes);
            var pngHeader = png.Header;
            // The rect covers the whole image at the size read from the PNG header.
            var rect = new UnityEngine.Rect(0, 0, pngHeader.Width, pngHeader.Height);
            var tex = new UnityEngine.Texture2D((int)rect.width, (int)rect.height, textureFormat, false);
            // The filter mode is applied only when the option holds a value.
            if (overridedFilterMode.IsDefined())
            {
                tex.filterMode = overridedFilterMode.Get();
            }
            tex.LoadImage(pngBytes);
            // This uploads the pixels and drops the CPU-side copy, so the texture can no longer be
            // read from script.
            tex.Apply(updateMipmaps: false, makeNoLongerReadable: true);
            var sprite = UnityEngine.Sprite.Create(
                tex,
                rect,
                pivot,
                pixelPerUnit,
                extrude: 0,
                meshType: meshType
                );
            return sprite;
        }
    }
}
