/*
 * Turns a player monster's battle results into effects: a cut-in with a voice chosen by skill
 * slot, chain counters, an enlarged attack mugshot, life-point and recast updates, and status and
 * resist displays. Most overrides return an Effect built from EffectUtils (Seq, Sync or Exec
 * wrapping a coroutine), so the caller decides when it plays. The damage voice for a bind is the
 * exception: it plays as soon as that Reaction is called. Initialize must run first, since most
 * methods read the controllers, prefabs and monster position stored there. OnDoEffectAfter ends an
 * action and OnReactionAfter ends each ReactionEnd sequence, so buff and debuff visuals are
 * refreshed after every step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Status;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Views.Battle;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerBattleEffectController : BattleEffectController
	{
		/// <summary>
		/// Delay before the enlarged attack mugshot appears; while it stays at 0, EnlargeMugShot
		/// skips the wait.
		/// </summary>
		float enlargeMugShotBeforeTime = 0f;
		PlayerBattleMonster monster = null;
		PlayerMonsterController playerMonsterControlller = null;
		PlayerMonsterMugShotController playerMonsterMugShotController = null;
		PlayerMonsterSkillIndicatorController playerMonsterSkillIndicatorController = null;
		MonsterSkillEffectController monsterSkillEffectController = null;
	    GameObject playerMonsterAttackPosePrefab = null;
		GameObject chainStartEffectPrefab = null;
		GameObject chainCountEffectPrefab = null;
		Canvas overlayEffectCanvas = null;
		/// <summary>
		/// Layout of the monster's battle image, used by CutIn to place and size the large sprite.
		/// </summary>
		MonsterPosition monsterPosition = null;

		public void Initialize(PlayerBattleMonster monster, PlayerMonsterController playerMonsterControlller, PlayerMonsterMugShotController playerMonsterMugShotController, PlayerMonsterSkillIndicatorController playerMonsterSkillIndicatorController, MonsterSkillEffectController monsterSkillEffectController, GameObject playerMonsterAttackPosePrefab, GameObject chainStartEffectPrefab, GameObject chainCountEffectPrefab, Canvas overlayEffectCanvas)
		{
			this.monster = monster;
			this.playerMonsterControlller = playerMonsterControlller;
			this.playerMonsterMugShotController = playerMonsterMugShotController;
			this.playerMonsterSkillIndicatorController = playerMonsterSkillIndicatorController;
			this.monsterSkillEffectController = monsterSkillEffectController;
            this.playerMonsterAttackPosePrefab = playerMonsterAttackPosePrefab;
			this.chainStartEffectPrefab = chainStartEffectPrefab;
			this.chainCountEffectPrefab = chainCountEffectPrefab;
            this.overlayEffectCanvas = overlayEffectCanvas;
			// Loaded here by battle image id, so CutIn can read the large image's centre and size
			// without loading it again.
			monsterPosition = BattleResourceManager.Instance.LoadMonsterPosition(monster.Param.Monster.GetBattleImageId());
		}

		public override Effect CutIn(BattleEffectControllerContainer becc, ActionResult actionResult)
		{
			var sprite = MonsterResourceManager.Instance.ReadBattleImage(monster.Param.Monster.GetBattleImageId());
			// Stays null when the action has no skill, so the cut-in then runs without a voice.
			AudioClip voice = null;
			if (actionResult.Skill != null) {
				// Find is used only for its side effect: index starts at 1 and grows once for each
				// non-matching skill before the match, so it ends as the 1-based slot of the used
				// skill. For example, a match in the third slot leaves index at 3, which selects
				// Skill3.
				int index = 1;
				monster.Skills.Find(s => {
					if (s.Skill != actionResult.Skill) {
						index++;
						return false;
					} else {
						return true;
					}
				});
				// Any index other than 2 or 3, including no match, falls back to Skill1. The
				// chosen type selects the voice passed to the cut-in.
				VoiceType voiceType = VoiceType.Skill1;
				if (index == 2) {
					voiceType = VoiceType.Skill2;
				} else if (index == 3) {
					voiceType = VoiceType.Skill3;
				}
				voice = MonsterResourceManager.Instance.ReadVoice(monster.Param.Monster.GetImageId(), voiceType);
			}
			return EffectUtils.Exec(monsterSkillEffectController.DoCutIn(actionResult.Skill, voice, monster.Param.Element, sprite, monsterPosition.Large().MiddleCenter(), monsterPosition.Large().Size()));
		}

		public override Effect Chain(ActionResult actionResult)
		{
			// Only chain skills produce a chain effect: chain 1 shows the start effect and any
			// higher count shows the counter. Zero or below, an empty ActionDetails, or a
			// non-chain action all return an empty sequence.
			if (actionResult.Action.UseChainSkill()) {
				int chain = actionResult.Action.ChainSkill.GetChain();
				if (actionResult.ActionDetails.IsEmpty()) {
                    return EffectUtils.Seq();
				} else {
					if (chain == 1) {
						return EffectUtils.Exec(ChainStartEffect());
					} else if (chain > 1) {
						return EffectUtils.Exec(ChainCountEffect(chain));
					}
				}
			}
            return EffectUtils.Seq();
		}

		public override Effect ActionBegin(BattleEffectControllerContainer becc, ActionResult actionResult)
		{
            return EffectUtils.Sync(
				EffectUtils.Exec(EnlargeMugShotAttack())
            );
        }

		public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
		{
            // True when at least one damage detail was critical. It is passed to DoEffect with a
            // callback that invokes Reaction, with the same attack result, on the controller it
            // receives.
            var isCritical =
                attackResult.DamageDetails.Exists(l => l.IsCritical);
			return EffectUtils.Exec(
				DoEffect(becc, abilityParameter, l => l.Reaction(becc, abilityParameter, attackResult), isCritical)
			);
		}

		public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
		{
			return EffectUtils.Exec(
				DoEffect(becc, abilityParameter, t => t.Reaction(becc, abilityParameter, recoverResult))
            );
		}

		public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
		{
			return EffectUtils.Exec(
				DoEffect(becc, abilityParameter, t => t.Reaction(becc, abilityParameter, extraStatusChangeResult))
            );
		}

		public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ReplaceSkillResult replaceSkillResult)
		{
            // Skill replacement has no DoEffect step. It only swaps the indicator from Before to
            // After, and the matching Reaction returns an empty sequence.
            return EffectUtils.Seq(
				EffectUtils.Exec(playerMonsterSkillIndicatorController.ReplaceSkill(replaceSkillResult.Before, replaceSkillResult.After))
			);
		}

		public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverRecastResult recoverRecastResult)
		{
			return EffectUtils.Exec(
				DoEffect(becc, abilityParameter, t => t.Reaction(becc, abilityParameter, recoverRecastResult))
			);
		}

		public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
		{
			// Attack and recovery reactions share one step, which refreshes the displayed team
			// life point from the team model.
			var result = EffectUtils.Sync();
            result.Add(EffectUtils.Exec(
				AdjustLifePoint(becc)
			));
			return result;
		}

		public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
		{
			var result = EffectUtils.Sync();
            result.Add(EffectUtils.Exec(
				AdjustLifePoint(becc)
			));
			return result;
		}

		IEnumerator AdjustLifePoint(BattleEffectControllerContainer becc)
		{
			// Reads the team's LifePoint only after one frame has passed, not at the moment the
			// coroutine starts.
			yield return null;
			becc.GetPlayerTeamController().GetPlayerTeamLifePointController().SetCurrentLifePoint(becc.GetPlayerTeamController().GetPlayerTeam().LifePoint);
		}


		public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
		{		
			// Applies only while the monster is bound. The damage voice plays here, when the
			// effect is built, and only if this result's status is a BindStatus. ShowBind runs for
			// any extra-status result on a bound monster, and an unbound monster gets an empty
			// sequence.
			if (monster.IsBind()) {
				if (extraStatusChangeResult.ExtraStatus != null && extraStatusChangeResult.ExtraStatus.ExtraStatus is BindStatus) {
					AudioManager.PlayForVoice(MonsterResourceManager.Instance.ReadVoice(playerMonsterControlller.GetMonster().Param.Monster.GetImageId(), VoiceType.DamageMedium));
				}
				return EffectUtils.Exec(playerMonsterControlller.ShowBind());
			} else {
                return EffectUtils.Seq();
			}
		}
			
		public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ReplaceSkillResult replaceSkillResult)
		{
            return EffectUtils.Seq();
		}

		public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverRecastResult recoverRecastResult)
		{
			var messages = new List<string>();
			// Formats the monster's name into the message, which is shown for 0.5 seconds.
			messages.Add("{0}のスキルの再使用ターンが回復".Formats(monster.GetName()));

            // Seq keeps the order: the message step runs first, then the recast is recovered.
            return EffectUtils.Seq(
				EffectUtils.Exec(becc.GetBattleInformationController().Show(messages, 0.5f)),
				EffectUtils.Exec(SendChangeSkillRecast())
			);
		}

		IEnumerator SendChangeSkillRecast()
		{
			// After one frame, calls RecoverRecast(0) on each of the monster's skills; an empty
			// skill list changes nothing.
			yield return null;
			monster.Skills.ForEach(l => { l.RecoverRecast(0); } );
		}

		public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
		{
            return EffectUtils.Seq(
				EffectUtils.Exec(OnReactionAfter(becc))
			);
		}

		public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
		{
            return EffectUtils.Seq(
				EffectUtils.Exec(OnReactionAfter(becc))
			);
		}

		public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
		{
			SequentialEffect result_effect = EffectUtils.Seq();

			Effect informationEffect = ShowExtraStatusInformation(becc, extraStatusChangeResult);

			// 耐性がある場合は耐性演出
			if (extraStatusChangeResult.IsResist(monster)) 
			{
				result_effect.Add(EffectUtils.Exec(ShowResistEffect(becc)));
				result_effect.Add(informationEffect);

			} else {
				result_effect.Add(informationEffect);
			}
	
			result_effect.Add(EffectUtils.Exec(OnReactionAfter(becc)));
			return result_effect;
		}
		
		IEnumerator ShowResistEffect(BattleEffectControllerContainer becc)
		{
			var resistEffect = CreateEffect(becc, this, "p2p_resist1");
			// The enumerator is stepped by hand and each yielded value is forwarded, so the
			// caller's coroutine waits as long as the effect setting runs.
			IEnumerator unused = EffectFromBattleEffectSetting(resistEffect, EffectUtils.Seq(), false);
			while(unused.MoveNext()) {
				yield return unused.Current;
			}
		}

		public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ReplaceSkillResult replaceSkillResult)
		{
            return EffectUtils.Seq(
				EffectUtils.Exec(OnReactionAfter(becc))
			);
		}

		public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverRecastResult recoverRecastResult)
		{
            return EffectUtils.Seq(
				EffectUtils.Exec(OnReactionAfter(becc))
			);
		}

        public override Effect ActionEnd(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
			SequentialEffect result = EffectUtils.Seq();
			result.Add(EffectUtils.Exec(OnDoEffectAfter(becc, actionResult)));
			return result;
        }

		IEnumerator ChainStartEffect()
		{
            // Both chain effects play the same sound and attach the new instance under the overlay
            // canvas without waiting, so the coroutine ends in its first step.
            AudioManager.PlayForSE(SEKey.BoaSE1);
			overlayEffectCanvas.gameObject.AppendChild(UnityEngine.Object.Instantiate(chainStartEffectPrefab));
			yield break;
		}

		IEnumerator ChainCountEffect(int count)
		{
			var obj = UnityEngine.Object.Instantiate(chainCountEffectPrefab);
			var controller = obj.GetComponent<ChainCountEffectController>();
			// The count is given to the instance before it is attached to the canvas.
			controller.Initialize(count);
			AudioManager.PlayForSE(SEKey.BoaSE1);
			overlayEffectCanvas.gameObject.AppendChild(obj);
			yield break;
		}

        IEnumerator EnlargeMugShotAttack()
        {
			// Uses the battle attack icon image, not the battle image that CutIn reads.
			var icon = MonsterResourceManager.Instance.ReadBattleAttackIconImage(monster.Param.Monster.GetBattleImageId());
			var unused = EnlargeMugShot(icon);
			while(unused.MoveNext()) { yield return unused.Current; }
		}

		IEnumerator EnlargeMugShot(Sprite sprite)
		{
			if (enlargeMugShotBeforeTime > 0) {
				yield return new WaitForSeconds(enlargeMugShotBeforeTime);
			}

			// カットインエフェクト生成
			GameObject effect = InstantiateAsChild(playerMonsterAttackPosePrefab);
			// The pose is parented to the mugshot's parent with its local values kept, then moved
			// to the mugshot's world position. SetAsLastSibling makes it the last child, so it
			// draws over its UI siblings, the mugshot included.
			effect.transform.SetParent(playerMonsterMugShotController.transform.parent.transform, false);
			effect.transform.position = playerMonsterMugShotController.transform.position;
			effect.transform.SetAsLastSibling();
			
			PlayerMonsterAttackPoseController controller = effect.GetComponent<PlayerMonsterAttackPoseController>();
			IEnumerator unused = controller.Enlarge(sprite);
			while(unused.MoveNext()) {
				yield return unused.Current;
			}

			// Destroyed only after Enlarge has finished, so each action creates and removes its
			// own pose object.
			GameObject.Destroy(effect);
		}
			
		public IEnumerator ResetMugShot()
		{
			var unused = playerMonsterMugShotController.ResetMonsterIcon();
			while(unused.MoveNext()) { yield return unused.Current; }
		}

		public IEnumerator OnDoEffectAfter(BattleEffectControllerContainer bcc, ActionResult actionResult)
		{
			// シャント演出を消す
			if (actionResult.Skill != null) {
				playerMonsterSkillIndicatorController.ChantOffLamp(actionResult.Skill);
			}

			// 強化・弱体の再反映
			bcc.GetPlayerTeamBattleEffectController().OnMayChangeStatus();

			// リセット
			var unused = ResetMugShot();
			while(unused.MoveNext()) { yield return unused.Current; }
			yield return new WaitForEndOfFrame();
		}

		public IEnumerator OnReactionAfter(BattleEffectControllerContainer bcc)
		{
			// 強化・弱体の再反映
			bcc.GetPlayerTeamBattleEffectController().OnMayChangeStatus();

			// Yields once after the refresh, so this step takes one frame.
			yield return null;
		}

		public PlayerBattleMonster GetPlayerBattleMonster()
		{
			return monster;
		}
	}
}
