
/*
 * Invincibility status whose weak attack type is fixed to Magic; the damage limit passes straight
 * to MightyBarrier, and Setting reports a fixed resist entry.
 */
namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * 魔法攻撃無敵アビリティを使用したブロックモンスターに付与するステータス.
	 */ 
	public class ResistAttackExcludeMagicDamageStatus : MightyBarrier {


		/**
		 * コンストラクタ.
		 * <param name="limitOfInvincible">無敵状態となる上限値</param>
		 */ 
		public ResistAttackExcludeMagicDamageStatus(int limitOfInvincible) : base(AttackType.Magic, limitOfInvincible) {
			
		}

		/**
		 * 付与されるステータス情報を取得する.
		 */ 
		public override ExtraStatusSetting Setting() {
			return ExtraStatusSetting.CreateResist(21L, "魔法攻撃一定値以上有効");
		}
	}
}
