/*
 * Effect step that starts a normal wave. It shows the wave banner, plays the WaveStart voice for
 * the player team's monsters and runs the enemy encounter animation. Only then does it show the
 * monster action UI and finish. Unlike the boss version, it has no warning jingle, no field change
 * and no one-second pause.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Managers.Battle;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle
{
	public class WaveStartEffect : BaseEffect
	{
		private BattleWaveController battleWaveController;
		private EnemyTeamController enemyTeamController;
		private MonsterActionManager monsterActionManager;
		private PlayerMonsterTeam playerTeam;

		/// <summary>
		/// 各エフェクトはコンストラクタの引数で必要なオブジェクトを受け取る必要がある。
		/// </summary>
		/// <param name="battleWaveController"></param>
		public WaveStartEffect(BattleWaveController battleWaveController, PlayerMonsterTeam playerTeam, EnemyTeamController enemyTeamController, MonsterActionManager monsterActionManager)
		{
			this.battleWaveController = battleWaveController;
			this.playerTeam = playerTeam;
			this.enemyTeamController = enemyTeamController;
			this.monsterActionManager = monsterActionManager;
		}

		/// <summary>
		/// 	Execute の中ではコンストラクタで受け取ったオブジェクトを使い、
		/// 	メッセージを表示したり、ボタンを押したら、NextExecution()を呼び出せばいい。
		/// 	NextExecution()を呼び出さない限り、次のエフェクトは実行されない。
		/// </summary>
		public override IEnumerator Execute()
		{
			IEnumerator enumerator1 = battleWaveController.Show();
			while (enumerator1.MoveNext()) {
				yield return enumerator1.Current;
			}

			// Each player monster's image id is mapped through Wrap, and the ids are passed as one
			// collection to PlayMultiMonsterVoice.
			var ids = playerTeam.GetMonsters().Map(l => l.Param.Monster.GetImageId().Wrap());
			// The voice call is not yielded, so the encounter starts at once while it plays.
			SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.PlayMultiMonsterVoice(ids, Managers.VoiceType.WaveStart);

			IEnumerator enumerator3 = enemyTeamController.Encount();
			while (enumerator3.MoveNext()) {
				yield return enumerator3.Current;
			}

			// The action UI appears only after the encounter has finished.
			monsterActionManager.Show();

			// 最後の処理
			yield return FinalizeExecution();
		}
	}
}
