/*
 * Resist status against silence: Setting reports a fixed resist entry, and ResistType names
 * SilenceStatus as the one type it blocks.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * 沈黙レジストアビリティを使用したブロックモンスターに付与するステータス.
	 */ 
	public class ResistSilenceStatus : ResistExtraStatusBase {

		/**
		 * コンストラクタ.
		 */
		public ResistSilenceStatus() {
		}
		

		/**
		 * 付与されるステータス情報を取得する.
		 */ 
		public override ExtraStatusSetting Setting() {
			return ExtraStatusSetting.CreateResist(16L, "沈黙無効");
		}


		/**
		 * レジストするステータスを返す.
		 * <returns>
		 */ 
		public override List<Type> ResistType() {
			// A fresh list is built each call, so changing it affects no other caller.
			var resistType = new List<Type>();
			resistType.Add(typeof(SilenceStatus));
			return resistType;
		}
	}
}
