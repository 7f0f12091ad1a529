/*
 * Displays one food item as an icon cell. Initialize takes a food or its id, keeps the food, picks
 * an image material by rarity, and asks the cooking resource manager to load the icon
 * asynchronously; the callback then sets the sprite. Other methods switch the icon between white
 * and gray and play FadeIn or FadeOut on a BasicTweenPlayer on the same object, if one is present.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.Common
{
    public class FoodCellController : SelririxMonoBehaviour
    {
        public Image foodImage;
        public Material[] rankFoodImageMaterials;

        private FoodDao foodDao;
        public Food food;
        private BasicTweenPlayer basicTweenPlayer;

        private void Awake()
        {
            foodDao = new FoodDao();
            basicTweenPlayer = GetComponent<BasicTweenPlayer>();
        }

        public void Initialize(long foodId)
        {
            Food food = foodDao.FindById(foodId).GetOrException(null);
            Initialize(food);
        }

        public void Initialize(Food food)
        {
            this.food = food;
            // Rarity counts from one, so rarity 1 uses material 0, and rankFoodImageMaterials
            // needs an entry for each rarity in use.
            Material noramMaterial = rankFoodImageMaterials[food.rarity - 1];
            foodImage.material = noramMaterial;

            // 食材アイコンを非同期で読み込んで、他の処理を待たないようにする
            SceneSelririxMonoBehaviour<CookingResourceManager>.Instance.AnSyncLoadFoodIcon(food,
                (Sprite sprite) =>
                {
                    foodImage.overrideSprite = sprite;
                }
            );
        }
        
        public void SetEnableColor()
        {
            foodImage.color = Color.white;
        }

        public void SetDisableColor()
        {
            foodImage.color = Color.gray;
        }

        public void FadeIn()
        {
            // The tween player is optional; without one, both fades do nothing.
            if (basicTweenPlayer == null) { return; }
            basicTweenPlayer.Play("FadeIn");
        }

        public void FadeOut()
        {
            if (basicTweenPlayer == null) { return; }
            basicTweenPlayer.Play("FadeOut");
        }
    }
}
