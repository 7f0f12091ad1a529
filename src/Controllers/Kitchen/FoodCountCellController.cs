/*
 * Shows a food icon with an x-prefixed count; the count text is set at once, while the sprite
 * arrives later through the resource manager's asynchronous load callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Kitchen
{
    public class FoodCountCellController : SelririxMonoBehaviour
    {
        public Image iconImage;
        public Text countText;

        public void Initialize(long foodId, long count)
        {
            SceneSelririxMonoBehaviour<CookingResourceManager>.Instance.AnSyncLoadFoodIcon(foodId, (sprite) =>
            {
                iconImage.sprite = sprite;
            });
            // A count of 5 displays as x5.
            countText.text = "x{0}".Formats(count);
        }
    }
}
