/*
 * Abstract base for resist statuses: Apply leaves parameters unchanged, and ResistType lists the
 * status types to block, which subclasses override.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle.Status {
	/**
	 * レジストアビリティを使用したブロックモンスターに付与するステータス.
	 */
	public abstract class ResistExtraStatusBase : ExtraStatusBase {
			
		/**
		 * コンストラクタ.
		 */ 
		protected ResistExtraStatusBase() {
		}

		/**
		 * パラメータ補正を行う.
		 */ 
		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection) {
			// 補正しない.
			return monsterParameterCorrection;
		}

		/**
		 * レジストするステータスを返す.
		 * <returns>
		 */ 
		public virtual List<Type> ResistType() {
			// The default is an empty list, meaning nothing is resisted; a new one is returned
			// each call.
			return new List<Type>();
		}
	}
}
