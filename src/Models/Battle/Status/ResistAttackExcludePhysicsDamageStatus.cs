
/*
 * Invincibility status whose weak attack type is fixed to Physics; the damage limit passes
 * straight to MightyBarrier, and Setting reports a fixed resist entry.
 */
namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * 物理攻撃無敵アビリティを使用したブロックモンスターに付与するステータス.
	 */
	public class ResistAttackExcludePhysicsDamageStatus : MightyBarrier {


		/**
		 * コンストラクタ.
		 * <param name="limitOfInvincible">無敵状態となる上限値</param>
		 */ 
		public ResistAttackExcludePhysicsDamageStatus(int limitOfInvincible) : base(AttackType.Physics, limitOfInvincible) {
			
		}

		/**
		 * 付与されるステータス情報を取得する.
		 */
		public override ExtraStatusSetting Setting() {
			return ExtraStatusSetting.CreateResist(20L, "物理攻撃一定値以上有効");
		}
	}
}
