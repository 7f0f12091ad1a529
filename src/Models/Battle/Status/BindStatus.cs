
/*
 * Bind status: Apply passes the correction through untouched and Setting reports a fixed bind
 * entry, so having it on a monster is its whole effect.
 */
namespace Selririx.Moefan.Models.Battle.Status {
	public class BindStatus : ExtraStatusBase {
		/**
		 * コンストラクタ.
		 */
		public BindStatus() {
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
			return ExtraStatusSetting.CreateBind(205L, "行動不能");
		}
	}
}
