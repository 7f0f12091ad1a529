// Written from its callers (EnemyMonsterController, EnemyBattleEffectController): the enemy's life bar.
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Views;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Battle
{
	/// <summary>
	/// Drives an enemy's life bar, from 0 up to the monster's maximum life.
	/// </summary>
	public class EnemyMonsterLifePointController : SelririxMonoBehaviour
	{
		public MyLifePointBar lifePointBar;
		private EnemyBattleMonster monster;

		public void Initialize(EnemyBattleMonster monster)
		{
			this.monster = monster;
			SetCurrentLifePoint(monster.CurrentLifePoint);
		}

		public void SetCurrentLifePoint(long lifePoint)
		{
			// Each set rebuilds the bar with this value as current, within 0 and the maximum.
			lifePointBar.Initialize(lifePoint, 0, monster.MaxLifePoint);
		}

		public IEnumerator DoDamage(long lifeDamage, float second)
		{
			// The end value is worked out before the animation and floored at 0. With 30 left and
			// 50 damage, it ends at 0.
			long finished = (long)Mathf.Max(lifePointBar.currentValue - lifeDamage, 0);
			yield return lifePointBar.DoDamagedEffect(lifeDamage, second);
			lifePointBar.SetValue(finished);
		}

		public IEnumerator DoDamageEnded(float second)
		{
			// The trailing damaged gauge catches up with the bar after the hit.
			yield return lifePointBar.FollowDamagedGauge(second);
		}

		public IEnumerator DoRecoveredEffect(int recovered, float second)
		{
			// Recovery is capped at the maximum. With 90 of 100 and 20 recovered, the bar ends at
			// 100.
			long finished = (long)Mathf.Min(lifePointBar.currentValue + recovered, monster.MaxLifePoint);
			yield return lifePointBar.DoRecoveredEffect(recovered, second);
			lifePointBar.SetValue(finished);
		}
	}
}
