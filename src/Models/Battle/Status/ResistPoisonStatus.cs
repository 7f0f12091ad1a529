/*
 * Resist status against poison: Setting reports a fixed resist entry, and ResistType names
 * PoisonStatus as the one type it blocks.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * 毒レジストアビリティを使用したブロックモンスターに付与するステータス.
	 */ 
	public class ResistPoisonStatus : ResistExtraStatusBase {

		/**
		 * コンストラクタ.
		 */
		public ResistPoisonStatus() {
		}

		/**
		 * 付与されるステータス情報を取得する.
		 */ 
		public override ExtraStatusSetting Setting() {
			return ExtraStatusSetting.CreateResist(15L, "毒無効");
		}


		/**
		 * レジストするステータスを返す.
		 * <returns>
		 */ 
		public override List<Type> ResistType() {
			// A fresh list is built each call, so changing it affects no other caller.
			var resistType = new List<Type>();
			resistType.Add(typeof(PoisonStatus));
			return resistType;
		}
	}
}
