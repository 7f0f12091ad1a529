/*
 * Resist status against cure-power-down: Setting reports a fixed resist entry, and ResistType
 * names CurePowerDownStatus as the one type it blocks.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * 魔法力ダウンレジストアビリティを使用したブロックモンスターに付与するステータス.
	 */ 
	public class ResistCurePowerDownStatus : ResistExtraStatusBase {

		/**
		 * コンストラクタ.
		 */
		public ResistCurePowerDownStatus() {
		}

		/**
		 * 付与されるステータス情報を取得する.
		 */ 
		public override ExtraStatusSetting Setting() {
			return ExtraStatusSetting.CreateResist(13L, "魔法力DOWN無効");
		}


		/**
		 * レジストするステータスを返す.
		 * <returns>
		 */
		public override List<Type> ResistType() {
			// A fresh list is built each call, so changing it affects no other caller.
			var resistType = new List<Type>();
			resistType.Add(typeof(CurePowerDownStatus));
			return resistType;
		}
	}
}
