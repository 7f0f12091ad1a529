/*
 * Finds the BattleEffectController that represents a given battle object and gives access to the
 * battle's shared controllers. It keeps the player team, enemy team, field and information
 * controllers passed to its constructor. Each lookup goes through the matching team controller,
 * which returns the effect controller for the team or for one of its monsters.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Battle
{
    public class BattleEffectControllerContainer
    {
        private PlayerTeamController playerTeamController;
        private EnemyTeamController enemyTeamController;
        private FieldController fieldController;
        private BattleInformationController battleInformationController;

        public BattleEffectControllerContainer(PlayerTeamController playerTeamController,
            EnemyTeamController enemyTeamController, FieldController fieldController,
            BattleInformationController battleInformationController)
        {
            this.playerTeamController = playerTeamController;
            this.enemyTeamController = enemyTeamController;
            this.fieldController = fieldController;
            this.battleInformationController = battleInformationController;
        }

        /// <summary>
        /// Checks the concrete type in order: player monster, player team, enemy monster, enemy
        /// team. Any other object, or null, gives null, which DoEffect then passes to its
        /// reactionEffect.
        /// </summary>
        public BattleEffectController GetByBattleObject(BattleObject battleObject)
        {
            if (battleObject is PlayerBattleMonster)
            {
                return this.GetPlayerMonsterController(battleObject as PlayerBattleMonster);
            }
            if (battleObject is PlayerMonsterTeam)
            {
                return this.GetPlayerTeamBattleEffectController();
            }
            if (battleObject is EnemyBattleMonster)
            {
                return this.GetEnemyMonsterController(battleObject as EnemyBattleMonster);
            }
            if (battleObject is EnemyMonsterTeam)
            {
                return this.GetEnemyTeamBattleEffectController();
            }
            return null;
        }

        public BattleInformationController GetBattleInformationController()
        {
            return battleInformationController;
        }

        public FieldController GetFieldController()
        {
            return fieldController;
        }

        public PlayerTeamController GetPlayerTeamController()
        {
            return playerTeamController;
        }

        public PlayerTeamBattleEffectController GetPlayerTeamBattleEffectController()
        {
            return this.playerTeamController.GetEffectController();
        }

        public EnemyTeamBattleEffectController GetEnemyTeamBattleEffectController()
        {
            return this.enemyTeamController.GetEffectController();
        }

        /// <summary>
        /// First gets the enemy team controller's controller for this monster, then that
        /// controller's effect controller; the result depends on the team controller finding the
        /// monster.
        /// </summary>
        public EnemyBattleEffectController GetEnemyMonsterController(BattleMonster enemyMonster)
        {
            var enemyMonsterController = this.enemyTeamController.GetEnemyMonsterController(enemyMonster);
            return enemyMonsterController.GetEffectController();
        }

        public PlayerBattleEffectController GetPlayerMonsterController(BattleMonster playerMonster)
        {
            var playerMonsterController = this.playerTeamController.GetPlayerMonsterController(playerMonster);
            return playerMonsterController.GetEffectController();
        }

        /// <summary>
        /// Maps each player monster controller to its effect controller, giving one entry per
        /// controller in the team's list.
        /// </summary>
        public List<PlayerBattleEffectController> GetPlayerMonsterControllers()
        {
            var list = this.playerTeamController.GetPlayerMonsterControllers();
            return list.Map(l => l.GetEffectController());
        }
    }
}
