// Written from its caller (BattleGameResultWindowStartEffect, BattleController): the window shown after a win with the treasures found.
using System.Collections;
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	/// <summary>
	/// Shows the treasures found after a win. BattleController hands it the same treasure container
	/// the battle fills.
	/// </summary>
	public class BattleGameResultWindowController : SelririxMonoBehaviour
	{
		public GameObject lootArea;
		public Text normalTreasureCountText;
		public Text rareTreasureCountText;
		public Text superRareTreasureCountText;
		public float appearSecond = 0.5f;

		private BattleTreasureContainer battleTreasureContainer;

		public void Initialize(BattleTreasureContainer battleTreasureContainer)
		{
			this.battleTreasureContainer = battleTreasureContainer;
			// Initialize hides the window until Appear is called.
			gameObject.SetActive(false);
		}

		public IEnumerator Appear()
		{
			gameObject.SetActive(true);
			// The window appears with its loot area hidden, and ShowLootArea reveals it later in a
			// second step.
			lootArea.SetActive(false);
			yield return new WaitForSeconds(appearSecond);
		}

		public IEnumerator ShowLootArea()
		{
			// Each rarity shows treasures and treasure foods together: for example, 2 normal
			// treasures and 1 normal food show 3. The counts are read when the area is shown.
			normalTreasureCountText.text = (battleTreasureContainer.GetNormalTreasureCount() + battleTreasureContainer.GetNormalTreasureFoodCount()).ToString();
			rareTreasureCountText.text = (battleTreasureContainer.GetRareTreasureCount() + battleTreasureContainer.GetRareTreasureFoodCount()).ToString();
			superRareTreasureCountText.text = (battleTreasureContainer.GetSuperRareTreasureCount() + battleTreasureContainer.GetSuperRareTreasureFoodCount()).ToString();
			lootArea.SetActive(true);
			yield return new WaitForSeconds(appearSecond);
		}
	}
}
