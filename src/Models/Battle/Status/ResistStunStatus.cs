/*
 * Resist status against stun: Setting reports a fixed resist entry, and ResistType names
 * StunStatus as the one type it blocks.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * スタンレジストアビリティを使用したブロックモンスターに付与するステータス.
	 */ 
	public class ResistStunStatus : ResistExtraStatusBase {

		/**
		 * コンストラクタ.
		 */
		public ResistStunStatus() {
		}
		

		/**
		 * 付与されるステータス情報を取得する.
		 */ 
		public override ExtraStatusSetting Setting() {
			return ExtraStatusSetting.CreateResist(10L, "スタン無効");
		}


		/**
		 * レジストするステータスを返す.
		 * <returns>
		 */ 
		public override List<Type> ResistType() {
			// A fresh list is built each call, so changing it affects no other caller.
			var resistType = new List<Type>();
			resistType.Add(typeof(StunStatus));
			return resistType;
		}
	}
}
