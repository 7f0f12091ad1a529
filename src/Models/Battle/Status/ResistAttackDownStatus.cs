/*
 * Resist status against attack-down: Setting reports a fixed resist entry, and ResistType names
 * AttackDownStatus as the one type it blocks.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * 攻撃力ダウンレジストアビリティを使用したブロックモンスターに付与するステータス.
	 */ 
	public class ResistAttackDownStatus : ResistExtraStatusBase {

		/**
		 * コンストラクタ.
		 */
		public ResistAttackDownStatus() {
		}
		

		/**
		 * 付与されるステータス情報を取得する.
		 */ 
		public override ExtraStatusSetting Setting() {
			return ExtraStatusSetting.CreateResist(12L, "攻撃力DOWN無効");
		}


		/**
		 * レジストするステータスを返す.
		 * <returns>
		 */ 
		public override List<Type> ResistType() {
			// A fresh list is made per call, so callers may change it without side effects.
			var resistType = new List<Type>();
			resistType.Add(typeof(AttackDownStatus));
			return resistType;
		}
	}
}
