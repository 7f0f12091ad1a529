/*
 * Reads per-character assets that were already downloaded to local storage. Each asset is a zip
 * file named <name>_cmp.<ext> in the directory from ResourceDownloadService.DirectoryPath, holding
 * one entry named <name>.<ext>. Images become sprites, JSON settings and scenarios become UTF-8
 * strings, and emotes stay raw bytes. Sounds are first extracted to a temp file and then loaded
 * through an AssetBundle as an AudioClip. Sprites and clips are cached in
 * SceneMemoryStorageManager under keys built from id, name and format, so a repeat read returns
 * the cached object. The AnSync methods hand a loading function and a result action to
 * SimpleThreadManager or ReadMonsterIconManager and deliver results through a callback.
 */
namespace Selririx.Moefan.Managers
{
    using Selririx.Framework;
    using UnityEngine;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Services;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Utils.Extensions;
    using Selririx.Moefan.Utils.Images;
    using System;
    using System.IO;
    using System.Text;

    public class MonsterResourceManager : ApplicationSelririxMonoBehaviour<MonsterResourceManager>
    {
        /// <summary>
        /// 0x100000 is 1,048,576 bytes; every ZipUtil.ReadEntry call in this class receives it as
        /// the buffer size.
        /// </summary>
        private static readonly int ReadBufferSize = 0x100000;
        /// <summary>
        /// With 108 pixels per unit, a 216-pixel-wide image becomes a sprite 2 world units wide.
        /// </summary>
        private static readonly float PixcelPerUnit = 108f;
        /// <summary>
        /// A pivot of (0.5, 0.5) places every sprite's origin at its centre.
        /// </summary>
        private static readonly UnityEngine.Vector2 Pivot = new UnityEngine.Vector2(0.5f, 0.5f);
        /// <summary>
        /// Each compressed suffix names the container file and the matching plain suffix names the
        /// entry inside it, e.g. image_icon gives file image_icon_cmp.png holding entry
        /// image_icon.png.
        /// </summary>
        private static readonly string CompressImageSuffix = "_cmp.png";
        private static readonly string ImageSuffix = ".png";
        private static readonly string CompressCutInSettingSuffix = "_cmp.json";
        private static readonly string CutInSettingSuffix = ".json";
        private static readonly string CompressSoundSuffix = "_cmp.unity3d";
        private static readonly string SoundSuffix = ".unity3d";
        /// <summary>
        /// Scenario files use the same suffix text as cut-in settings, so the two differ only by
        /// base name.
        /// </summary>
        private static readonly string CompressScenarioSuffix = "_cmp.json";
        private static readonly string ScenarioSuffix = ".json";
        private static readonly string StandImageName = "image_stand";
        private static readonly UnityEngine.TextureFormat StandImageFormat = UnityEngine.TextureFormat.RGBA32;
        private static readonly string StandDiffImageName = "image_stand_diff";
        private static readonly string IconImageName = "image_icon";
        private static readonly UnityEngine.TextureFormat IconImageFormat = UnityEngine.TextureFormat.RGBA32;
        private static readonly string EmoteName = "emote";
        private static readonly string CompressEmoteSuffix = "_cmp.bytes";
        private static readonly string EmoteSuffix = ".bytes";
        private static readonly string BattleImageName = "image_battle";
        private static readonly UnityEngine.TextureFormat BattleImageFormat = UnityEngine.TextureFormat.RGBA32;
        private static readonly string BattleIconImageName = "image_battle_icon";
        private static readonly UnityEngine.TextureFormat BattleIconImageFormat = UnityEngine.TextureFormat.RGBA32;
        private static readonly string BattleGaugeImageName = "image_battle_icon_gauge";
        private static readonly UnityEngine.TextureFormat BattleGaugeImageFormat = UnityEngine.TextureFormat.RGBA32;

        /// <summary>
        /// Asynchronous form of ReadEmote that uses the same path and lookup. The loading function
        /// throws FileNotFoundException when the entry is absent. The action calls the callback
        /// only for a non-null byte array and otherwise just logs.
        /// </summary>
        public void AnSyncReadEmote(long id, bool isNPC, Action<byte[]> callback)
        {
            Func<object> func = delegate {
                DownloadResource.Kind kind = DownloadResource.Kind.Monster;
                if (isNPC)
                {
                    kind = DownloadResource.Kind.NPC;
                }
                string str = ResourceDownloadService.DirectoryPath(kind, id);
                // MakePath turns the relative location into a full path because this ZipUtil
                // overload reads from a file path. Unlike the other reads, it takes no password
                // argument.
                string path = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.MakePath(str + "/" + EmoteName + CompressEmoteSuffix);
                Option<byte[]> option = ZipUtil.ReadEntry(path, EmoteName + EmoteSuffix, ReadBufferSize);
                if (!option.IsDefined())
                {
                    throw new System.IO.FileNotFoundException();
                }
                return option.Get();
            };
            Action<object> action = delegate (object result) {
                byte[] buffer = (byte[]) result;
                if (buffer != null)
                {
                    callback(buffer);
                }
                else
                {
                    Debug.Log("emote data ansyncload failed.", null);
                }
            };
            ApplicationSelririxMonoBehaviour<SimpleThreadManager>.Instance.Request(func, action);
        }

        /// <summary>
        /// Icons are cached and, through the name check at the end of AnSyncReadImage, go to
        /// ReadMonsterIconManager.
        /// </summary>
        public void AnSyncReadIconImage(long id, Action<UnityEngine.Sprite> callback)
        {
            this.AnSyncReadImage(id, IconImageName, IconImageFormat, false, callback, true);
        }

        /// <summary>
        /// Battle images skip the cache and are sent to SimpleThreadManager.
        /// </summary>
        public void AnSyncReadBattleImage(long id, Action<UnityEngine.Sprite> callback)
        {
            this.AnSyncReadImage(id, BattleImageName, BattleImageFormat, false, callback, false);
        }

        /// <summary>
        /// The cache key here has no filter-mode part, unlike ReadImage. For id 7 the icon key is
        /// "monster_resource_image_7_image_icon_RGBA32" here but
        /// "monster_resource_image_7_image_icon_RGBA32_None" in ReadIconImage, so the sync and
        /// async paths never share a cached sprite.
        /// </summary>
        private void AnSyncReadImage(long id, string imageName, UnityEngine.TextureFormat format, bool isNPC, Action<UnityEngine.Sprite> callback, bool cachable = true)
        {
            string key = string.Format("monster_resource_image_{0}_{1}_{2}", id.ToString(), imageName, format.ToString());
            // On a cache hit the callback runs at once, before this method returns, and no request
            // is queued.
            if (cachable)
            {
                Option<UnityEngine.Sprite> option = SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Load<UnityEngine.Sprite>(key);
                if (option.IsDefined())
                {
                    callback(option.GetOrException(null));
                    return;
                }
            }
            // Loads the compressed file into memory and extracts the entry with the download
            // password. A missing entry raises IOException instead of returning null.
            Func<object> func = delegate {
                DownloadResource.Kind monsterKind = DownloadResource.GetMonsterKind(isNPC);
                string str = ResourceDownloadService.DirectoryPath(monsterKind, id);
                byte[] cmpBytes = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(str + "/" + imageName + CompressImageSuffix);
                string str2 = imageName + ImageSuffix;
                Option<byte[]> option = ZipUtil.ReadEntry(cmpBytes, str2, ResourceDownloadService.CompressPassword, ReadBufferSize);
                if (!option.IsDefined())
                {
                    throw new System.IO.IOException("zip entry not found. ReadSound: " + str2);
                }
                return option.Get();
            };
            Action<object> action = delegate (object result) {
                Option<UnityEngine.Sprite> option;
                UnityEngine.Sprite sprite;
                if (result != null)
                {
                    // The cache is checked again when the result arrives, because another request
                    // for the same key may have saved a sprite in the meantime. Reusing that
                    // sprite keeps one sprite per key.
                    if (cachable)
                    {
                        option = SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Load<UnityEngine.Sprite>(key);
                        if (option.IsDefined())
                        {
                            callback(option.GetOrException(null));
                            return;
                        }
                    }
                    byte[] data = (byte[]) result;
                    // Decodes the bytes with a tight mesh and no filter-mode override.
                    sprite = SpriteUtil.CreateSpriteFromPngBytes(data, format, Pivot, PixcelPerUnit, UnityEngine.SpriteMeshType.Tight);
                    if (cachable)
                    {
                        SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Save<UnityEngine.Sprite>(key, sprite);
                    }
                    callback(sprite);
                }
                else
                {
                    Debug.Log("ansync image icon read failed.", null);
                }
            };
            // String equality compares content, so only the icon name goes to the icon manager and
            // every other image goes to the general manager.
            if (IconImageName == imageName)
            {
                ApplicationSelririxMonoBehaviour<ReadMonsterIconManager>.Instance.Request(func, action);
            }
            else
            {
                ApplicationSelririxMonoBehaviour<SimpleThreadManager>.Instance.Request(func, action);
            }
        }

        /// <summary>
        /// Counts every .unity3d file under the character's directory, subfolders included, and
        /// returns 0 when the directory is missing. The relative directory is made absolute with
        /// MakePath because System.IO is called directly here.
        /// </summary>
        public int CountVoice(long id, bool isNPC = false)
        {
            DownloadResource.Kind resourceKind = DownloadResource.Kind.Monster;
            if (isNPC)
            {
                resourceKind = DownloadResource.Kind.NPC;
            }
            string path = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.MakePath(ResourceDownloadService.DirectoryPath(resourceKind, id));
            if (Directory.Exists(path))
            {
                string[] files = Directory.GetFiles(path, "*.unity3d", SearchOption.AllDirectories);
                return files.Length;
            }
            return 0;
        }

        /// <summary>
        /// Flattens the relative path into one temp file name, e.g. directory "a/b" and sound "001"
        /// give "a_b_001.unity3d".
        /// </summary>
        private string CreateSoundAssetTempFilePath(string orgResourceDirectoryPath, string soundName)
        {
            return ((orgResourceDirectoryPath + "/" + soundName + SoundSuffix).Replace("/", "_"));
        }

        /// <summary>
        /// Including the kind keeps a monster and an NPC with the same id and sound name in
        /// separate cache entries, e.g. "resource_sound_3_001_Monster".
        /// </summary>
        private string CreateSoundKey(long id, string soundName, DownloadResource.Kind resourceKind)
        {
            return string.Format("resource_sound_{0}_{1}_{2}", id.ToString(), soundName, resourceKind);
        }

        private string CreateSoundResourcePath(string resourceDirectoryPath, string soundName)
        {
            return ((resourceDirectoryPath + "/" + soundName + CompressSoundSuffix));
        }

        private string CreateSoundZipEntryName(string soundName)
        {
            return (soundName + SoundSuffix);
        }

        /// <summary>
        /// Checks only for the compressed sound file, not for an already extracted temp copy.
        /// </summary>
        public bool ExistsSound(long id, string soundName, bool isNPC)
        {
            DownloadResource.Kind monsterKind = DownloadResource.GetMonsterKind(isNPC);
            string resourceDirectoryPath = ResourceDownloadService.DirectoryPath(monsterKind, id);
            string path = this.CreateSoundResourcePath(resourceDirectoryPath, soundName);
            return (ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Exists(path));
        }

        /// <summary>
        /// Has no existence check, unlike ReadBattlePoseSetting; ReadEntry throws IOException when
        /// the entry is absent.
        /// </summary>
        public string ReadBattleResultSetting(long id)
        {
            string str = ResourceDownloadService.DirectoryPath(DownloadResource.Kind.Monster, id);
            byte[] cmpBytes = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(str + "/battle_result_pose" + CompressCutInSettingSuffix);
            byte[] buffer2 = this.ReadEntry(cmpBytes, "battle_result_pose" + CutInSettingSuffix);
            return Encoding.UTF8.GetString(buffer2);
        }

        /// <summary>
        /// Returns None when the compressed file is absent instead of reaching ReadEntry.
        /// </summary>
        public Option<string> ReadBattlePoseSetting(long id)
        {
            string str = ResourceDownloadService.DirectoryPath(DownloadResource.Kind.Monster, id);
            string path = str + "/battle_pose" + CompressCutInSettingSuffix;
            if (ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Exists(path))
            {
                byte[] cmpBytes = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(path);
                byte[] buffer2 = this.ReadEntry(cmpBytes, "battle_pose" + CutInSettingSuffix);
                return new Some<string>(Encoding.UTF8.GetString(buffer2));
            }
            return new None<string>();
        }

        /// <summary>
        /// Reads the same battle icon image as ReadBattleIconImage but forces point filtering. The
        /// key suffix "Some" versus "None" keeps the two sprites apart in the cache.
        /// </summary>
        public UnityEngine.Sprite ReadBattleAttackIconImage(long id)
        {
            return this.ReadImage(id, BattleIconImageName, BattleIconImageFormat, false, new Some<UnityEngine.FilterMode>(UnityEngine.FilterMode.Point));
        }

        public UnityEngine.Sprite ReadBattleGaugeImage(long id)
        {
            return this.ReadImage(id, BattleGaugeImageName, BattleGaugeImageFormat, false, new None<UnityEngine.FilterMode>());
        }

        public UnityEngine.Sprite ReadBattleIconImage(long id)
        {
            return this.ReadImage(id, BattleIconImageName, BattleIconImageFormat, false, new None<UnityEngine.FilterMode>());
        }

        public UnityEngine.Sprite ReadBattleImage(long id)
        {
            return this.ReadImage(id, BattleImageName, BattleImageFormat, false, new None<UnityEngine.FilterMode>());
        }

        /// <summary>
        /// The level becomes a prefix of the file name, e.g. level 3 reads 3_OsawariAfter_cmp.json
        /// and its entry 3_OsawariAfter.json.
        /// </summary>
        public string ReadDateOsawariAfterScenario(long id, int level)
        {
            return this.ReadMonsterScenario(id, string.Format("{0}_OsawariAfter", level));
        }

        public string ReadDateOsawariBeforeScenario(long id, int level)
        {
            return this.ReadMonsterScenario(id, string.Format("{0}_OsawariBefore", level));
        }

        public string ReadDateOsawariScenario(long id, int level)
        {
            return this.ReadMonsterScenario(id, string.Format("{0}_Osawari", level));
        }

        public string ReadDateResultGoodScenario(long id)
        {
            return this.ReadMonsterScenario(id, "date_result_good");
        }

        public string ReadDateResultGreatScenario(long id)
        {
            return this.ReadMonsterScenario(id, "date_result_great");
        }

        public string ReadDateSpotScenario(long id)
        {
            return this.ReadMonsterScenario(id, "date_spot");
        }

        /// <summary>
        /// Synchronous counterpart of AnSyncReadEmote. It throws FileNotFoundException when the zip
        /// has no emote entry.
        /// </summary>
        public byte[] ReadEmote(long id, bool isNPC = false)
        {
            DownloadResource.Kind resourceKind = DownloadResource.Kind.Monster;
            if (isNPC)
            {
                resourceKind = DownloadResource.Kind.NPC;
            }
            string resourceDirectoryPath = ResourceDownloadService.DirectoryPath(resourceKind, id);
            string path = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.MakePath(resourceDirectoryPath + "/" + EmoteName + CompressEmoteSuffix);
            Option<byte[]> option = ZipUtil.ReadEntry(path, EmoteName + EmoteSuffix, ReadBufferSize);
            if (!option.IsDefined())
            {
                throw new FileNotFoundException();
            }
            return option.Get();
        }

        /// <summary>
        /// Shared extraction step for in-memory zip bytes. It uses the download password and the
        /// fixed buffer size, and throws IOException instead of returning an empty result.
        /// </summary>
        private byte[] ReadEntry(byte[] cmpBytes, string entryName)
        {
            Option<byte[]> option = ZipUtil.ReadEntry(cmpBytes, entryName, ResourceDownloadService.CompressPassword, ReadBufferSize);
            if (!option.IsDefined())
            {
                throw new System.IO.IOException("zip entry not found. ReadSound: " + entryName);
            }
            return option.Get();
        }

        public string ReadFirstGetScenario(long id)
        {
            return this.ReadMonsterScenario(id, "first_get");
        }

        public string ReadHomeScenario(long id)
        {
            return this.ReadMonsterScenario(id, "home");
        }

        public UnityEngine.Sprite ReadIconImage(long id)
        {
            return this.ReadImage(id, IconImageName, IconImageFormat, false, new None<UnityEngine.FilterMode>());
        }

        public string ReadLargeCutInSetting(long id)
        {
            string str = ResourceDownloadService.DirectoryPath(DownloadResource.Kind.Monster, id);
            byte[] cmpBytes = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(str + "/cutin_large" + CompressCutInSettingSuffix);
            byte[] buffer2 = this.ReadEntry(cmpBytes, "cutin_large" + CutInSettingSuffix);
            return Encoding.UTF8.GetString(buffer2);
        }

        /// <summary>
        /// Always uses the Monster kind, so scenario reads cannot reach NPC directories. For
        /// example, "home" reads home_cmp.json and decodes the entry home.json as UTF-8.
        /// </summary>
        private string ReadMonsterScenario(long id, string fileName)
        {
            string str = ResourceDownloadService.DirectoryPath(DownloadResource.Kind.Monster, id);
            byte[] cmpBytes = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(str + "/" + fileName + CompressScenarioSuffix);
            byte[] buffer2 = this.ReadEntry(cmpBytes, fileName + ScenarioSuffix);
            return Encoding.UTF8.GetString(buffer2);
        }

        public string ReadQuestFinishResultScenario(long id)
        {
            return this.ReadMonsterScenario(id, "battle_result");
        }

        public UnityEngine.Sprite ReadStandImage(long id)
        {
            return this.ReadImage(id, StandImageName, StandImageFormat, false, new None<UnityEngine.FilterMode>());
        }

        public string ReadShortCutInSetting(long id)
        {
            string str = ResourceDownloadService.DirectoryPath(DownloadResource.Kind.Monster, id);
            byte[] cmpBytes = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(str + "/cutin_short" + CompressCutInSettingSuffix);
            byte[] buffer2 = this.ReadEntry(cmpBytes, "cutin_short" + CutInSettingSuffix);
            return Encoding.UTF8.GetString(buffer2);
        }

        /// <summary>
        /// Looks in the cache first, then in the temp folder for an extracted bundle. Only when
        /// both miss does it extract the compressed entry to a temp file. If even the compressed
        /// file is missing, it returns null instead of throwing.
        /// </summary>
        private UnityEngine.AudioClip ReadSound(long id, string soundName, bool isNPC = false)
        {
            DownloadResource.Kind monsterKind = DownloadResource.GetMonsterKind(isNPC);
            string key = this.CreateSoundKey(id, soundName, monsterKind);
            Option<UnityEngine.AudioClip> option = SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Load<UnityEngine.AudioClip>(key);
            if (option.IsDefined())
            {
                return option.Get();
            }
            string resourceDirectoryPath = ResourceDownloadService.DirectoryPath(monsterKind, id);
            string str2 = this.CreateSoundAssetTempFilePath(resourceDirectoryPath, soundName);
            string path = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.MakeTempPath(str2);
            // The extracted temp file is kept and reused by later calls, so each sound is unzipped
            // at most once while that file exists.
            if (!ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.ExistsTemp(str2))
            {
                string str4 = this.CreateSoundResourcePath(resourceDirectoryPath, soundName);
                if (ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Exists(str4))
                {
                    byte[] cmpBytes = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(str4);
                    string entryName = this.CreateSoundZipEntryName(soundName);
                    byte[] data = this.ReadEntry(cmpBytes, entryName);
                    ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.SaveTemp(str2, data);
                }
                else
                {
                    return null;
                }
            }
            // The bundle is opened from the full temp path; its first asset is taken as the clip,
            // and a bundle with no assets raises IOException.
            UnityEngine.AssetBundle standard = UnityEngine.AssetBundle.CreateFromFile(path);
            UnityEngine.Object[] objArray = standard.LoadAllAssets();
            if (objArray.Length == 0)
            {
                throw new System.IO.IOException("not found asset bundle" + id);
            }
            // The clip has to be taken before Unload(false), which frees the bundle but leaves
            // already loaded assets such as this clip usable.
            UnityEngine.AudioClip clip = (UnityEngine.AudioClip) objArray[0];
            standard.Unload(false);
            SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Save<UnityEngine.AudioClip>(key, clip);
            return clip;
        }

        public UnityEngine.AudioClip ReadVoice(long id, string voiceName, bool isNPC = false)
        {
            return this.ReadSound(id, voiceName, isNPC);
        }

        /// <summary>
        /// Reads a voice of the NPC with id 1.
        /// </summary>
        public UnityEngine.AudioClip ReadLineaVoice(string voiceName)
        {
            return this.ReadVoice(1L, voiceName, true);
        }

        /// <summary>
        /// The voice type's numeric value is formatted with "{0:000}", which pads to at least three
        /// digits, e.g. 7 becomes "007" and 1234 stays "1234".
        /// </summary>
        public UnityEngine.AudioClip ReadVoice(long id, VoiceType voiceType, bool isNPC = false)
        {
            return this.ReadSound(id, "{0:000}".Formats((int) voiceType), isNPC);
        }

        /// <summary>
        /// Synchronous, cached image read that every sprite getter above uses, each passing isNPC
        /// as false. The key records only whether a filter mode override is given, not which one.
        /// Decoded sprites are saved under that key for later calls.
        /// </summary>
        private UnityEngine.Sprite ReadImage(long id, string imageName, UnityEngine.TextureFormat format, bool isNPC, Option<UnityEngine.FilterMode> overridedFilterMode)
        {
            UnityEngine.Sprite sprite;
            string str = "None";
            if (overridedFilterMode.IsDefined())
            {
                str = "Some";
            }
            string key = string.Format("monster_resource_image_{0}_{1}_{2}_{3}", new object[] { id.ToString(), imageName, format.ToString(), str });
            Option<UnityEngine.Sprite> option = SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Load<UnityEngine.Sprite>(key);
            if (option.IsDefined())
            {
                return option.GetOrException(null);
            }
            DownloadResource.Kind monsterKind = DownloadResource.GetMonsterKind(isNPC);
            string resourceDirectoryPath = ResourceDownloadService.DirectoryPath(monsterKind, id);
            byte[] cmpBytes = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(resourceDirectoryPath + "/" + imageName + CompressImageSuffix);
            byte[] data = this.ReadEntry(cmpBytes, imageName + ImageSuffix);
            sprite = SpriteUtil.CreateSpriteFromPngBytes(data, format, Pivot, PixcelPerUnit, overridedFilterMode, UnityEngine.SpriteMeshType.Tight);
            SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Save<UnityEngine.Sprite>(key, sprite);
            return sprite;
        }
    }
}
