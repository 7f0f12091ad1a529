/*
 * Loads a downloaded system background image as a sprite. The per-category file in file storage is
 * a password-protected zip archive, and the PNG entry inside it is named after the ten-digit
 * zero-padded id. Load reads, extracts and converts in one call. AnSyncLoad hands the read and
 * extraction to SimpleThreadManager, then builds the sprite in the completion delegate and passes
 * it to the caller's callback. The caller decides when to load and owns the returned sprite from
 * then on.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Images;
using Selririx.Moefan.Utils.Extensions;


namespace Selririx.Moefan.Managers {
    /// <summary>
    /// システム背景画像のリソースマネージャ
    /// </summary>
    public class SystemBackgroundManager : SceneSelririxMonoBehaviour<SystemBackgroundManager> {

        /// <summary>
        /// Buffer size in bytes (1048576, that is 1 MiB) handed to ZipUtil when extracting an
        /// entry.
        /// </summary>
        private static readonly int ReadBufferSize = 1048576;
        private static readonly int PixelPerUnit = 108;
        private static readonly string CompressImageSuffix = "_cmp.png";
        private static readonly string ImageSuffix = ".png";

        
        /// <summary>
        /// リソースを取得する.<br/>
        /// 呼出側で処理タイミング、生成されたリソースの利用とライフサイクル管理を行うこと.<br/>
        /// </summary>
        /// <param name="categoryName">カテゴリ名</param>
        /// <param name="id">リソースID</param>
        /// <returns>リソース</returns>
        public Sprite Load(string categoryName, long id) {
            // LoadData throws IOException when the archive lacks the entry, so Load propagates
            // that exception instead of returning null.
            var bytes = LoadData(categoryName, id);
            return CreateSprite(bytes);
        }

        /// <summary>
        /// リソースを取得する.非同期.<br/>
        /// </summary>
        /// <param name="categoryName">カテゴリ名</param>
        /// <param name="id">リソースID</param>
        /// <param name="callback">読込み完了時のコールバック</param>
        public void AnSyncLoad(string categoryName, long id, Action<Sprite> callback) {

            // The first delegate only produces the PNG bytes. The second receives that return
            // value as an object, which is why the result is cast back to byte[] before building
            // the sprite.
            SimpleThreadManager.Instance.Request(
                () => {
                    // 読込み
                    var bytes = LoadData(categoryName, id);
                    return bytes;
                },
                (result) => {
                    if (result != null) {
                        var bytes = (byte[])result;
                        var sprite = CreateSprite(bytes);

                        // The callback runs only for a non-null result; on null the caller is
                        // never called back and only a log line is written.
                        callback(sprite);
                    } else {
                        Debug.Log("ansync image icon read failed.");
                    }
                }
            );
        }


        private byte[] LoadData(string categoryName, long id) {

            // Id 42 becomes "0000000042", so category "bg" reads "<category
            // dir>/BG/0000000042_cmp.png" and extracts entry "0000000042.png".
            var idFormat = string.Format("{0:d10}", id);

            var path = ResourceDownloadService.CategoryDirectoryPath(DownloadResource.Kind.SystemBackground);
            var cmpBytes = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(path + "/{0}/".Formats(categoryName.ToUpper()) + idFormat +  CompressImageSuffix);

            var bytes = this.ReadEntry(cmpBytes, idFormat + ImageSuffix);

            return bytes;
       }

        private byte[] ReadEntry(byte[] cmpBytes, string entryName) {
            // Extraction uses the shared download password; a missing entry comes back as an
            // undefined option and is turned into an exception below.
            var option = ZipUtil.ReadEntry(cmpBytes, entryName, ResourceDownloadService.CompressPassword, ReadBufferSize);

            if (option.IsDefined() == false) {
                throw new IOException("zip entry not found. ReadEntry: " + entryName);
            }

            return option.Get();
        }

        /// <summary>
        /// バイト列からSpriteを生成する.バイト列はPNG値である.<br/>
        /// </summary>
        private Sprite CreateSprite(byte[] bytes) {
            // The sprite uses ARGB4444 texture format, a centred pivot, 108 pixels per unit and a
            // tight mesh.
            return SpriteUtil.CreateSpriteFromPngBytes(bytes, TextureFormat.ARGB4444, 0.5f * Vector2.one, PixelPerUnit, SpriteMeshType.Tight);
        }
    }
}
