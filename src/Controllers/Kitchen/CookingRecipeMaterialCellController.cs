/*
 * Fills one recipe material row: a food cell showing the required count under the icon area, a
 * text with the owned count, and enabled or disabled colors depending on whether enough is owned.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using UnityEngine.UI;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.Common;

namespace Selririx.Moefan.Controllers.Kitchen
{
    public class CookingRecipeMaterialCellController : SelririxMonoBehaviour
    {
        public GameObject iconAreaGameObject;
        public Text ownedCountText;
        public GameObject foodWithCountPrefab;

        public void Initalize(long id, long needCount, long ownedCount)
        {
            var go = Instantiate(foodWithCountPrefab);
            go.transform.SetParent(iconAreaGameObject.transform, false);
            var foodWithCountCellController = go.GetComponent<FoodWithCountCellController>();
            foodWithCountCellController.Initialize(id);
            // needCount is narrowed to int for the cell's count display.
            foodWithCountCellController.SetCount((int)needCount, true);

            ownedCountText.text = "所持{0}".Formats(ownedCount);

            // Owning exactly the needed amount counts as enough: need 3 with 3 owned is enabled,
            // with 2 owned disabled.
            if (ownedCount >= needCount)
            {
                foodWithCountCellController.SetEnableColor();
                foodWithCountCellController.SetEnableTextColor();
            }
            else
            {
                foodWithCountCellController.SetDisableColor();
                foodWithCountCellController.SetDisableTextColor();
            }
        }
    }
}
