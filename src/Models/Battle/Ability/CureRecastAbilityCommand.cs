/*
 * Restores skill recast on the ability's targets by the int-truncated Power and reports the
 * change. Execute returns null when no target was affected, so callers must handle a null detail.
 */
using System;

using Status = Selririx.Moefan.Models.Battle.Status;
using Utils = Selririx.Moefan.Utils;

using DateTime = System.DateTime;
using GameObject = UnityEngine.GameObject;

namespace Selririx.Moefan.Models.Battle.Ability
{
	/// <summary>
	/// リキャスト回復アビリティ
	/// </summary>
	public class CureRecastAbilityCommand : AbilityCommand
	{
		public CureRecastAbilityCommand()
		{
		}

		//--------------------------------------------------
		//  AbilityCommand Interface

		public ActionDetail Execute(BattleMonsterAction action, AbilityParameter parameter)
		{
			// action must be non-null here, because its Client is passed as the source.
			var result = parameter.TargetObject.ReceiveRecoverRecast(action.Client, (int)parameter.Power, parameter.Element);

			if(result.Targets.Count > 0)
			{
				return ActionDetail.CreateForRecoverRecast(result, parameter);
			}
			return null;
		}

		public AbilityType GetAbilityType()
		{
			return AbilityType.CureRecast;
		}
	}

}
