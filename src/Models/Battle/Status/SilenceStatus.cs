
/*
 * Silence status that changes no monster parameters; Apply returns its input as is, and Setting
 * reports a fixed entry through the silence factory.
 */
namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * 沈黙状態.
	 */
	public class SilenceStatus : ExtraStatusBase {

		/**
		 * コンストラクタ.
		 */
		public SilenceStatus() {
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
			return ExtraStatusSetting.CreateSilence(202L, "沈黙");
		}
	}
}
