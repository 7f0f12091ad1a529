/*
 * Loads the TextAsset at Jsons/Tutorial/ plus the given relative path through ResourceManager and
 * deserializes its text with JsonFx; LoadStory is the Story-typed shortcut.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using JsonFx.Json;

namespace Selririx.Moefan.Managers
{
    public class TutorialResourceManager : ApplicationSelririxMonoBehaviour<TutorialResourceManager>
    {
        public Story LoadStory(string path)
        {
            return LoadFromJson<Story>(path);
        }

        public T LoadFromJson<T>(string jsonRelativePath)
        {
            var textAsset = ResourceManager.Instance.Load<TextAsset>("Jsons/Tutorial/{0}".Formats(jsonRelativePath));
            return JsonReader.Deserialize<T>(textAsset.ToString());
        }
    }
}
