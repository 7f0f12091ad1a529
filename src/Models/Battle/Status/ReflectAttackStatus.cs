/*
 * Physical-damage reflection status: the reflect rate lives in ReflectStatusBase, Apply returns
 * the correction unchanged, and Setting reports a fixed resist-style entry.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Status {
	public class ReflectAttackStatus : ReflectStatusBase {
		public ReflectAttackStatus(int power) : base(power) {
		}
		/**
		 * パラメータ補正を行う.
		 */
		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection) {
			return monsterParameterCorrection;
		}

		/**
		 * 付与されるステータス情報を取得する.
		 */
		public override ExtraStatusSetting Setting() {
			return ExtraStatusSetting.CreateResist(17L, "物理攻撃ダメージ反射効果");
		}
	}
}
