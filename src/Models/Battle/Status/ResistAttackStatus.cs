
/*
 * Invincibility status without constructor arguments: MightyBarrier receives AttackType.Magic and
 * a limit of 0, and Setting reports a fixed resist entry.
 */
namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * 攻撃無敵アビリティを使用したブロックモンスターに付与するステータス.
	 */ 
	public class ResistAttackStatus : MightyBarrier {

		/**
		 * コンストラクタ.
		 */
		public ResistAttackStatus() : base(AttackType.Magic, 0) {
			
		}

		/**
		 * 付与されるステータス情報を取得する.
		 */ 
		public override ExtraStatusSetting Setting() {
			return ExtraStatusSetting.CreateResist(22L, "物理攻撃無効");
		}

	}
}
