
/*
 * Stun status that changes no monster parameters; Apply returns its input as is, and Setting
 * reports a fixed entry through the stun factory.
 */
namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * スタン状態.
	 */
	public class StunStatus : ExtraStatusBase {

		/**
		 * コンストラクタ.
		 */
		public StunStatus() {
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
			return ExtraStatusSetting.CreateStun(201L, "スタン");
		}
	}
}
