/*
 * Loads an area's background image as a texture. ReadBytes builds the file name from the
 * background type and optional image name, loads the compressed archive from that area's download
 * directory, and ReadEntry extracts the PNG entry using the shared download password.
 * ConvertTexture then decodes the PNG into a non-readable Texture2D. A missing entry raises
 * IOException, which ReadTexture does not catch.
 */
namespace Selririx.Moefan.Managers
{
    using System.IO;
    using Selririx.Framework;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Services;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Utils.Images;
    using UnityEngine;

    public class AreaResourceManager : ApplicationSelririxMonoBehaviour<AreaResourceManager>
    {
        /// <summary>
        /// バッファー読み込みサイズ
        /// </summary>
        private static readonly int ReadBufferSize = 1 * 1024 * 1024;

        /// <summary>
        /// 圧縮画像ピクセル毎ユニット
        /// </summary>
        private static readonly float PixcelPerUnit = 108.0f;

        /// <summary>
        /// 圧縮画像の軸座標中央
        /// </summary>
        private static readonly Vector2 Pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// 圧縮画像の接尾辞
        /// </summary>
        private static readonly string CompressImageSuffix = "_cmp.png";

        /// <summary>
        /// 画像の接尾辞
        /// </summary>
        private static readonly string ImageSuffix = ".png";

        /// <summary>
        /// テクスチャ形式
        /// </summary>
        private static readonly TextureFormat TextureFormat = TextureFormat.RGBA32;

        public enum BackgroundType
        {
            Normal,
            Boss,
        }

        /// <summary>
        /// テクスチャの取得
        /// </summary>
        /// <param name="id">エリアID</param>
        /// <param name="bgType">背景タイプ</param>
        /// <param name="imageName">画像ファイル名</param>
        /// <returns></returns>
        public Texture ReadTexture(long id, BackgroundType bgType, string imageName)
        {
            byte[] bytes = ReadBytes(id, bgType, imageName);
            Texture tex = ConvertTexture(bytes);
            return tex;
        }

        /// <summary>
        /// バイト列の取得
        /// </summary>
        /// <param name="id">エリアID</param>
        /// <param name="bgType">背景タイプ</param>
        /// <param name="imageName">画像ファイル名</param>
        /// <returns></returns>
        private byte[] ReadBytes(long id, BackgroundType bgType, string imageName)
        {
            string dirPath = ResourceDownloadService.DirectoryPath(DownloadResource.Kind.AreaBackground, id);

            // Example: Boss with "02" gives "Boss_02", so the archive is "Boss_02_cmp.png" and the
            // entry "Boss_02.png".
            string bgFile = bgType.ToString() + "_" + imageName;
            //NOTE ignore imageName if imageName is blank.
            if (imageName == string.Empty)
            {
                // Only an exactly empty name takes this branch, giving "Boss_cmp.png"; a null name
                // is not empty and yields "Boss_".
                bgFile = bgType.ToString();
            }

            // 圧縮画像読込
            byte[] cmpBytes = FileStorageManager.Instance.LoadBytes(dirPath + "/" + bgFile + CompressImageSuffix);

            // 画像読込
            return ReadEntry(cmpBytes, bgFile + ImageSuffix);
        }

        /// <summary>
        /// テクスチャ変換
        /// POT(2乗)でリサイズされたテクスチャを返す(GL.TexGenの処理が重いので)
        /// </summary>
        /// <param name="bytes">変換元</param>
        /// <returns>変換後</returns>
        private Texture ConvertTexture(byte[] bytes)
        {
            // テクスチャ生成
            // RGBAサイズを求める
            PNG png = PNGUtil.parse(bytes);
            PNG.HeaderInfo hdr = png.Header;
            // Header dimensions are rounded down to powers of two, e.g. 1000x600 gives 512 and
            // 512.
            int nearWidth = this.GetNearPotSize(hdr.Width);
            int nearHeight = this.GetNearPotSize(hdr.Height);

            //リサイズを混ぜる場合はアスペクト比を保持したほうがいいのかな？
            int textureSize = nearWidth > nearHeight ? nearWidth : nearHeight;
            // The texture is allocated square at the larger of the two sizes, e.g. 512x512 for the
            // 1000x600 case.
            Texture2D tex = new Texture2D(textureSize, textureSize, TextureFormat, false);
            tex.wrapMode = TextureWrapMode.Repeat;

            // LoadImage decodes the PNG bytes into the texture and, as Unity does, resizes it to
            // the image's own dimensions.
            tex.LoadImage(bytes);
            // No mipmap update, and makeNoLongerReadable is true, so the CPU-side pixel copy is
            // released and the pixels cannot be read back afterwards.
            tex.Apply(false, true);

            return tex;
        }

        /// <summary>
        /// Returns the largest power of two not above size, clamped to 2..1024: 700 gives 512, 1500
        /// gives 1024, and 3, 0 or a negative value give 2.
        /// </summary>
        private int GetNearPotSize(int size)
        {
            if (size >= 1024)
            {
                return 1024;
            }
            if (size >= 512)
            {
                return 512;
            }
            if (size >= 256)
            {
                return 256;
            }
            if (size >= 128)
            {
                return 128;
            }
            if (size >= 64)
            {
                return 64;
            }
            if (size >= 32)
            {
                return 32;
            }
            if (size >= 16)
            {
                return 16;
            }
            if (size >= 8)
            {
                return 8;
            }
            if (size >= 4)
            {
                return 4;
            }

            return 2;
        }

        /// <summary>
        /// ZIPエントリーを読み込みます
        /// 存在しない場合は例外をスロー
        /// </summary>
        /// <returns></returns>
        private byte[] ReadEntry(byte[] cmpBytes, string entryName)
        {
            // The Option is empty when the archive holds no entry with that name.
            Option<byte[]> opt = ZipUtil.ReadEntry(cmpBytes, entryName,
                                                   ResourceDownloadService.CompressPassword, AreaResourceManager.ReadBufferSize);
            if (!opt.IsDefined())
            {
                // Converting the empty Option into an exception means ReadEntry never returns
                // null.
                throw new IOException("zip entry not found. " + "ReadSound: " + entryName);
            }

            return opt.Get();
        }
    }
}
