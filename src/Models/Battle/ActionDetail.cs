/*
 * Holds the outcome of one ability execution. Each static Create method fills exactly one result
 * property plus AbilityParameter and leaves the rest null. The Has methods test those properties
 * for null, so callers use them to tell which kind of effect a detail carries.
 */
using UnityEngine;
using Selririx.Moefan.Models.Battle.Ability;

namespace Selririx.Moefan.Models.Battle
{
	public class ActionDetail
	{
		public ActionDetail ()
		{
		}
		
		/// <summary>
		/// スキル能力パラメータ
		/// </summary>
		public AbilityParameter AbilityParameter { get; set; }
		
		/// <summary>
		/// スキルによって回復が発生している場合、回復情報を返す。
		/// </summary>
		/// <value>
		/// The recover result.
		/// </value>
		public RecoverResult RecoverResult { get; set; }
		
		/// <summary>
		/// スキルによってダメージが発生している場合、ダメージを返す。
		/// ダメージとは攻撃・キュアによるダメージ等。
		/// </summary>
		/// <value>
		/// The attack result.
		/// </value>
		public AttackResult AttackResult { get; set; }
		
		/// <summary>
		/// 追加効果情報
		/// </summary>
		public ExtraStatusChangeResult StatusChangeResult { get; set; }

		/// <summary>
		/// リプレイスのスキル情報;
		/// </summary>
		/// <value>
		/// The replace skill result.
		/// </value>
		public ReplaceSkillResult ReplaceSkillResult { get; set; }

		/// <summary>
		/// リキャスト回復情報。
		/// </summary>
		public RecoverRecastResult RecoverRecastResult { get; set; }
		
		/// <summary>
		/// Checks HasDamage first so that a detail without an attack result returns false instead
		/// of dereferencing a null AttackResult; any single reflected damage entry makes the result
		/// true.
		/// </summary>
		public bool HasReflect ()
		{
			if (HasDamage ()) {
				return AttackResult.DamageDetails.Exists (m => m.IsReflect);
			} else {
				return false;
			}
		}


		/// <summary>
		/// Only the object's presence is checked, so an AttackResult with an empty DamageDetails
		/// list still counts as damage.
		/// </summary>
		public bool HasDamage ()
		{
			return AttackResult != null;
		}

		public bool HasRecover ()
		{
			return RecoverResult != null;
		}
		
		public bool HasStatusChange ()
		{
			return StatusChangeResult != null;
		}

		public bool HasReplaceSkill ()
		{
			return ReplaceSkillResult != null;
		}

		public bool HasRecoverRecast ()
		{
			return RecoverRecastResult != null; 
		}

		/// <summary>
		/// The factories differ only in which result property they set; code that builds an
		/// ActionDetail with new, as DispelStunCommand does, sets AbilityParameter itself or leaves
		/// it null.
		/// </summary>
		public static ActionDetail CreateForAttack (AttackResult attackResult, AbilityParameter abilityParameter)
		{
			var result = new ActionDetail ();
			result.AttackResult = attackResult;
			result.AbilityParameter = abilityParameter;
			return result;
		}
		
		public static ActionDetail CreateForRecover (RecoverResult recoverResult, AbilityParameter abilityParameter)
		{
			var result = new ActionDetail ();
			result.RecoverResult = recoverResult;
			result.AbilityParameter = abilityParameter;
			return result;
		}
 	
		public static ActionDetail CreateForExtraStatusChange (ExtraStatusChangeResult r, AbilityParameter abilityParameter)
		{
			var result = new ActionDetail ();
			result.StatusChangeResult = r;
			result.AbilityParameter = abilityParameter;
			return result;
		}

		public static ActionDetail CreateForReplaceSkill (ReplaceSkillResult r, AbilityParameter abilityParameter)
		{
			var result = new ActionDetail ();
			result.ReplaceSkillResult = r;
			result.AbilityParameter = abilityParameter;
			return result;
		}

		public static ActionDetail CreateForRecoverRecast(RecoverRecastResult recoverRecastResult, AbilityParameter abilityParameter)
		{
			var result = new ActionDetail ();
			result.RecoverRecastResult = recoverRecastResult;
			result.AbilityParameter = abilityParameter;
			return result;
		}
	}


	
}
