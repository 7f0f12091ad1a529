/*
 * Resist status against bind: Setting reports a fixed resist entry, and ResistType names
 * BindStatus as the one type it blocks.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * バインドレジストアビリティを使用したブロックモンスターに付与するステータス.
	 */ 
	public class ResistBindStatus : ResistExtraStatusBase {

		/**
		 * コンストラクタ.
		 */
		public ResistBindStatus() {
		}
		

		/**
		 * 付与されるステータス情報を取得する.
		 */ 
		public override ExtraStatusSetting Setting() {
			return ExtraStatusSetting.CreateResist(9L, "バインド無効");
		}

		/**
		 * レジストするステータスを返す.
		 * <returns>
		 */ 
		public override List<Type> ResistType() {
			// A fresh list is built each call, so changing it affects no other caller.
			var resistType = new List<Type>();
			resistType.Add(typeof(BindStatus));
			return resistType;
		}
	}
}
