/*
 * Loads quest assets: area background prefabs from Unity Resources, and scenario text from
 * downloaded zip archives opened with a password. The scenario readers map the story plan type to
 * a base file name, open '<name>_cmp.json' in the quest's download directory, unpack the entry
 * '<name>.json' with ZipUtil and decode it as UTF-8. The existence checks use the same name
 * mapping and path, but only test whether the archive file exists.
 */
using UnityEngine;
using System.IO;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Text;

namespace Selririx.Moefan.Managers
{
    public class QuestResourceManager : ApplicationSelririxMonoBehaviour<QuestResourceManager>
    {        
        /// <summary>
        /// 1048576 bytes, that is 1 MiB, passed to ZipUtil as its read buffer size.
        /// </summary>
        private readonly int ReadBufferSize = 1048576;
        private readonly string CompressScenarioSuffix = "_cmp.json";
        private readonly string ScenarioSuffix = ".json";

        /// <summary>
        /// 背景を取得します
        /// </summary>
        /// <returns></returns>
        public GameObject ReadAreaBackground(long backgroundImageId, string type = "normal")
        {
            // Only the last two decimal digits choose the prefab folder, zero-padded by {0:00}.
            // For example, 1203 gives areaId 3 and the path Prefabs/Area/03/normal, while the full
            // id still goes to the controller.
            long areaId = backgroundImageId % 100L;
            GameObject obj = Resources.Load<GameObject>("Prefabs/Area/{0:00}/{1}".Formats(areaId, type));
            GameObject instance = GameObject.Instantiate(obj) as GameObject;
            Controllers.Background.BackgroundController controller = instance.GetComponent<Controllers.Background.BackgroundController>();
            controller.Initialize(backgroundImageId);
            return instance;
        }

        /// <summary>
        /// シナリオファイルを読込みます
        /// </summary>
        public string ReadScenario(StoryPlan storyPlan)
        {
            // Example: a QuestEnd plan opens '<dir>/end_cmp.json' and returns the UTF-8 text of
            // its entry 'end.json'.
            string fileName = this.GetScenarioFileName(storyPlan);
            return this.ReadScenarioBase(storyPlan, fileName);
        }

        /// <summary>
        /// シナリオタイトルファイルを読込みます
        /// </summary>
        public string ReadScenarioTitle(StoryPlan storyPlan)
        {
            string fileName = this.GetScenarioTitleFileName(storyPlan);
            return this.ReadScenarioBase(storyPlan, fileName);
        }

        /// <summary>
        /// シナリオファイルが存在するか
        /// </summary>
        public bool IsScenarioExist(StoryPlan storyPlan)
        {
            string fileName = this.GetScenarioFileName(storyPlan);
            return this.IsScenarioExistBase(storyPlan, fileName);
        }

        /// <summary>
        /// シナリオタイトルファイルが存在するか
        /// </summary>
        public bool IsScenarioTitleExist(StoryPlan storyPlan)
        {
            // Throws InvalidOperationException instead of returning false for plan types that have
            // no title file.
            string fileName = this.GetScenarioTitleFileName(storyPlan);
            return this.IsScenarioExistBase(storyPlan, fileName);
        }

        private string GetScenarioFileName(StoryPlan storyPlan)
        {
            switch (storyPlan.type) {
            case StoryPlan.Type.QuestBegin:
                return "begin";
            case StoryPlan.Type.QuestBeginOsawari:
                return "begin_osawari";
            case StoryPlan.Type.QuestBeginOsawariAfter:
                return "begin_osawari_after";
            case StoryPlan.Type.QuestEnd:
                return "end";
            case StoryPlan.Type.QuestEndOsawari:
                return "end_osawari";
            case StoryPlan.Type.QuestEndOsawariAfter:
                return "end_osawari_after";
            default:
                throw new System.InvalidOperationException();
            }
        }

        private string GetScenarioTitleFileName(StoryPlan storyPlan)
        {
            switch (storyPlan.type) {
            case StoryPlan.Type.QuestBegin:
                return "begin_title";
            case StoryPlan.Type.QuestEnd:
                return "end_title";
            // Only QuestBegin and QuestEnd have title files; every other type, listed here or not,
            // falls through to the throw.
            case StoryPlan.Type.QuestBeginOsawari:
            case StoryPlan.Type.QuestBeginOsawariAfter:
            default:
                throw new System.InvalidOperationException();
            }
        }

        private string ReadScenarioBase(StoryPlan storyPlan, string fileName)
        {
            string dir = ResourceDownloadService.DirectoryPath(DownloadResource.Kind.QuestScenario, storyPlan.questId);
            byte[] cmpBytes = FileStorageManager.Instance.LoadBytes("{0}/{1}{2}".Formats(dir, fileName, CompressScenarioSuffix));
            // The entry name takes the plain suffix, while the archive path above takes the _cmp
            // suffix.
            byte[] entryBytes = this.ReadEntry(cmpBytes, fileName + ScenarioSuffix);
            return Encoding.UTF8.GetString(entryBytes);
        }

        private bool IsScenarioExistBase(StoryPlan storyPlan, string fileName)
        {
            string dir = ResourceDownloadService.DirectoryPath(DownloadResource.Kind.QuestScenario, storyPlan.questId);
            return FileStorageManager.Instance.Exists("{0}/{1}{2}".Formats(dir, fileName, CompressScenarioSuffix));
        }

        private byte[] ReadEntry(byte[] cmpBytes, string entryName)
        {
            Option<byte[]> bytes = ZipUtil.ReadEntry(cmpBytes, entryName, ResourceDownloadService.CompressPassword, this.ReadBufferSize);
            // A missing entry is reported as IOException rather than as a null or empty result.
            if (!bytes.IsDefined()) {
                throw new IOException("zip entry not found. ReadSound: " + entryName);
            }
            return bytes.Get();
        }

        #region Jaguar
        /// <summary>
        /// Pairs a quest id with a scenario slot: the id chooses the download directory and the
        /// type chooses the file name.
        /// </summary>
        public class StoryPlan
        {
            public long questId;
            public Type type;

            public StoryPlan(long questId, Type type)
            {
                this.questId = questId;
                this.type = type;
            }

            public enum Type
            {
                QuestBegin,
                QuestBeginOsawari,
                QuestBeginOsawariAfter,
                QuestEnd,
                QuestEndOsawari,
                QuestEndOsawariAfter
            }
        }
        #endregion
    }
}
