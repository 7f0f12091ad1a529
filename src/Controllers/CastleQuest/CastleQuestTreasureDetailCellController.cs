/*
 * Fills one row of the treasure detail window with the treasure's icon, its condition text and,
 * for more than one item, a count.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.PresentBox;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.CastleQuest
{
    public class CastleQuestTreasureDetailCellController : SelririxMonoBehaviour
    {
        public ItemIconController itemIconController;
        public Text treasureCountText;
        public Text treasureConditionText;

        private CastleTreasure castleTreasure;

        public void Initialize(CastleTreasure castleTreasure)
        {
            this.castleTreasure = castleTreasure;
            itemIconController.InitializeIcon(
                castleTreasure.ItemKind,
                castleTreasure.itemId,
                castleTreasure.monsterTotalPlus);
            //　1個じゃない時は個数を表示
            if (castleTreasure.itemCount > 1)
			{
				// Only the second format argument is placed, so 5 items read ×5. With a single
				// item the label keeps the text it already had.
				treasureCountText.text = "×{1}".Formats(castleTreasure.itemName, castleTreasure.itemCount);
			}	
			treasureConditionText.text = castleTreasure.conditionDescription;
		}
    }
}
