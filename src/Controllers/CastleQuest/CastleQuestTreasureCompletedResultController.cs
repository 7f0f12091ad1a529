/*
 * Fills one reward row for a cleared castle: a fixed title, an icon from the treasure's kind, id
 * and monsterTotalPlus, and a count panel.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.PresentBox;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

using UnityEngine;
using UnityEngine.UI;
namespace Selririx.Moefan.Controllers.CastleQuest
{
    public class CastleQuestTreasureCompletedResultController : SelririxMonoBehaviour
    {
        public ItemIconController itemIconController;
        public Text countText;
        public Text nameText;
        public GameObject countPanelObject;

        private CastleTreasure castleTreasure;

        public void Initialize(CastleTreasure castleTreasure)
        {
            this.castleTreasure = castleTreasure;
            nameText.text = "魔王城クリア報酬";

            var itemCount = this.castleTreasure.itemCount;

            // The count panel appears only for two or more items; for example, 3 shows "3", while
            // 1 or fewer hides the panel.
            if (itemCount >= 2)
            {
                countPanelObject.SetActive(true);
                countText.text = $"{itemCount}";
            }
            else
            {
                countPanelObject.SetActive(false);
            }

            itemIconController.InitializeIcon(
                castleTreasure.ItemKind,
                castleTreasure.itemId,
                castleTreasure.monsterTotalPlus);
		}
    }
}
