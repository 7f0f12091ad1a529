/*
 * Broad resist status whose ResistType lists seven types: attack-down, speed-down,
 * cure-power-down, bind, poison, sleep and silence. Setting reports a fixed resist entry.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * 状態異常レジストアビリティを使用したブロックモンスターに付与するステータス.
	 */ 
	public class ResistDebuffStatus : ResistExtraStatusBase {
		
		/**
		 * コンストラクタ.
		 */
		public ResistDebuffStatus() {
		}
	
		/**
		 * 付与されるステータス情報を取得する.
		 */ 
		public override ExtraStatusSetting Setting() {
			return ExtraStatusSetting.CreateResist(9L, "状態異常無効");
		}

		/**
		 * レジストするステータスを返す.
		 * <returns>
		 */
		public override List<Type> ResistType() {
			// A fresh list is built each call; StunStatus is not among its entries, so this status
			// alone does not block stun.
			var resistType = new List<Type>();
			resistType.Add(typeof(AttackDownStatus));
			resistType.Add(typeof(ActiveSpeedDownStatus));
			resistType.Add(typeof(CurePowerDownStatus));
			resistType.Add(typeof(BindStatus));
			resistType.Add(typeof(PoisonStatus));
			resistType.Add(typeof(SleepStatus));
			resistType.Add(typeof(SilenceStatus));
			return resistType;
		}
	}
}
