/*
 * Records the sibling index of each battle UI element at construction, so that code elsewhere can
 * restore the original draw order after changing it.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle
{
	public class PlayerAllSkillObjectOrder
	{
		public PlayerAllSkillObjectOrder(UnityEngine.UI.Image playerTeamBackgroundImage, PlayerInformationsController playerInformationsController, List<PlayerMonsterController> playerMonsterControllers, EnemyTeamController enemyTeamController, UnityEngine.UI.Image playerSkillSelectingBlackboardImage)
		{
			this.playerTeamBackgroundImage = playerTeamBackgroundImage;
			this.playerInformationsController = playerInformationsController;
			this.playerMonsterControllers = playerMonsterControllers;
			this.enemyTeamController = enemyTeamController;
			this.playerSkillSelectingBlackboardImage = playerSkillSelectingBlackboardImage;
			// Each index is read only once, here. Any reordering after construction is not
			// reflected in these properties.
			playerTeamBackgroundImageOrderOriginal = playerTeamBackgroundImage.transform.GetSiblingIndex();
			playerInformationsControllerOrderOriginal = playerInformationsController.transform.GetSiblingIndex();
			// Holds one recorded index for each player monster controller, produced by mapping
			// over playerMonsterControllers.
			playerMonsterControllerOrderOriginals = playerMonsterControllers.Map((c) => c.transform.GetSiblingIndex().Wrap());
			enemyTeamControllerOrderOriginal = enemyTeamController.transform.GetSiblingIndex();
			playerSkillSelectingBlackboardImageOrderOriginal = playerSkillSelectingBlackboardImage.transform.GetSiblingIndex();
		}
		
		public int playerTeamBackgroundImageOrderOriginal { get; private set; }
		public int playerInformationsControllerOrderOriginal { get; private set; }
		public List<int> playerMonsterControllerOrderOriginals { get; private set; }
		public int enemyTeamControllerOrderOriginal { get; private set; }
		public int playerSkillSelectingBlackboardImageOrderOriginal { get; private set; }
		
		/// <summary>
		/// The element references are kept beside their recorded indices, so each index can be
		/// matched to its object.
		/// </summary>
		private UnityEngine.UI.Image playerTeamBackgroundImage;
		private PlayerInformationsController playerInformationsController;
		private List<PlayerMonsterController> playerMonsterControllers;
		private EnemyTeamController enemyTeamController;
		private UnityEngine.UI.Image playerSkillSelectingBlackboardImage;
	}
}
