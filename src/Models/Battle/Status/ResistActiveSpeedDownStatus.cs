/*
 * Resist status against action-speed-down: Setting reports a fixed resist entry, and ResistType
 * names ActiveSpeedDownStatus as the one type it blocks.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * 行動速度ダウンレジストアビリティを使用したブロックモンスターに付与するステータス.
	 */ 
	public class ResistActiveSpeedDownStatus : ResistExtraStatusBase {

		/**
		 * コンストラクタ.
		 */
		public ResistActiveSpeedDownStatus() {
		}

		/**
		 * 付与されるステータス情報を取得する.
		 */ 
		public override ExtraStatusSetting Setting() {
			return ExtraStatusSetting.CreateResist(14L, "行動速度DOWN無効");
		}


		/**
		 * レジストするステータスを返す.
		 * <returns>
		 */ 
		public override List<Type> ResistType() {
			// A new list is built on every call, so a caller changing it does not affect later
			// results.
			var resistType = new List<Type>();
			resistType.Add(typeof(ActiveSpeedDownStatus));
			return resistType;
		}
	}
}
