/*
 * Effect step that opens the battle result window and then shows its loot area, each run to
 * completion before the next, and then yields FinalizeExecution.
 */
using System.Collections;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Models.Battle;

namespace Selririx.Moefan.Views.Battle
{
	public class BattleGameResultWindowStartEffect : BaseEffect
	{
		private BattleGameResultWindowController battleGameResultWindowController;
		/// <summary>
		/// The team is stored from the constructor, but Execute does not read it.
		/// </summary>
		private PlayerMonsterTeam monsterPlayerTeam;

		/// <summary>
		/// 各エフェクトはコンストラクタの引数で必要なオブジェクトを受け取る必要がある
		/// </summary>
		/// <param name="battleGameResultWindowController">Battle game result window controller.</param>
		/// <param name="monsterPlayerTeam">Monster player team.</param>
		public BattleGameResultWindowStartEffect(BattleGameResultWindowController battleGameResultWindowController, PlayerMonsterTeam monsterPlayerTeam)
		{
			this.battleGameResultWindowController = battleGameResultWindowController;
			this.monsterPlayerTeam = monsterPlayerTeam;
		}

		/// <summary>
		/// 	Execute の中ではコンストラクタで受け取ったオブジェクトを使い、
		/// 	メッセージを表示したり、ボタンを押したら、NextExecution()を呼び出せばいい。
		/// 	NextExecution()を呼び出さない限り、次のエフェクトは実行されない。
		/// </summary>
		public override IEnumerator Execute()
		{
			// 結果枠を表示
			IEnumerator enumerator1 = battleGameResultWindowController.Appear();
			// The window must finish appearing before the loot area starts, because the two
			// coroutines are stepped through one after the other.
			while (enumerator1.MoveNext()) {
				yield return enumerator1.Current;
			}

			// ドロップイベントの表示
			IEnumerator enumerator = battleGameResultWindowController.ShowLootArea();
			// Passing up each yielded value keeps the loot display's waits, so the step ends only
			// when it finishes.
			while (enumerator.MoveNext()) {
				yield return enumerator.Current;
			}

			// 最後の処理
			yield return FinalizeExecution();
		}
	}
}
