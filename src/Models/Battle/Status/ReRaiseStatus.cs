/*
 * Revival status holding the revival power as a Rate built from the int passed in; Power exposes
 * it, Apply changes nothing, and Setting reports a fixed buff entry.
 */
using Selririx.Moefan.Utils;
namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * 復活アビリティを所持しているブロックモンスターにつけるステータス.
	 */ 
	public class ReRaiseStatus : ExtraStatusBase {

		/**
		 * 復活アビリティの威力.
		 */ 
		private Rate power;

		/// <summary>
		/// The raw power value is taken without a range check.
		/// </summary>
		public ReRaiseStatus(int power) {
			this.power = new Rate(power);
		}

		/**
		 * 復活アビリティの威力を取得する.
		 */ 
		public Rate Power {
			get {
				return power;
			}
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
			return ExtraStatusSetting.CreateBuff(19L, "復活");
		}
	}
}
