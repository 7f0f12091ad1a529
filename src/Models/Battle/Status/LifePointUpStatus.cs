/*
 * Max-life-up status: Apply adds its rate to the life-point part of a parameter correction, and
 * Setting reports a fixed attack-buff style entry.
 */
using Selririx.Moefan.Utils;
namespace Selririx.Moefan.Models.Battle.Status {
	public class LifePointUpStatus : ExtraStatusBase {

		/**
		 * 倍率.
		 */
		private Rate rate;

		/**
		 * コンストラクタ.
		 * <param name="rate">倍率</param>
		 */
		public LifePointUpStatus(int rate) {
			this.rate = new Rate(rate);
		}

		/**
		 * パラメータ補正を行う.
		 */
		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection) {
			// A fresh correction holds only this bonus, and it is added to the incoming one with
			// the + operator, so the combined result is returned rather than the passed-in object.
			MonsterParameterCorrection bonus = new MonsterParameterCorrection();
			bonus.lifePoint += rate;
			return bonus + monsterParameterCorrection;
		}


		/**
		 * 付与されるステータス情報を取得する.
		 */
		public override ExtraStatusSetting Setting() {
			return ExtraStatusSetting.CreateAttackBuff(1L, "最大体力UP");
		}
	}
}
