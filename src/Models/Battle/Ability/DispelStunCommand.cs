/*
 * Removes stun from a skill's single target and reports what was removed. Execute dispels each
 * status type in the static debuffTarget list and collects the removed statuses. It wraps them in
 * an ExtraStatusChangeResult whose client is the acting monster. CanDispel answers from the same
 * list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Selririx.Moefan.Models.Battle.Status;
using System;

namespace Selririx.Moefan.Models.Battle.Ability
{
	/// <summary>
	/// 気絶状態を解除するコマンド。
	/// </summary>
	public class DispelStunCommand : AbilityCommand
	{
	
		public DispelStunCommand ()
		{
		}
	
		public ActionDetail Execute (BattleMonsterAction action, AbilityParameter parameter)
		{
			// 解除対象にするデバフ状態
			var debuffTargetStatus = DispelStunCommand.debuffTarget;
			
			// 状態異常を解除する。
			var TargetObject = parameter.TargetObject;

			var recoverStatus = new List<ExistentExtraStatus> ();
			foreach (var t in debuffTargetStatus) {
				// Each type is dispelled separately and its removed statuses are appended, so
				// adding a type to debuffTarget extends both Execute and CanDispel.
				recoverStatus.AddRange (parameter.TargetObject.DispelByType (t).ToArray ());
			}
			// 解除結果
			var actionDetail = new ActionDetail ();
			actionDetail.StatusChangeResult
				= new ExtraStatusChangeResult (action.Client, new List<ExtraStatusAcceptable> (){ TargetObject });
			
			// 解除したものがあれば設定する。
			if (recoverStatus.Count > 0) {
				actionDetail.StatusChangeResult.RecoverExtraStatus = recoverStatus;
			}
			
			return actionDetail;
		}

		static List<System.Type> debuffTarget = new List<System.Type> () {
			typeof(StunStatus),
		};

		public static bool CanDispel (System.Type extraStatusType)
		{
			return debuffTarget.Exists(l => l == extraStatusType);
		}
	}
	
}
