/*
 * Carries out one monster's battle action and collects what happened into an ActionResult. Execute
 * sends each action to an empty result, a skill run or a normal attack. SkillAction first resolves
 * a target for every skill parameter, then runs each parameter's ability command actionCount
 * times, picking a new target on repeats of random-target skills. AttackAction picks a single
 * target and repeats a plain or fixed-damage attack as many times as the attacker's corrected
 * attack count. After each ability result, any reflected damage registers a callback on the action
 * that later turns into reflect attacks.
 */
using System;
using System.Collections.Generic;
using UniRx;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle
{
	public class BattleMonsterActionExecutor
	{
		public BattleMonsterActionExecutor ()
		{
		}
		
		/// <summary>
		/// The checks run in this order: an empty action first, then the ability-to-act check, then
		/// skill before normal attack.
		/// </summary>
		public ActionResult Execute (BattleMonsterAction action)
		{
			if (action.IsEmpty()) {
				// An empty action gives a result with no client at all, unlike the can't-act case
				// below.
				return ActionResult.CreateEmpty (null, action);
			}
			
			// An action flagged IsThroughValidate skips the CanAction check and runs even when the
			// client could not act otherwise.
			if (!action.IsThroughValidate && !action.Client.CanAction()) {
				return ActionResult.CreateEmpty (action.Client, action);
			}
			
			if (action.IsUseSkill ()) {
				return SkillAction (action);
			}
			
			return AttackAction (action);
		}
		
		private ActionResult SkillAction (BattleMonsterAction action)
		{
			ActionResult actionResult = ActionResult.Create (action.Client, action);
			
			// The recast is reset before any target is resolved, so it still resets when no
			// parameter finds a target and the result ends up with no details.
			action.BattleSkill.ResetRecast ();
			
			var skillParameters			= action.BattleSkill.Skill.skillParameters;
			// Each entry holds the ability command, the resolved target, the parameter and the
			// target kind, which GetTarget may have changed from the parameter's own kind (for
			// example Self becomes SelfTeam for a player).
			var abilitiyApply			= new List<Tuple<AbilityCommand, BattleObject, SkillParameter, SkillParameter.Target>> ();
			
			foreach (var skillParam in skillParameters) {
				var ability				= skillParam.GetAbility ();
				var abilityCommand		= AbilityCommandCreator.Create (ability);
				var target				= skillParam.GetTarget ();
				
				var targetObject		= GetTarget (action, skillParam, ability, target);
				// A parameter whose target resolves to null is dropped here and never runs, not
				// even once.
				if (targetObject != null) {
					abilitiyApply.Add (new Tuple<AbilityCommand, BattleObject, SkillParameter, SkillParameter.Target> (abilityCommand, targetObject.Item1, skillParam, targetObject.Item2));
				}
			}
			
			// Holds the target of the previous repetition, passed to GetTarget as prev so random
			// retargeting can fall back to it. It is declared outside the outer loop, so it also
			// carries over from one skill parameter to the next.
			BattleObject middleTarget	= null;
			
			foreach (var ap in abilitiyApply) {
				var abilityCommand		= ap.Item1;
				var target				= ap.Item2;
				var skillParameter		= ap.Item3;
				var skillTarget			= ap.Item4;
				
				//行動回数分処理を回す
				var actionCount			= skillParameter.actionCount;
				// An actionCount of zero is treated as one, so every kept parameter runs at least
				// once; an actionCount of 3 runs it three times.
				if (actionCount == 0) {
					actionCount = 1;
				}
				for (var i = 0; i < actionCount; i++) {
					// The first repetition uses the target resolved up front; only later
					// repetitions of random-target skills draw again.
					if (i > 0 && skillParameter.IsTargetRandom ()) {
						target			= (GetTarget (action, skillParameter, skillParameter.GetAbility (), skillTarget, middleTarget)).Item1;
					}
					
					var targetObjects	= new List<BattleObject> ();
					
					// SelfOtherMembers expands the team into its living members except the client,
					// matched by Id.
					if (skillTarget == SkillParameter.Target.SelfOtherMembers) {
						if (target is PlayerMonsterTeam) {
							var targets			= (target as PlayerMonsterTeam).GetMonsters ().Filter (l => l.IsAlive ()).Filter (l => l.Id () != action.Client.Id ());
							targetObjects.AddRange (targets.Map (l => (BattleObject)l));
						} else if (target is EnemyMonsterTeam) {
							var targets			= (target as EnemyMonsterTeam).GetMonsters ().Filter (l => l.IsAlive ()).Filter (l => l.Id () != action.Client.Id ());
							targetObjects.AddRange (targets.Map (l => (BattleObject)l));
						}
					} else if (skillTarget == SkillParameter.Target.OtherTeam) {
						if (target != null && target.IsAlive ()) {
							targetObjects.Add (target);
						}
					} else {
						// Any other kind uses the target as it is, which may be null; null entries
						// are skipped in the loop below.
						targetObjects.Add (target);
					}
					
					foreach (var targetObj in targetObjects) {
						if (targetObj != null) {
							// Each target object gets its own ability parameter, built from the
							// same skill parameter.
							var actionParam	= AbilityParameters.CreateFromSkillParameter (action.Client, action.BattleSkill, skillParameter, targetObj, skillTarget);
							//追撃ボーナス
							if (action.UseChainSkill ()) {
								var isChainInitiation	= action.BattleSkill.Skill.isChainInitiation;
								var type				= AbilityTypes.GetAbilityType (skillParameter.GetAbility ());
								var bonusOpt			= action.ChainSkill.GetChainBonus (type, isChainInitiation);
								
								if (bonusOpt.IsDefined ()) {
									actionParam.Bonus	= bonusOpt.Get ();
								}
							}
							
							var result		= abilityCommand.Execute (action, actionParam);
							
							if (result != null) {
								result.AbilityParameter = actionParam;
								actionResult.AddActionDetail (result);
								// Reflect handling receives the resolved target, which for
								// SelfOtherMembers is the team and not the member that was hit.
								ExecuteAfterActionProcess (action, result, target);
							}
						}
					}
					
					// Records the target after every repetition, including the unchanged one from
					// the first pass.
					middleTarget = target;
				}
			}
			
			return actionResult;
		}
		
		private ActionResult AttackAction (BattleMonsterAction action)
		{
			var actionResult					= ActionResult.Create (action.Client, action);
			
			BattleObject target					= null;
			// The target is chosen in this order: an explicit target, then, for a player attacker,
			// the enemy team's current normal target, then, for an enemy attacker, the whole
			// opposing team. Any other client type throws.
			if (action.ExistsTarget ()) {
				target							= action.Target;
			} else if (action.Client is PlayerBattleMonster) {
				target							= (action.OtherTeam as EnemyMonsterTeam).GetCurrentNormalTarget ();
			} else if (action.Client is EnemyBattleMonster) {
				target							= action.OtherTeam;
			} else {
				throw new InvalidOperationException ("AttackAction target not found.");
			}
			
			AbilityCommand abilityCommand		= null;
			AbilityParameter abilityParameter	= null;
			
			// A fixed-damage attack uses the FixedAttack command with the value from
			// GetFixedDamage. Both kinds of attack carry the attacker's own element.
			if (action.IsFixedDamage) {
				abilityCommand					= AbilityCommandCreator.Create (SkillParameter.Ability.FixedAttack);
				abilityParameter				= AbilityParameters.CreateForReflectAttack (action.Client, action.Client.Param.Element, target, action.GetFixedDamage ());
			} else {
				abilityCommand					= AbilityCommandCreator.Create (SkillParameter.Ability.Attack);
				abilityParameter				= AbilityParameters.CreateForAttack (action.Client, action.Client.Param.Element, target);
			}
			
			//攻撃回数分行動を作る
			var attacker						= action.Client;
			var baseParameter					= attacker.GetParameter ();
			// The extra-status correction is applied on top of the base parameters, so buffs and
			// debuffs can change the attack count.
			var correction						= attacker.ApplyExtraStatus ();
			var currentParameter				= correction.Apply (baseParameter);
			// AttackCount is raised to at least 1 before AddAttackCount is added: AttackCount 0
			// with AddAttackCount 1 gives max(0,1)+1 = 2 hits, and AttackCount 3 with
			// AddAttackCount 0 gives 3.
			var attackCount						= Math.Max (currentParameter.AttackCount, 1) + currentParameter.AddAttackCount;
			// The same command and parameter object are reused for every hit.
			for (var i = 0; i < attackCount; i++) {
				var result						= abilityCommand.Execute (action, abilityParameter);
				
				if (result != null) {
					result.AbilityParameter		= abilityParameter;
					actionResult.AddActionDetail (result);
					ExecuteAfterActionProcess (action, result, target);
				}
			}
			
			return actionResult;
		}
		
		private void ExecuteAfterActionProcess (BattleMonsterAction action, ActionDetail result, BattleObject currentTarget)
		{
			AddReflectAction (action, result, currentTarget);
		}
		
		private void AddReflectAction (BattleMonsterAction action, ActionDetail result, BattleObject currentTarget)
		{
			// Nothing is reflected right away. The callback is stored on the action and runs after
			// the action, returning new reflect attacks built from the captured result and target.
			if (result.HasReflect ()) {
				action.AddOnActionAfter((ActionResult actioResult) => {
					var actions				= new List<BattleMonsterAction> ();
					// Against a single monster, only the first reflecting damage detail counts and
					// the target reflects its final damage. Against an enemy team, each reflecting
					// detail makes its own reflect attack from the monster in that detail. Any
					// other target yields an empty list.
					if (currentTarget is BattleMonster) {
						var monsterTarget	= currentTarget as BattleMonster;
						var first			= result.AttackResult.DamageDetails.Find (a => a.IsReflect);
						var damage			= first.FinalDamage;
						actions.Add (monsterTarget.ReflectDamageAttack (damage));
					} else if (currentTarget is EnemyMonsterTeam) {
						result.AttackResult.DamageDetails.ForEach (r => {
							if (r.IsReflect) {
								actions.Add ((r.Target as BattleMonster).ReflectDamageAttack (r.FinalDamage));
							}
						});
					}
					return actions;
				});
			}
		}
		
		/// <summary>
		/// Turns a skill's target kind into a concrete battle object and the kind actually used, or
		/// null when nothing can be targeted. The kind may change: Self on the player side becomes
		/// SelfTeam, and Other against a player team becomes OtherTeam. prev is only used as a
		/// fallback by the random kinds.
		/// </summary>
		private Tuple<BattleObject, SkillParameter.Target> GetTarget (BattleMonsterAction action, SkillParameter skillParameter, SkillParameter.Ability ability, SkillParameter.Target target, BattleObject prev = null)
		{
			switch (target) {
			case SkillParameter.Target.Self:
				// A player's Self skill applies to the whole own team, except Bind and CureRecast,
				// which stay on the client alone.
				if (action.Client.IsPlayer () && ability != SkillParameter.Ability.Bind && ability != SkillParameter.Ability.CureRecast) {
					return new Tuple<BattleObject, SkillParameter.Target> (action.SelfTeam, SkillParameter.Target.SelfTeam);
				}
				return new Tuple<BattleObject, SkillParameter.Target> (action.Client, target);
			case SkillParameter.Target.Other:
				// An explicit living target comes first. Against an enemy team the current normal
				// target is used only while the team is alive, otherwise the result is null.
				if (action.ExistsTarget () && action.Target.IsAlive ()) {
					return new Tuple<BattleObject, SkillParameter.Target> (action.Target, target);
				} else if (action.OtherTeam is EnemyMonsterTeam) {
					var otherTeam		= action.OtherTeam as EnemyMonsterTeam;
					if (otherTeam.IsAlive ()) {
						return new Tuple<BattleObject, SkillParameter.Target> (otherTeam.GetCurrentNormalTarget (), target);
					}
					return null;
				} else if (action.OtherTeam is PlayerMonsterTeam) {
					return new Tuple<BattleObject, SkillParameter.Target> (action.OtherTeam, SkillParameter.Target.OtherTeam);
				}
				return null;
			case SkillParameter.Target.SelfTeam:
			case SkillParameter.Target.SelfOtherMembers:
				return new Tuple<BattleObject, SkillParameter.Target> (action.SelfTeam, target);
			case SkillParameter.Target.OtherTeam:
				return new Tuple<BattleObject, SkillParameter.Target> (action.OtherTeam, target);
			// Enemy side: a random living member, else prev, else the team's current normal
			// target. Player side: the pick is filtered, then falls back to any living member.
			case SkillParameter.Target.SelfRandom:
				if (action.SelfTeam is EnemyMonsterTeam) {
					var self			= action.SelfTeam as EnemyMonsterTeam;
					var fighters		= self.GetMonsters ().Filter (l => l.IsAlive ());
					if (fighters.Count > 0) {
						// The int overload of UnityEngine.Random.Range excludes its maximum, so
						// with 4 living members rnd is 0 to 3.
						var rnd				= UnityEngine.Random.Range (0, fighters.Count);
						return new Tuple<BattleObject, SkillParameter.Target> (fighters[rnd], target);
					} else if (prev != null) {
						return new Tuple<BattleObject, SkillParameter.Target> (prev, target);
					}
					return new Tuple<BattleObject, SkillParameter.Target> (self.GetCurrentNormalTarget (), target);
				} else if (action.SelfTeam is PlayerMonsterTeam) {
					var self			= action.SelfTeam as PlayerMonsterTeam;
					var fighters		= self.GetMonsters ().Filter (l => l.IsAlive ());
					// CureRecast keeps members of the skill's element, or all of them for
					// Element.All, and Bind keeps members not yet bound. If the filter leaves
					// nobody, the pick is redrawn from all living members without the filter.
					if (ability == SkillParameter.Ability.CureRecast) {
						fighters		= fighters.Filter (l => skillParameter.GetElement() == Element.All || l.Param.Element == skillParameter.GetElement());
					} else if (ability == SkillParameter.Ability.Bind) {
						fighters		= fighters.Filter (l => !l.IsBind());
					}
					if (fighters.Count > 0) {
						var rnd				= UnityEngine.Random.Range (0, fighters.Count);
						return new Tuple<BattleObject, SkillParameter.Target> (fighters [rnd], target);
					}
					fighters				= self.GetMonsters ().Filter (l => l.IsAlive ());
					var targetRnd			= UnityEngine.Random.Range (0, fighters.Count);
					return new Tuple<BattleObject, SkillParameter.Target> (fighters [targetRnd], target);
				}
				return null;
			// Works like SelfRandom but leaves the client out of the first pick. The player-side
			// fallback draws from all living members again, client included.
			case SkillParameter.Target.SelfTeamRandomES:
				if (action.SelfTeam is EnemyMonsterTeam) {
					var self			= action.SelfTeam as EnemyMonsterTeam;
					var fighters		= self.GetMonsters ().Filter (l => l.IsAlive () && action.Client.Id () != l.Id ());
					if (fighters.Count > 0) {
						var rnd				= UnityEngine.Random.Range (0, fighters.Count);
						return new Tuple<BattleObject, SkillParameter.Target> (fighters[rnd], target);
					} else if (prev != null) {
						return new Tuple<BattleObject, SkillParameter.Target> (prev, target);
					}
					return new Tuple<BattleObject, SkillParameter.Target> (self.GetCurrentNormalTarget (), target);
				} else if (action.SelfTeam is PlayerMonsterTeam) {
					var self			= action.SelfTeam as PlayerMonsterTeam;
					var fighters		= self.GetMonsters ().Filter (l => l.IsAlive () && action.Client.Id () != l.Id ());
					if (ability == SkillParameter.Ability.CureRecast) {
						fighters			= fighters.Filter (l => skillParameter.GetElement() == Element.All || l.Param.Element == skillParameter.GetElement());
					} else if (ability == SkillParameter.Ability.Bind) {
						fighters		= fighters.Filter (l => !l.IsBind());
					}
					if (fighters.Count > 0) {
						var rnd				= UnityEngine.Random.Range (0, fighters.Count);
						return new Tuple<BattleObject, SkillParameter.Target> (fighters [rnd], target);
					}
					fighters			= self.GetMonsters ().Filter (l => l.IsAlive ());
					var targetRnd		= UnityEngine.Random.Range (0, fighters.Count);
					return new Tuple<BattleObject, SkillParameter.Target> (fighters [targetRnd], target);
				}
				return null;
			// Works like SelfRandom on the opposing team. The player side also falls back to prev
			// once no member is alive.
			case SkillParameter.Target.OtherRandom:
				if (action.OtherTeam is EnemyMonsterTeam) {
					var other			= action.OtherTeam as EnemyMonsterTeam;
					var fighters		= other.GetMonsters ().Filter (l => l.IsAlive ());
					if (fighters.Count > 0) {
						var rnd				= UnityEngine.Random.Range (0, fighters.Count);
						return new Tuple<BattleObject, SkillParameter.Target> (fighters[rnd], target);
					} else if (prev != null) {
						return new Tuple<BattleObject, SkillParameter.Target> (prev, target);
					}
					return new Tuple<BattleObject, SkillParameter.Target> (other.GetCurrentNormalTarget (), target);
				} else if (action.OtherTeam is PlayerMonsterTeam) {
					var other			= action.OtherTeam as PlayerMonsterTeam;
					var fighters		= other.GetMonsters ().Filter (l => l.IsAlive ());
					if (ability == SkillParameter.Ability.CureRecast) {
						fighters			= fighters.Filter (l => skillParameter.GetElement() == Element.All || l.Param.Element == skillParameter.GetElement());
					} else if (ability == SkillParameter.Ability.Bind) {
						fighters		= fighters.Filter (l => !l.IsBind());
					}
					if (fighters.Count > 0) {
						var rnd				= UnityEngine.Random.Range (0, fighters.Count);
						return new Tuple<BattleObject, SkillParameter.Target> (fighters [rnd], target);
					}
					fighters			= other.GetMonsters ().Filter (l => l.IsAlive ());
					if (fighters.Count == 0 && prev != null) {
						return new Tuple<BattleObject, SkillParameter.Target> (prev, target);
					}
					var targetRnd		= UnityEngine.Random.Range (0, fighters.Count);
					return new Tuple<BattleObject, SkillParameter.Target> (fighters [targetRnd], target);
				}
				return null;
			}

			// Kinds with no case here give null, so SkillAction drops their parameters.
			return null;
		}
	}
}
