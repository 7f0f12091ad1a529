/*
 * Poison status that carries an ability parameter, exposed through GetParam. It leaves monster
 * parameters unchanged, reports its entry through the stun factory, and narrows the base duplicate
 * check using the parameter's defense-through flag.
 */
using Selririx.Moefan.Models.Battle.Ability;

namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * 毒状態.
	 */ 
	public class PoisonStatus : ExtraStatusBase {

		/**
		 * エフェクト情報.
		 */ 
		private AbilityParameter parameter;

		/**
		 * コンストラクタ.
		 * <param name="parameter">エフェクト情報</param>
		 */ 
		public PoisonStatus(AbilityParameter parameter) {
			this.parameter = parameter;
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
			return ExtraStatusSetting.CreateStun(203L, "毒");
		}

		/**
		 * エフェクト情報を取得する.
		 * <returns>エフェクト情報</returns>
		 */
		public AbilityParameter GetParam() {
			return parameter;
		}

		/**
		 * 同一のステータスか判定する.
		 */
		public override bool IsDuplicate(ExtraStatus extraStatus) {
			// The flag matters only after the base check has already found a duplicate: two
			// poisons whose parameters differ in IsDefenseThrough are then not duplicates. Both
			// parameters must be non-null at that point.
			var isDuplicate = base.IsDuplicate(extraStatus);
			if (isDuplicate) {
				var poisonStatus = extraStatus as PoisonStatus;
				return GetParam().IsDefenseThrough == poisonStatus.GetParam().IsDefenseThrough;
			}
			return false;
		}
	}
}
