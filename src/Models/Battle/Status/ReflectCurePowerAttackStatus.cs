/*
 * Magic-damage reflection status: the reflect rate is held by ReflectStatusBase, Apply returns the
 * correction unchanged, and Setting reports a fixed resist-style entry.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Status {
	public class ReflectCurePowerAttackStatus : ReflectStatusBase {
		public ReflectCurePowerAttackStatus(int power) : base(power) {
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
			return ExtraStatusSetting.CreateResist(18L, "魔法攻撃ダメージ反射効果");
		}
	}
}
