/*
 * Computes a heal amount from the caster's cure power and the skill's Power, then applies it to
 * the target and wraps the outcome as a recover ActionDetail.
 */
using UnityEngine;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Ability
{
	public class HealAbilityCommand : AbilityCommand
	{
	
		public HealAbilityCommand ()
		{
		}
	
		public ActionDetail Execute (BattleMonsterAction action, AbilityParameter parameter)
		{
			BattleMonster client = action.Client;
			Element attackElement = parameter.Element;
			
			var param = client.GetParameter ();
			var correction = client.ApplyExtraStatus ();
			
			var rndbase = param.CurePower / 16;
			// Adds a random spread of roughly plus or minus CurePower/16; for example, a CurePower
			// of 160 gives rndbase 10 and a shift of about -10 to 10.
			var rnd = Mathf.RoundToInt (UnityEngine.Random.Range (-rndbase, rndbase));
			// The support bonus is added after ApplyExtraStatus, so it sits in the same correction
			// as the status effects and scales the heal through it.
			correction.curePower += parameter.Bonus;	// おうえんスキル
			
			
			var healPower = correction.curePower.convert (new Rate ((int)parameter.Power).convert (param.CurePower)) + rnd;
			Debug.Log ("CurePower[{0}], rndBase[{1}], rnd[{2}], Bonus[{3}], ExCurePower[{4}], Param[{5}], final[{6}]"
				.Formats (
				param.CurePower,
				rndbase,
				rnd,
				parameter.Bonus.Value,
				correction.curePower.Value,
				parameter.Power,
				healPower));
			// Clamps the heal to at least 1, because the negative random shift can push a small
			// heal to zero or below.
			healPower = Mathf.Max(1, healPower);
			// 回復ダメージを与える。
			RecoverResult recoverResult = parameter.TargetObject.ReceiveRecover (client, new RecoverPower (healPower));
		
			// 結果に変換する。
			return ActionDetail.CreateForRecover (recoverResult, parameter);
		}
	
		public AbilityType GetAbilityType ()
		{
			return AbilityType.Heal;
		}

	}

}
