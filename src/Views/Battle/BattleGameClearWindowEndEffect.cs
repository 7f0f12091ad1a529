/*
 * Effect step that plays the game-clear window's logo disappear animation and then yields
 * FinalizeExecution to end the step.
 */
using System.Collections;
using Selririx.Moefan.Controllers.Battle;

namespace Selririx.Moefan.Views.Battle
{
	public class BattleGameClearWindowEndEffect : BaseEffect
	{
		private BattleGameClearWindowController battleGameClearWindowController;

		/// <summary>
		/// 各エフェクトはコンストラクタの引数で必要なオブジェクトを受け取る必要がある。
		/// </summary>
		/// <param name="battleGameClearWindowController">Battle game clear window controller.</param>
		public BattleGameClearWindowEndEffect(BattleGameClearWindowController battleGameClearWindowController)
		{
			this.battleGameClearWindowController = battleGameClearWindowController;
		}

		/// <summary>
		/// 	Execute の中ではコンストラクタで受け取ったオブジェクトを使い、
		/// 	メッセージを表示したり、ボタンを押したら、NextExecution()を呼び出せばいい。
		/// 	NextExecution()を呼び出さない限り、次のエフェクトは実行されない。
		/// </summary>
		public override IEnumerator Execute()
		{
			IEnumerator enumerator = battleGameClearWindowController.DisappearLogo();
			// Stepping through the enumerator here, and passing up each yielded value, keeps its
			// waits and holds FinalizeExecution back until the animation has finished.
			while (enumerator.MoveNext()) {
				yield return enumerator.Current;
			}

			// 最後の処理
			yield return FinalizeExecution();
		}
	}
}
