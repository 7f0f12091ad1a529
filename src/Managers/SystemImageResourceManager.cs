/*
 * Supplies sprites for gacha tickets, area keys and castle quest top backgrounds. Ticket and key
 * id 1 map to bundled resources under LocalRootPath. Other ids, and every background kind, go
 * through ReadImageByName. It first checks SceneMemoryStorageManager and otherwise reads a
 * downloaded password-protected zip file. It extracts the PNG, builds an RGBA32 sprite and caches
 * it in scene memory storage. When the downloaded file is absent, ReadImageByName returns None,
 * and the ticket and key readers substitute their bundled default.
 */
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
    /// システム画像のリソースマネージャ
    /// </summary>
    public class SystemImageResourceManager : SceneSelririxMonoBehaviour<SystemImageResourceManager> {

        /// <summary>
        /// Buffer size in bytes handed to ZipUtil when extracting an entry.
        /// </summary>
        private static readonly int ReadBufferSize = 1048576;
        private static readonly float PixcelPerUnit = 108.0f;
        private static readonly Vector2 Pivot = new Vector2(0.5f, 0.5f);
        private static readonly TextureFormat ImageFormat = TextureFormat.RGBA32;

        private static readonly string LocalRootPath = "Images/UI2/Common/";

        /// <summary>
        /// Both local ids are 1; only that id bypasses the download path.
        /// </summary>
        private static readonly long GachaTicketLocalId = 1L;
        private static readonly long AreaKeyLocalId = 1L;

        /// <summary>
        /// Each prefix serves both as part of the cache key and as the sub-directory in the
        /// download path, so the trailing slash appears in both.
        /// </summary>
        private static readonly string GachaTicketDownloadedPath = "gachaticket/";
        private static readonly string AreaKeyDownloadedPath = "areakey/";
        private static readonly string CastleQuestTopDownloadedPath = "castlequesttop/";

        /// <summary>
        /// Each member's name is used directly as the image name, so NormalMiddle reads
        /// "castlequesttop/NormalMiddle_cmp.png" and entry "NormalMiddle.png".
        /// </summary>
        public enum CastleQuestTopBackgroundKind {
            NormalUnder,
            NormalMiddle,
            NormalUpper
        }
        
        private static readonly string CompressImageSuffix = "_cmp.png";
        private static readonly string ImageSuffix = ".png";

        /// <summary>
        /// ガチャチケット画像を読み込む.<br/>
        /// ID==1の時はデフォルトのガチャチケットを
        /// それ以外の時はDL済みからガチャチケットを<br/>
        /// </summary>
        /// <param name="id">ガチャチケット画像ID</param>
        public Sprite ReadGachaTicket(long id) {
            if (id == GachaTicketLocalId) {
                return this.ReadDefaultGachaTicket();
            }
            // The default sprite argument is evaluated on every call before GetOrElse runs,
            // whether or not the downloaded image is found.
            return this.ReadImage(GachaTicketDownloadedPath, id).GetOrElse(ReadDefaultGachaTicket());

        }

        /// <summary>
        /// ガチャチケットのデフォルト画像を読み込む.<br/>
        /// </summary>
        private Sprite ReadDefaultGachaTicket() {
            return ResourceManager.Instance.Load<Sprite>(LocalRootPath + "icon_gacha_ticket");
        }

        /// <summary>
        /// エリアキー画像を読み込む.<br/>
        /// ID==1の時はデフォルトのエリアキー画像を
        /// それ以外の時はDL済みからエリアキー画像を<br/>
        /// </summary>
        /// <param name="id">エリアキー画像ID</param>
        public Sprite ReadAreaKey(long id) {

            // 1はデフォルト画像扱い
            if (id == AreaKeyLocalId) {
                return ReadDefaultAreaKey();
            }

            // As with tickets, the bundled key is loaded as the argument even when the downloaded
            // image exists.
            return this.ReadImage(AreaKeyDownloadedPath, id).GetOrElse(ReadDefaultAreaKey());
        }

        /// <summary>
        /// エリアキーのデフォルト画像を読み込む.<br/>
        /// </summary>
        private Sprite ReadDefaultAreaKey() {
            return ResourceManager.Instance.Load<Sprite>(LocalRootPath + "icon_key_164x164_dither");
        }

        /// <summary>
        /// IDから読み取る.<br/>
        /// </summary>
        /// <param name="id">ID</param>
        private Option<Sprite> ReadImage(string rootPath, long id) {

            // Id 25 becomes "0000000025"; ids shorter than ten digits are zero-padded.
            var imageName = "{0:d10}".Formats(id);

            return this.ReadImageByName(rootPath, imageName);
        }

        /// <summary>
        /// 城クエトップの背景を読み込む.
        /// </summary>
        public Sprite ReadCastleQuestTopBackground(CastleQuestTopBackgroundKind kind) {
            // Unlike tickets and keys there is no bundled fallback; a missing file is left to
            // GetOrException.
            return this.ReadImageByName(CastleQuestTopDownloadedPath, kind.ToString()).GetOrException(null);
        }

        /// <summary>
        /// 名前から読み取る.<br/>
        /// </summary>
        /// <param name="imageName">画像名</param>
        private Option<Sprite> ReadImageByName(string rootPath, string imageName) {
            // Cache key joins prefix and name with an underscore, e.g. "gachaticket/_0000000025".
            var baseResourcePath = string.Format("{0}_{1}", rootPath, imageName);

            // DLしたリソース情報はMemoryStorageに一時保存されている可能性がある.
            var option = SceneMemoryStorageManager.Instance.Load<Sprite>(baseResourcePath);
            // A cache hit returns before any file access, so repeated reads in the same scene
            // reuse one sprite.
            if (option.IsDefined()) {
                return option;
            }

            var category = DownloadResource.Kind.SystemImage;
            var categoryPath = ResourceDownloadService.CategoryDirectoryPath(category);

            // E.g. "<category dir>/gachaticket/0000000025_cmp.png"; the prefix supplies the slash
            // between directory and file name.
            var downloadPath = "{0}/{1}{2}{3}".Formats(categoryPath, rootPath, imageName, CompressImageSuffix);
            
            // 画像リソースが存在しない場合はNoneを返却する.
            // 存在チェックを先にした方が処理コストは安くなるため
            if (ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Exists(downloadPath) == false) {
                Debug.Log("Not Found: " + downloadPath);
                return new None<Sprite>();
            }

            var cmpBytes    = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(downloadPath);
            // The entry name omits the prefix, e.g. "0000000025.png".
            var bytes       = this.ReadEntry(cmpBytes, imageName +ImageSuffix);

            // An empty option leaves the filter mode unspecified when building the sprite.
            Option<FilterMode> filterMode = new None<FilterMode>(); // フィルター指定
            var sprite      = SpriteUtil.CreateSpriteFromPngBytes(bytes, ImageFormat, Pivot, PixcelPerUnit, filterMode, SpriteMeshType.Tight);

            // Saving here is what makes the cache check above succeed on later calls.
            SceneMemoryStorageManager.Instance.Save<Sprite>(baseResourcePath, sprite);

            return new Some<Sprite>(sprite);
        }

        private byte[] ReadEntry(byte[] cmpBytes, string entryName) {
            // Extraction uses the shared download password; an undefined option becomes an
            // IOException below.
            var option = ZipUtil.ReadEntry(cmpBytes, entryName, ResourceDownloadService.CompressPassword, ReadBufferSize);

            if (option.IsDefined() == false) {
                throw new IOException("zip entry not found. ReadSound: " + entryName);
            }

            return option.Get();
        }
    }
}
