// Written from its callers (BattleController, AutoPlayerMonsterContoller, BattleEffectControllerContainer, BattleSessionService, WaveStartEffect, BossEncountEffect): one wave's enemy team, its layout and the player's chosen target.
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Battle
{
	/// <summary>
	/// Sets up one wave's enemy team through its layout and tracks the single normal target the
	/// player marks. BattleController calls Initialize again for every wave.
	/// </summary>
	public class EnemyTeamController : SelririxMonoBehaviour
	{
		public EnemyTeamLayoutController enemyTeamLayoutController;
		public float encountEffectSecond = 1f;

		private EnemyMonsterTeam enemyTeam;
		private EnemyTeamBattleEffectController enemyTeamBattleEffectController;
		private EnemyBattleMonster selectedNormalTarget;

		/// <summary>
		/// Each call replaces the team and clears the chosen target, so no target carries over
		/// between waves.
		/// </summary>
		public void Initialize(List<EnemyBattleMonster> enemies)
		{
			enemyTeam = new EnemyMonsterTeam(enemies);
			selectedNormalTarget = null;
			enemyTeamLayoutController.Initialize(enemyTeam);
			GetEnemyMonsterControllers().ForEach(c => {
				c.onSelectNormalTarget += OnSelectNormalTarget;
				c.onRemoveNormalTarget += OnRemoveNormalTarget;
			});
			// The effect controller is reused if it is already on the object and added only the
			// first time.
			enemyTeamBattleEffectController = GetComponentOrAddComponent<EnemyTeamBattleEffectController>();
			enemyTeamBattleEffectController.Initialize(enemyTeam, GetEnemyMonsterControllers());
		}

		private void OnSelectNormalTarget(BattleMonster monster)
		{
			// Only one enemy carries the marker: the one chosen before loses it.
			GetEnemyMonsterControllers().ForEach(c => { if (c.GetMonster() != monster) c.OnRemoveNormalTargetAfter(); });
			// The cast gives null for a monster that is not an enemy, which leaves no target
			// chosen.
			selectedNormalTarget = monster as EnemyBattleMonster;
			enemyTeam.SetCurrentNormalTarget(selectedNormalTarget);
		}

		private void OnRemoveNormalTarget(BattleMonster monster)
		{
			selectedNormalTarget = null;
			enemyTeam.SetCurrentNormalTarget(null);
		}

		public IEnumerator Encount()
		{
			// Every enemy's encounter effect starts together, then a single fixed wait covers them
			// all.
			GetEnemyMonsterControllers().ForEach(c => c.DoEncountEffect());
			yield return new WaitForSeconds(encountEffectSecond);
		}

		public EnemyMonsterTeam GetEnemyTeam()
		{
			return enemyTeam;
		}

		public EnemyBattleMonster GetSelectedNormalTargetMonster()
		{
			// A dead target reads as null, so callers never aim at a fallen enemy.
			return selectedNormalTarget != null && selectedNormalTarget.IsAlive() ? selectedNormalTarget : null;
		}

		public List<EnemyMonsterController> GetEnemyMonsterControllers()
		{
			return enemyTeamLayoutController.GetEnemyMonsterControllers();
		}

		public EnemyMonsterController GetEnemyMonsterController(BattleMonster monster)
		{
			// List.Find gives null when no controller holds that monster.
			return GetEnemyMonsterControllers().Find(c => c.GetMonster() == monster);
		}

		public EnemyTeamBattleEffectController GetEffectController()
		{
			return enemyTeamBattleEffectController;
		}
	}
}
