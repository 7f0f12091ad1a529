/*
 * Loads food icons, food-ability icons and meal-word text from downloaded password-protected
 * archives. Each read pads the id to ten digits and opens "<category dir>/ROOT/<id>_cmp.<ext>"
 * through FileStorageManager. It then extracts "<id>.<ext>" with ReadEntry and either builds a
 * sprite or decodes UTF-8 text. The async icon loads hand the read to SimpleThreadManager.Request
 * and build the sprite in its completion delegate.
 */
using System;
using System.IO;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Utils.Images;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Services;
using Selririx.Moefan.Models;
using System.Text;
using Selririx.Moefan.Views.UI;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Managers
{
    /// <summary>
    /// リソースへのアクセスを管理するクラス
    /// </summary>
    public class CookingResourceManager : SceneSelririxMonoBehaviour<CookingResourceManager>
    {
        /// <summary>
        /// Passed to ZipUtil.ReadEntry as its size argument; 1024 * 1024 is 1048576.
        /// </summary>
        private static readonly int ReadBufferSize = 1024 * 1024;
        private static readonly int PixelPerUnit = 108;
        private static readonly string CompressImageSuffix = "_cmp.png";
        private static readonly string ImageSuffix = ".png";
        private static readonly string CompressScenarioSuffix = "_cmp.json";
        private static readonly string ScenarioSuffix = ".json";

        public Sprite LoadFoodAbilityIcon(FoodAbility foodAbility)
        {
            return LoadFoodAbilityIcon(foodAbility.foodAbilityGroup);
        }

        public Sprite LoadFoodAbilityIcon(FoodAbilityGroup foodAbilityGroup)
        {
            return LoadFoodAbilityIcon(foodAbilityGroup.id);
        }

        /// <summary>
        /// Ability icons are keyed by group id, so abilities in the same FoodAbilityGroup share one
        /// icon file.
        /// </summary>
        public Sprite LoadFoodAbilityIcon(long foodAbilityGroupId)
        {
            byte[] imageBytes = LoadIconData(foodAbilityGroupId, DownloadResource.Kind.FoodAbilityIcon);
            return CreateIconSprite(imageBytes);
        }

        public void AnSyncLoadFoodAbilityIcon(FoodAbility foodAbility, Action<Sprite> callback)
        {
            AnSyncLoadIcon(foodAbility.foodAbilityGroup.id, DownloadResource.Kind.FoodAbilityIcon, callback);
        }

        public Sprite LoadFoodIcon(Food food)
        {
            return LoadFoodIcon(food.imageId);
        }

        public Sprite LoadFoodIcon(long foodImageId)
        {
            byte[] imageBytes = LoadIconData(foodImageId, DownloadResource.Kind.FoodIcon);
            return CreateIconSprite(imageBytes);
        }

        public void AnSyncLoadFoodIcon(Food food, Action<Sprite> callback)
        {
            AnSyncLoadFoodIcon(food.imageId, callback);
        }

        public void AnSyncLoadFoodIcon(long foodImageId, Action<Sprite> callback)
        {
            AnSyncLoadIcon(foodImageId, DownloadResource.Kind.FoodIcon, callback);
        }

        /// <summary>
        /// Shared by both async loaders. The callback runs only for a non-null result; a null
        /// result is just logged and the callback is never called.
        /// </summary>
        private void AnSyncLoadIcon(long id, DownloadResource.Kind kind, Action<Sprite> callback)
        {
            ApplicationSelririxMonoBehaviour<SimpleThreadManager>.Instance.Request(() =>
            {
                byte[] imageBytes = LoadIconData(id, kind);
                return imageBytes;
            }, (result) =>
            {
                if (result != null)
                {
                    var imageBytes = (byte[])result;
                    var sprite = CreateIconSprite(imageBytes);
                    callback(sprite);
                }
                else
                {
                    Debug.Log("ansync image icon read failed.");
                }
            });
        }

        private byte[] LoadIconData(long id, DownloadResource.Kind kind)
        {
            // For example, id 15 becomes "0000000015", read from ".../ROOT/0000000015_cmp.png" and
            // extracted as entry "0000000015.png".
            string foodIdString = String.Format("{0:d10}", id);
            string basePath = ResourceDownloadService.CategoryDirectoryPath(kind);
            string entryName = foodIdString;
            byte[] cmpBytes = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(basePath + "/ROOT/" + entryName + CompressImageSuffix);
            byte[] imageBytes = ReadEntry(cmpBytes, entryName + ImageSuffix);

            return imageBytes;
        }

        private byte[] ReadEntry(byte[] cmpBytes, string entryName)
        {
            var data = ZipUtil.ReadEntry(cmpBytes, entryName, ResourceDownloadService.CompressPassword, ReadBufferSize);
            if (!data.IsDefined())
            {
                throw new System.IO.IOException("zip entry not found. ReadEntry: " + entryName);
            }
            return data.Get();
        }

        /// <summary>
        /// Builds the sprite from an ARGB4444 texture with a centred pivot, PixelPerUnit (108) and
        /// a full-rect mesh.
        /// </summary>
        private Sprite CreateIconSprite(byte[] bytes)
        {
			return SpriteUtil.CreateSpriteFromPngBytes(
                bytes,
                TextureFormat.ARGB4444,
                new Vector2(0.5f, 0.5f),
                PixelPerUnit,
                SpriteMeshType.FullRect);
        }

        /// <summary>食事シナリオを読み込む</summary>
        public string ReadMealWord(Monster monster)
        {
            // The meal-word file is looked up by the monster's image id from GetImageId, not by
            // any other monster id.
            return ReadMealWord(monster.GetImageId());
        }

        /// <summary>食事シナリオを読み込む</summary>
        public string ReadMealWord(long monsterId)
        {
            // Uses the same naming as the icons, but with the MealWord category and the .json
            // suffixes. The extracted bytes are decoded as UTF-8 text.
            string foodIdString = String.Format("{0:d10}", monsterId);
            string basePath = ResourceDownloadService.CategoryDirectoryPath(DownloadResource.Kind.MealWord);
            string entryName = foodIdString;
            byte[] cmpBytes = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(basePath + "/ROOT/" + entryName + CompressScenarioSuffix);
            byte[] scenarioBytes = ReadEntry(cmpBytes, entryName + ScenarioSuffix);

            return Encoding.UTF8.GetString(scenarioBytes);
        }
    }
}
