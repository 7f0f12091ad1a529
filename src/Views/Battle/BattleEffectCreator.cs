/*
 * Builds one sequential effect that plays out a single action result in battle: an optional
 * skill-select lock, the cut-in and begin animation, a voice, then every sub-action of every
 * detail started together with staggered delays, the board chain, each target's reaction end, the
 * action end and a short pause. Effects are composed through the Seq, Sync, Exec and Wait helpers,
 * which forward to EffectUtils. Exec wraps small coroutines that act on the player team controller
 * one frame later. The player's life display is refreshed after the chain, after the action end
 * and again at the very end, so it follows changes made at each stage.
 */
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Managers.Battle;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle
{
	public class BattleEffectCreator
	{
		/// <summary>
		/// エフェクト生成器のコンストラクタ.
		/// </summary>
		public BattleEffectCreator() {
		}
		

		/// <summary>
		/// エフェクトのリストを作成して返す.
		/// </summary>
		/// <returns>エフェクトのリスト.</returns>
		public Effect Create(BattleEffectControllerContainer becc, ActionResult actionResult)
		{
			// A null or empty result still yields an empty sequence, not null, so a caller can
			// always add the returned effect.
			if (actionResult == null || actionResult.IsEmpty()) {
				return Seq();
			}

			// 一連のEffectの格納先.
			SequentialEffect effect = Seq();

			// アクションが発生する行動の所有者を取得する.
			BattleMonster actionOwner = actionResult.ActionOwner;
			// The owner is looked up once and drives the cut-in, begin, action, chain and end
			// steps, while each target is looked up per detail further down.
			BattleEffectController owner = becc.GetByBattleObject(actionOwner);
			
			// スキルの場合
			if (actionResult.Skill != null && actionOwner.IsEnemy()) {
				// While an enemy skill plays, the player's skill selection is locked. The matching
				// unlock is added near the end under the same condition, so the two conditions
				// must stay identical.
				effect.Add(Exec(DisableSkillSelect(becc)));
			}

			// スキルが発動した場合はスキルのカットインを挿入.
			if (actionResult.Skill != null && actionResult.ActionDetails.Count > 0 && !actionResult.IsAdditional) {
				// Additional actions (IsAdditional), and results with no details, skip the cut-in,
				// the begin animation and the voice.
				effect.Add(owner.CutIn(becc, actionResult));
			}

			// アクションの開始演出.
			if (actionResult.ActionDetails.Count > 0 && !actionResult.IsAdditional) {
				effect.Add(owner.ActionBegin(becc, actionResult));
			}

			// 最初のアクションの実行.
			List<Effect> effects  = new List<Effect>();

			// プレイヤーのアクション時のボイスを再生
			if (actionResult.ActionOwner.IsPlayer() && actionResult.ActionDetails.Count > 0 && !actionResult.IsAdditional) {
				// A skill with a voiceId plays that clip, and a skill without one plays nothing. A
				// plain action passes both Attack1 and Attack2 to PlayVoice.
				if (actionResult.Skill != null) {
					if (actionResult.Skill.voiceId != null) {
						long monsterImageId = actionResult.ActionOwner.Param.Monster.GetImageId();
						AudioClip audioClip = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice (monsterImageId, actionResult.Skill.voiceId, false);
						AudioManager.PlayForVoice (audioClip);
					}
				} else { 
					long monsterImageId = actionResult.ActionOwner.Param.Monster.GetImageId();
					List<VoiceType> voiceTypeList = new List<VoiceType>() {
						VoiceType.Attack1,
						VoiceType.Attack2,
					};
					SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.PlayVoice(monsterImageId, voiceTypeList);
				}
			}

			// index counts every sub-action started across all details, so each starts 0.5 s after
			// the one before. For example, a detail with damage and a status change, followed by a
			// detail with only damage, gives waits of 0, 0.5 and 1.0 s.
			int index = 0;
			float delayTime = 0.5f;
			foreach (ActionDetail detail in actionResult.ActionDetails) {
				if (detail.HasDamage()) {
					effects.Add(Seq(Wait(delayTime * index++), owner.Action(becc, detail.AbilityParameter, detail.AttackResult)));
				}
				if (detail.HasRecover()) {
					effects.Add(Seq(Wait(delayTime * index++), owner.Action(becc, detail.AbilityParameter, detail.RecoverResult)));
				}
				if (detail.HasStatusChange()) {
					effects.Add(Seq(Wait(delayTime * index++), owner.Action(becc, detail.AbilityParameter, detail.StatusChangeResult)));
				}
				if (detail.HasReplaceSkill()) {
					effects.Add(Seq(Wait(delayTime * index++), owner.Action(becc, detail.AbilityParameter, detail.ReplaceSkillResult)));
				}
				if (detail.HasRecoverRecast()) {
					effects.Add(Seq(Wait(delayTime * index++), owner.Action(becc, detail.AbilityParameter, detail.RecoverRecastResult)));
				}
			}
			// Sync runs all the delayed actions together, so this step lasts until the latest one
			// ends rather than the sum of their lengths.
			effect.Add(Sync(effects.ToArray()));

			// プレイヤーの体力を更新.
			effect.Add(Exec(UpdatePlayerLifePoint(becc)));

			// アクションに伴うボードの変化.
			effect.Add(owner.Chain(actionResult));

			// 対象のリアクションの終了.
			foreach (ActionDetail detail in actionResult.ActionDetails) {
				// Reaction ends run one after another, per detail and in the same order of result
				// kinds as the actions above.
				BattleEffectController target = becc.GetByBattleObject(detail.AbilityParameter.TargetObject);
				if (detail.HasDamage()) {
					effect.Add(target.ReactionEnd(becc, detail.AbilityParameter, detail.AttackResult));
				}
				if (detail.HasRecover()) {
					effect.Add(target.ReactionEnd(becc, detail.AbilityParameter, detail.RecoverResult));
				}
				if (detail.HasStatusChange()) {
					effect.Add(target.ReactionEnd(becc, detail.AbilityParameter, detail.StatusChangeResult));
				}
				if (detail.HasReplaceSkill()) {
					effect.Add(target.ReactionEnd(becc, detail.AbilityParameter, detail.ReplaceSkillResult));
				}
				if (detail.HasRecoverRecast()) {
					effect.Add(target.ReactionEnd(becc, detail.AbilityParameter, detail.RecoverRecastResult));
				}
			}
			effect.Add(owner.ActionEnd(becc, actionResult));

			// プレイヤーの体力を更新.
			effect.Add(Exec(UpdatePlayerLifePoint(becc)));

			// 少しだけ時間を取る.
			effect.Add(Wait(0.2f));
			
			// スキルの場合
			if (actionResult.Skill != null && actionOwner.IsEnemy()) {
				effect.Add(Exec(EnableSkillSelect(becc)));
			}

			// プレイヤーの体力を更新.
			effect.Add(Exec(UpdatePlayerLifePoint(becc)));

			return effect;
		}

		/// <summary>
		/// Each helper coroutine yields one frame before acting, so its change happens on the frame
		/// after its Exec effect starts.
		/// </summary>
		IEnumerator DisableSkillSelect(BattleEffectControllerContainer becc) {
			yield return null;
			becc.GetPlayerTeamController().DisableSkillSelect();
		}

		IEnumerator EnableSkillSelect(BattleEffectControllerContainer becc) {
			yield return null;
			becc.GetPlayerTeamController().EnableSkillSelect();
		}

		IEnumerator UpdatePlayerLifePoint(BattleEffectControllerContainer becc) {
			yield return null;
			// Copies the team model's LifePoint into the life point display controller.
			long life = becc.GetPlayerTeamController().GetPlayerTeam().LifePoint;
			becc.GetPlayerTeamController().GetPlayerTeamLifePointController().SetCurrentLifePoint(life);
		}
		
		/// <summary>
		/// These wrappers only forward to EffectUtils so that Create reads as a compact
		/// composition.
		/// </summary>
		SequentialEffect Seq() {
			return EffectUtils.Seq();
		}

		Effect Exec(IEnumerator action) {
			return EffectUtils.Exec(action);
		}

		Effect Seq(params Effect[] effects) {
			return EffectUtils.Seq(effects);
		}

		Effect Sync(params Effect[] effects) {
			return EffectUtils.Sync(effects);
		}

		Effect Wait(float second) {
			return EffectUtils.Wait(second);
		}
	}
}
