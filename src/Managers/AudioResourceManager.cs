/*
 * Resolves sound keys or names to AudioClips for background music, sound effects and music
 * effects, and lists the downloaded sound bundle files. Key-based readers build a file name from
 * the enum's integer value. A few fixed values load from Resources under Sounds/Common, and all
 * others go through ReadSound. ReadSound checks a per-scene memory cache, then a temp file, and
 * otherwise extracts the bundle from a password-protected zip in the downloaded system-sound
 * folder. It caches the extracted bytes on disk and the clip in memory. A missing archive yields
 * null rather than an exception.
 */
using System;
using System.IO;
using Selririx.Framework;
using UnityEngine;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Managers
{
    using UniRx = System;
    public class AudioResourceManager : ApplicationSelririxMonoBehaviour<AudioResourceManager>
    {
        /// <summary>
        /// Buffer size passed to the zip reader, 1 MiB.
        /// </summary>
        private static readonly int ReadBufferSize = 1048576;
        private static readonly string LocalRootPath = "Sounds/Common/";
        private static readonly string BGMLocalPath = LocalRootPath + "BGM/";
        private static readonly string SELocalPath = LocalRootPath + "SE/";
        private static readonly string MELocalPath = LocalRootPath + "ME/";

        /// <summary>
        /// Subfolders of the downloaded system-sound category directory; each ends in a slash, so
        /// callers append the file name directly.
        /// </summary>
        private static readonly string BGMDownloadedPath = "bgm/";
        private static readonly string SEDownloadedPath = "se/";
        private static readonly string MEDownloadedPath = "me/";
        /// <summary>
        /// An archive named name_cmp.unity3d is expected to hold one entry named name.unity3d.
        /// </summary>
        private static readonly string CompressSoundSuffix = "_cmp.unity3d";
        private static readonly string SoundSuffix = ".unity3d";

        public UniRx.Tuple<AudioClip, AudioClip> ReadBGM(BGMResourceKey item1, BGMResourceKey item2)
        {
            return new UniRx.Tuple<AudioClip, AudioClip>(ReadBGM(item1), ReadBGM(item2));
        }

        public AudioClip ReadBGM(BGMResourceKey bgmKey)
        {
            // Intro is inferred from the enum member name ending in _intro, compared
            // case-insensitively.
            var isIntro = bgmKey.ToString().ToLower().EndsWith("_intro");
            return ReadBGM(bgmKey, isIntro);
        }

        public AudioClip ReadBGM(string fileName, bool forIntro)
        {
            // The name is used as given, without lowering, and gets _intro appended when forIntro
            // is set, e.g. theme becomes theme_intro.
            var wordRoot = fileName;
            if (forIntro)
            {
                wordRoot = "{0}_{1}".Formats(fileName, "intro");
            }

            return ReadSound(BGMDownloadedPath, wordRoot);
        }

        public AudioClip ReadBGM(BGMResourceKey bgmKey, bool isIntro)
        {
            var bgmKeyValue = (int)bgmKey;
            // Loop keys have 10000 subtracted while intro keys use the value as is. For example, a
            // loop key of 10003 gives MON_bgm03_loop and an intro key of 3 gives MON_bgm03_intro,
            // since {1:00} pads to two digits.
            var numberPart = !isIntro ? bgmKeyValue - 10000 : bgmKeyValue;

            var wordRoot = "bgm";
            var wordLoop = !isIntro ? "loop" : "intro";
            var fileName = "MON_{0}{1:00}_{2}".Formats(wordRoot, numberPart, wordLoop);
            Debug.Log("Read BGM:::{0}".Formats(fileName));

            // Number 1 is loaded from Resources by its mixed-case name; all other numbers are read
            // from the download in lowercase.
            if (numberPart == 1)
            {
                return ResourceManager.Instance.Load<AudioClip>("{0}{1}".Formats(BGMLocalPath, fileName));
            }

            return ReadSound(BGMDownloadedPath, fileName.ToLower());
        }

        public AudioClip ReadBGM(string fileName)
        {
            return ReadSound(BGMDownloadedPath, fileName.ToLower());
        }

        public AudioClip ReadME(MEKey mekey)
        {
            // For example, key 12 gives mon_me12_fix after lowering.
            var fileName = "MON_ME{0}_fix".Formats((int)mekey); 
            return ReadSound(MEDownloadedPath, fileName.ToLower());
        }

        public AudioClip ReadME(string fileName)
        {
            return ReadSound(MEDownloadedPath, fileName.ToLower());
        }

        public AudioClip ReadSE(SEKey sekey)
        {
            var seKeyValue = (int)sekey;
            var fileName = "se_mon{0:000}".Formats((int)sekey);
            // Values 1, 2, 3 and 5 load from Resources; any other value, e.g. 7 as se_mon007,
            // comes from the download.
            if (seKeyValue == 1 || seKeyValue == 2 || seKeyValue == 3 || seKeyValue == 5)
            {
                return ResourceManager.Instance.Load<AudioClip>("{0}se_mon{1:000}".Formats(SELocalPath, (int)sekey));
            }
            return ReadSound(SEDownloadedPath, fileName.ToLower());
        }

        public AudioClip ReadSE(string fileName)
        {
            return ReadSound(SEDownloadedPath, fileName.ToLower());
        }

        private AudioClip ReadSound(string rootPath, string filename)
        {
            // Memory cache key: bgm/ plus mon_bgm03_loop becomes bgm_mon_bgm03_loop.
            var soundMemoryKey = (rootPath + filename).Replace("/", "_");
            var soundOption = SceneMemoryStorageManager.Instance.Load<AudioClip>(soundMemoryKey);
            if (soundOption.IsDefined())
            {
                return soundOption.Get();
            }

            var categoryPath = ResourceDownloadService.CategoryDirectoryPath(DownloadResource.Kind.SystemSound);
            // The temp file key adds the category path and the .unity3d suffix, flattened the same
            // way, so names from different subfolders map to different temp files.
            var soundKey = (categoryPath + "/" + rootPath + filename + SoundSuffix).Replace("/", "_");
            var soundPath = FileStorageManager.Instance.MakeTempPath(soundKey);
            // Extraction happens only when no temp copy exists; later reads, such as in a new
            // scene, reuse the temp file.
            if (!FileStorageManager.Instance.ExistsTemp(soundKey))
            {
                var compressSoundPath = categoryPath + "/" + rootPath + filename + CompressSoundSuffix;
                if (FileStorageManager.Instance.Exists(compressSoundPath))
                {
                    var compressBytes = FileStorageManager.Instance.LoadBytes(categoryPath + "/" + rootPath + filename + CompressSoundSuffix);
                    var decompressBytes = ReadEntry(compressBytes, filename + SoundSuffix);

                    FileStorageManager.Instance.SaveTemp(soundKey, decompressBytes);
                }else
                {
                    // Neither an extracted copy nor an archive exists, so null is returned.
                    return null;
                }
            }

            var assetBundle = AssetBundle.CreateFromFile(soundPath);
            var assets = assetBundle.LoadAllAssets();
            if (assets.Length == 0)
            {
                throw new IOException("not found asset bundle" + filename);
            }
            // Only the first asset is used; if it is not an AudioClip, the cast throws.
            var clip = (AudioClip)assets[0];
            // Unload(false) releases the bundle but keeps the clip already loaded from it.
            assetBundle.Unload(false);

            SceneMemoryStorageManager.Instance.Save<AudioClip>(soundMemoryKey, clip);

            return clip;
        }

        private byte[] ReadEntry(byte[] cmpBytes, string entryName)
        {
            // Decrypts with the download service's password and returns the named entry's bytes,
            // throwing IOException when the entry is absent.
            var frameBytesOption = ZipUtil.ReadEntry(cmpBytes, entryName, ResourceDownloadService.CompressPassword, ReadBufferSize);
            if (!frameBytesOption.IsDefined())
            {
                throw new IOException("zip entry not found. ReadSound: " + entryName);
            }

            return frameBytesOption.Get();
        }

        public string[] GetBGMFileFullPathMultiple()
        {
            return GetFileFullPathMultiple(BGMDownloadedPath);
        }

        public string[] GetSEFileFullPathMultiple()
        {
            return GetFileFullPathMultiple(SEDownloadedPath);
        }

        public string[] GetMEFileFullPathMultiple()
        {
            return GetFileFullPathMultiple(MEDownloadedPath);
        }

        /// <summary>
        /// Recursively lists every file ending in .unity3d under the given subfolder of the
        /// system-sound directory, which also matches _cmp.unity3d archives. Directory.GetFiles
        /// throws if the folder does not exist.
        /// </summary>
        public string[] GetFileFullPathMultiple(string rootPath)
        {
            var categoryPath = ResourceDownloadService.CategoryDirectoryPath(DownloadResource.Kind.SystemSound);
            var folderFullPath = FileStorageManager.Instance.MakePath(categoryPath);

            string soundPath = folderFullPath + "/" + rootPath + "/";

            return Directory.GetFiles(soundPath, "*.unity3d", SearchOption.AllDirectories);
        }
    }
}
