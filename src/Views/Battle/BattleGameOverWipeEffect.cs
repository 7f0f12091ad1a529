/*
 * Effect step that runs the battle controller's game-over part hiding inline, then yields
 * FinalizeExecution.
 */
using System.Collections;
using Selririx.Moefan.Controllers.Battle;

namespace Selririx.Moefan.Views.Battle
{
	public class BattleGameOverWipeEffect : BaseEffect
	{
		private BattleController battleController;

		/// <summary>
		/// 各エフェクトはコンストラクタの引数で必要なオブジェクトを受け取る必要がある。
		/// </summary>
		/// <param name="battleController">Battle controller.</param>
		public BattleGameOverWipeEffect(BattleController battleController)
		{
			this.battleController = battleController;
		}

		/// <summary>
		/// 	Execute の中ではコンストラクタで受け取ったオブジェクトを使い、
		/// 	メッセージを表示したり、ボタンを押したら、NextExecution()を呼び出せばいい。
		/// 	NextExecution()を呼び出さない限り、次のエフェクトは実行されない。
		/// </summary>
		public override IEnumerator Execute()
		{
			IEnumerator enumerator = battleController.DisappearPartsForGameOver();
			// Passing up each yielded value keeps the hiding coroutine's waits, so the step ends
			// only after it completes.
			while (enumerator.MoveNext()) {
				yield return enumerator.Current;
			}

			// 最後の処理
			yield return FinalizeExecution();
		}
	}
}
