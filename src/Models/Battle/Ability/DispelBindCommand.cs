/*
 * Removes bind statuses from the ability's targets and reports what was removed. Execute asks the
 * target object to dispel each type in the static list and collects the removed statuses. It
 * returns a detail whose change result names the acting monster and the target. CanDispel tests a
 * type against the same list.
 */
using System;
using Selririx.Moefan.Models.Battle.Status;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Ability
{
	using System.Collections.Generic;
	using System.Linq;
	using Utils.Extensions;

	/// <summary>
	/// 拘束ディスペル
	/// </summary>
	public class DispelBindCommand : AbilityCommand
	{
		//==================================================

		public DispelBindCommand()
		{
		}

		//==================================================
		//  AbilityCommand Interface

		/// <summary>
		/// Debuffリスト
		/// </summary>
		private static List<Type> debuffTarget = new List<Type>(){
			typeof(BindStatus)
		};

		public ActionDetail Execute(BattleMonsterAction action, AbilityParameter parameter)
		{
			var list = debuffTarget;

			var targets = parameter.TargetObject;

			var recoverStatus = new List<ExistentExtraStatus>();

			foreach(var type in list)
			{
				recoverStatus.AddRange( parameter.TargetObject.DispelByType(type).ToArray());
			}

			ActionDetail detail = new ActionDetail();

			detail.StatusChangeResult = new ExtraStatusChangeResult(action.Client, new List<ExtraStatusAcceptable>{targets});

			// When nothing was removed, RecoverExtraStatus is left unset on the result.
			if(recoverStatus.Count > 0)
			{
				detail.StatusChangeResult.RecoverExtraStatus = recoverStatus;
			}

			return detail;
		}

		public static bool CanDispel(Type extraStatusType)
		{
			return debuffTarget.Exists((l) => l == extraStatusType);
		}

	}

}
