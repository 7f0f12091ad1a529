/*
 * Holds a battle monster and the timing values for love experience display. Initialize only stores
 * the monster.
 */
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerStatusPanelLoveBarController : SelririxMonoBehaviour
	{
		private float loveLevelUpLogoPopingUpRatio = 0.4f;
		private float loveLevelUpLogoPopingUpTime = 0.8f;
		private float addingLoveExpTime = 2f;
		private PlayerBattleMonster playerMonster;
		/// <summary>
		/// The callbacks default to empty lambdas, so they can be invoked without a null check.
		/// </summary>
		public Action<long> onAddLoveExp = (addedLoveExp) => { };
		public Action<long> onAddLoveLevel = (_) => { };
		public Action onReachMaxLoveLevel = () => { };
		public GameObject loveLevelUpLogoPrefab;

		public void Initialize(PlayerBattleMonster playerMonster)
		{
			this.playerMonster = playerMonster;
		}
	}
}
