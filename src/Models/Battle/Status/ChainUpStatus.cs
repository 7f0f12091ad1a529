/*
 * Chain-extension status that holds an ability parameter but changes no monster parameters; Apply
 * returns its input as is, and Setting reports a fixed entry.
 */
using Selririx.Moefan.Models.Battle.Ability;
namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * チェイン延長特性.
	 */ 
	public class ChainUpStatus : ExtraStatusBase {

		/**
		 * エフェクト情報.
		 */ 
		private AbilityParameter parameter;
			
		/**
		 * コンストラクタ.
		 * <param name="parameter">エフェクト情報</param>
		 */ 
		public ChainUpStatus(AbilityParameter parameter) {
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
			// The setting is built through the attack-buff factory, the same one LifePointUpStatus
			// uses.
			return ExtraStatusSetting.CreateAttackBuff(201L, "チェイン効果時間UP");
		}
	}
}
