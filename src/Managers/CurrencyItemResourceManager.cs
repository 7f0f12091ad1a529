/*
 * Loads currency item images from per-item downloaded archives and caches each sprite in
 * SceneMemoryStorageManager. ReadImage builds a cache key from id, image name and texture format,
 * and returns the cached sprite on a hit. On a miss it reads "<item dir>/<name>_cmp.png", extracts
 * "<name>.png", builds a sprite at 108 pixels per unit, saves it under that key and returns it.
 */
using System.IO;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils.Images;
using UnityEngine;

namespace Selririx.Moefan.Managers
{
    public class CurrencyItemResourceManager : ApplicationSelririxMonoBehaviour<CurrencyItemResourceManager>
    {
        private static readonly int ReadBufferSize = 64 * 1024;
        private static readonly float PixcelPerUnit = 108;
        private static readonly Vector2 Pivot = new Vector2(0.5f, 0.5f);
        private static readonly string CompressImageSuffix = "_cmp.png";
        private static readonly string ImageSuffix = ".png";
        private static readonly TextureFormat IconImageFormat = TextureFormat.RGBA32;

        public Sprite ReadIconImage(long id)
        {
            return ReadImage(id, "icon", IconImageFormat);
        }

        private Sprite ReadImage(long id, string imageName, TextureFormat format)
        {
            // Example: id 5, "icon", RGBA32 gives "5_icon_RGBA32". The format is part of the key,
            // so the same image in two formats is cached twice.
            var memorizeKey = string.Format("{0}_{1}_{2}", id.ToString(), imageName, format.ToString());
            Option<Sprite> memory = SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Load<Sprite>(memorizeKey);
            if (memory.IsDefined())
            {
                return memory.GetOrException();
            }
            else
            {
                // DirectoryPath is given the id, so each item has its own directory, and the file
                // name comes from imageName rather than the id.
                var basePath = ResourceDownloadService.DirectoryPath(DownloadResource.Kind.CurrencyItem, id);
                byte[] cmpBytes = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(basePath + "/" + imageName + CompressImageSuffix);
                byte[] iconFoodEffect = ReadEntry(cmpBytes, imageName + ImageSuffix);
                Sprite image = SpriteUtil.CreateSpriteFromPngBytes(iconFoodEffect, format, Pivot, PixcelPerUnit, new None<FilterMode>(), SpriteMeshType.Tight);
                SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Save(memorizeKey, image);
                return image;
            }
        }

        private byte[] ReadEntry(byte[] cmpBytes, string entryName)
        {
            // Passes 64 * 1024 (65536) as the size argument. A missing entry becomes an
            // IOException that names it.
            var data = ZipUtil.ReadEntry(cmpBytes, entryName, ResourceDownloadService.CompressPassword, ReadBufferSize);
            if (!data.IsDefined())
            {
                throw new System.IO.IOException("zip entry not found. ReadSound: " + entryName);
            }
            return data.Get();
        }
    }
}
