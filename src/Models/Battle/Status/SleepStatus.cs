
/*
 * Sleep status that changes no monster parameters; its Setting is made through the stun factory,
 * as PoisonStatus's is, with a fixed id and label.
 */
namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * 睡眠状態.
	 */
	public class SleepStatus : ExtraStatusBase {

		/**
		 * コンストラクタ.
		 */
		public SleepStatus() {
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
			return ExtraStatusSetting.CreateStun(204L, "睡眠");
		}
	}
}
