// Written from its callers (BattleEffectController, BattleEffectControllerContainer, EnemyBattleEffectController): the enemy team's side of an action's effects, like PlayerTeamBattleEffectController.
using System.Collections.Generic;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Views.Battle;

namespace Selririx.Moefan.Controllers.Battle
{
    /// <summary>
    /// The enemy team's side of each action effect. Every hook returns an empty sequence, so this
    /// side adds no animation of its own. Its one piece of work is to refresh status icons after an
    /// extra status change.
    /// </summary>
    public class EnemyTeamBattleEffectController : BattleEffectController
    {
        private EnemyMonsterTeam enemyMonsterTeam;
        private List<EnemyMonsterController> enemyMonsterControllers;

        /// <summary>
        /// EnemyTeamController calls this each wave with the new team and that wave's slot
        /// controllers.
        /// </summary>
        public void Initialize(EnemyMonsterTeam enemyMonsterTeam, List<EnemyMonsterController> enemyMonsterControllers)
        {
            this.enemyMonsterTeam = enemyMonsterTeam;
            this.enemyMonsterControllers = enemyMonsterControllers;
        }

        /// <summary>
        /// These overrides add no animation, so the effects from the acting side are the only ones
        /// shown.
        /// </summary>
        public override Effect CutIn(BattleEffectControllerContainer becc, ActionResult actionResult) { return EffectUtils.Seq(); }
        public override Effect Chain(ActionResult actionResult) { return EffectUtils.Seq(); }
        public override Effect ActionBegin(BattleEffectControllerContainer becc, ActionResult actionResult) { return EffectUtils.Seq(); }
        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult) { return EffectUtils.Seq(); }
        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult) { return EffectUtils.Seq(); }
        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult) { return EffectUtils.Seq(); }
        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ReplaceSkillResult replaceSkillResult) { return EffectUtils.Seq(); }
        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverRecastResult recoverRecastResult) { return EffectUtils.Seq(); }
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult) { return EffectUtils.Seq(); }
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult) { return EffectUtils.Seq(); }
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult) { return EffectUtils.Seq(); }
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ReplaceSkillResult replaceSkillResult) { return EffectUtils.Seq(); }
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverRecastResult recoverRecastResult) { return EffectUtils.Seq(); }
        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult) { return EffectUtils.Seq(); }
        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult) { return EffectUtils.Seq(); }
        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ReplaceSkillResult replaceSkillResult) { return EffectUtils.Seq(); }
        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverRecastResult recoverRecastResult) { return EffectUtils.Seq(); }
        public override Effect ActionEnd(BattleEffectControllerContainer becc, ActionResult actionResult) { return EffectUtils.Seq(); }

        /// <summary>
        /// Refreshing here, after an extra status change reaction, means every enemy's icons match
        /// its new status before the next effect.
        /// </summary>
        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
        {
            OnMayChangeStatus();
            return EffectUtils.Seq();
        }

        /// <summary>
        /// All enemy controllers refresh, not only the target, since one change can touch several
        /// enemies.
        /// </summary>
        public void OnMayChangeStatus()
        {
            enemyMonsterControllers.ForEach(c => c.RefreshMonsterStatusIcons());
        }

        public EnemyMonsterTeam GetEnemyMonsterTeam()
        {
            return enemyMonsterTeam;
        }
    }
}
