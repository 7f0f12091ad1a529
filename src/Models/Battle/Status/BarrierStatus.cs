/*
 * Barrier status that leaves monster parameters unchanged in Apply and reports a fixed barrier
 * setting, so having it on a monster is its whole effect.
 */
namespace Selririx.Moefan.Models.Battle.Status {
	public class BarrierStatus : ExtraStatusBase {

		/**
		 * コンストラクタ.
		 */
		public BarrierStatus() {
		}

		/**
		 * パラメータ補正を行う.
		 */
		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection) {
			// 補正しない.
			return monsterParameterCorrection;
		}


		/**
		 * 付与されるステータス情報を取得する.
		 */
		public override ExtraStatusSetting Setting() {
			return ExtraStatusSetting.CreateBarrier(201L, "バリア");
		}
	}
}
