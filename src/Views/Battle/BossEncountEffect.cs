/*
 * Effect step for a boss wave. It plays a warning jingle, shows the wave banner while the field
 * changes to the boss field in parallel, and starts the battle BGM. It then runs the enemy team's
 * encounter, waits one second and shows the monster action UI before finishing. Each stage runs to
 * completion before the next, except the field change.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Managers.Battle;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle
{
	public class BossEncountEffect : BaseEffect
	{
		private BattleWaveController battleWaveController;
		private EnemyTeamController enemyTeamController;
		private MonsterActionManager monsterActionManager;
		private FieldController fieldController;

		/// <summary>
		/// 各エフェクトはコンストラクタの引数で必要なオブジェクトを受け取る必要がある。
		/// </summary>
		/// <param name="battleWaveController"></param>
		public BossEncountEffect(BattleWaveController battleWaveController, EnemyTeamController enemyTeamController, MonsterActionManager monsterActionManager, FieldController fieldController)
		{
			this.battleWaveController = battleWaveController;
			this.enemyTeamController = enemyTeamController;
			this.monsterActionManager = monsterActionManager;
			this.fieldController = fieldController;
		}

		/// <summary>
		/// 	Execute の中ではコンストラクタで受け取ったオブジェクトを使い、
		/// 	メッセージを表示したり、ボタンを押したら、NextExecution()を呼び出せばいい。
		/// 	NextExecution()を呼び出さない限り、次のエフェクトは実行されない。
		/// </summary>
		public override IEnumerator Execute()
		{
			// WARNING!!!
			AudioClip warningSE = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.BattleWarning);
			AudioManager.PlayForJingle(warningSE);

			IEnumerator enumerator1 = battleWaveController.Show();
			// The field change is started as its own coroutine with 8f, so it runs alongside the
			// banner and is never awaited before FinalizeExecution.
			StartCoroutine(fieldController.ChangeBossField(8f));
			while (enumerator1.MoveNext()) {
				yield return enumerator1.Current;
			}
			// The BGM starts only once the banner has finished, after the warning jingle.
			battleWaveController.PlayBattleBGM();

			IEnumerator enumerator2 = enemyTeamController.Encount();
			while (enumerator2.MoveNext()) {
				yield return enumerator2.Current;
			}

			// One second passes between the end of the encounter and the action UI appearing.
			yield return new WaitForSeconds(1f);

			monsterActionManager.Show();

			// 最後の処理
			yield return FinalizeExecution();
		}
	}
}
