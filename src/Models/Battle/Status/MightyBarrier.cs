
/*
 * Abstract invincibility status that stores the attack type that still gets through and a damage
 * limit, and exposes both through getters. Subclasses fix the attack type and supply Setting,
 * while Apply changes no parameters.
 */
namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * 無敵アビリティを使用したブロックモンスターに付与するステータス.
	 */
	public abstract class MightyBarrier : ExtraStatusBase {

		/**
		 * 無敵状態にならない攻撃タイプ.
		 */ 
		private AttackType weakAttackType;

		/**
		 * 無敵状態となるダメージの上限値.
		 */
		private int limitOfInvincible;

		/**
		 * コンストラクタ.
		 * <param name="limitOfInvincible">無敵状態となる上限値</param>
		 */
		public MightyBarrier(AttackType weakAttackType, int limitOfInvincible) {
			this.weakAttackType = weakAttackType;
			// Neither value is checked; ResistAttackStatus passes a limit of 0.
			this.limitOfInvincible = limitOfInvincible;
		}

		/**
		 * 無敵状態にならない攻撃タイプを取得する.
		 */ 
		public AttackType GetWeakAttackType() {
			return weakAttackType;
		}

		/**
		 * 無敵状態となる上限値を取得する.
		 * <returns>
		 */ 
		public int GetLimitOfInvincible() {
			return limitOfInvincible;
		}

		/**
		 * パラメータ補正を行う.
		 */ 
		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection) {
			// 補正しない.
			return monsterParameterCorrection;
		}
	}
}
