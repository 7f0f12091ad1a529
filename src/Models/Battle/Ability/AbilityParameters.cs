/*
 * Builds AbilityParameter values for battle: from a skill parameter, for a normal attack, for a
 * reflected attack, or as a copy. The skill-parameter path derives the effect name through
 * CreateSkillEffectPattern, which picks a string from whether the caster is a PlayerBattleMonster,
 * what kind of target is hit, the ability type and the skill's effectPattern code; a null result
 * means no effect name.
 */
using System;

using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Ability {
	public class AbilityParameters {

        /// <summary>
        /// Field-by-field copy into a new instance; values are assigned as they are, with no deeper
        /// copying.
        /// </summary>
        public static AbilityParameter Copy(AbilityParameter parameter)
        {
            var clone = new AbilityParameter();
            clone.Ability = parameter.Ability;
            clone.Element = parameter.Element;
            clone.Duration = parameter.Duration;
            clone.Power = parameter.Power;
            clone.EffectPattern = parameter.EffectPattern;
            clone.Target = parameter.Target;
            clone.TargetObject = parameter.TargetObject;
            clone.IsDefenseThrough = parameter.IsDefenseThrough;
            clone.Bonus = parameter.Bonus;
            clone.ParentBattleSkill = parameter.ParentBattleSkill;
            clone.OriginalSkillParameter = parameter.OriginalSkillParameter;
            return clone;
        }

        public static AbilityParameter CreateFromSkillParameter(BattleObject client, BattleSkill battleSkill, SkillParameter param, BattleObject targetObject)
        {
            // The target side defaults to the one stored in the skill parameter; the other
            // overload lets a caller override it.
            return CreateFromSkillParameter(client, battleSkill, param, targetObject, param.GetTarget());
        }

		public static AbilityParameter CreateFromSkillParameter(BattleObject client, BattleSkill battleSkill, SkillParameter param, BattleObject targetObject, SkillParameter.Target target) {
			var parameter = new AbilityParameter();
			parameter.Ability = param.GetAbility();
			parameter.Element = param.GetElement();
			parameter.Duration = param.duration;
			parameter.Power = param.power;
            parameter.EffectPattern = CreateSkillEffectPattern(client, param, targetObject);
			parameter.Target = target;
			parameter.TargetObject = targetObject;
            parameter.IsDefenseThrough = param.isDefenseThrough;
            // The three creating factories each start with a new Rate as bonus.
            parameter.Bonus = new Rate();
			parameter.ParentBattleSkill = battleSkill;
            parameter.OriginalSkillParameter = param;
			return parameter;
		}

		/// <summary>
		/// A normal attack: zero power and duration, effect name from the attacker, and no parent
		/// skill or original parameter, which stay null.
		/// </summary>
		public static AbilityParameter CreateForAttack(BattleObject client, Element element, BattleObject targetObject) {
			var parameter = new AbilityParameter();
			parameter.Ability = SkillParameter.Ability.Attack;
            parameter.Element = element;
			parameter.Duration = 0;
			parameter.Power = 0;
            parameter.EffectPattern = client.GetNormalAttackEffectPattern();
			parameter.Target = SkillParameter.Target.Other;
			parameter.TargetObject = targetObject;
			parameter.IsDefenseThrough = false;
			parameter.Bonus = new Rate();
			return parameter;
		}

		/// <summary>
		/// The reflected damage is carried as Power under FixedAttackByReflect; parent skill and
		/// original parameter stay null as for a normal attack.
		/// </summary>
		public static AbilityParameter CreateForReflectAttack(BattleObject client, Element element, BattleObject targetObject, long damage) {
			var parameter = new AbilityParameter();
            parameter.Ability = SkillParameter.Ability.FixedAttackByReflect;
			parameter.Element = element;
			parameter.Duration = 0;
			parameter.Power = damage;
			parameter.IsDefenseThrough = true;
            parameter.EffectPattern = client.GetNormalAttackEffectPattern();
            parameter.Target = SkillParameter.Target.Other;
            parameter.TargetObject = targetObject;
			parameter.IsDefenseThrough = false;
			parameter.Bonus = new Rate();
			return parameter;
		}

        private static string CreateSkillEffectPattern(BattleObject client, SkillParameter param, BattleObject targetObject) {
            
            var ability = param.GetAbility();
            var abilityType = AbilityTypes.GetAbilityType(ability);

            if (client is PlayerBattleMonster) {
                // This letter is the second part of names like p2e: it is e when the target is an
                // enemy team or enemy monster, else p.
                string attackerType = "p";
                if (targetObject is EnemyMonsterTeam || targetObject is EnemyBattleMonster) {
                    attackerType = "e";
                }
                // Effect level from the skill's effectPattern: S gives 1, L 2, SS 3, any other
                // string keeps 1, and null gives 2 only against an enemy team.
                string effectLevel = "1";
                if (param.effectPattern == null) {
                    if (targetObject is EnemyMonsterTeam) {
                        effectLevel = "2";
                    }
                } else if (param.effectPattern == "S" ) {
                    effectLevel = "1";
                } else if (param.effectPattern == "L") {
                    effectLevel = "2";
                } else if (param.effectPattern == "SS") {
                    effectLevel = "3";
                }
                switch (abilityType) {
                    case AbilityType.Attack: {
                        var element = param.GetElement().ToString().ToLower();
                        var elementName = "skill_{0}{1}".Formats(element, effectLevel);
                        // Against a non-enemy target the name is attack_effect_enemy whatever the
                        // element, or null when effectPattern is None.
                        if (attackerType == "p") {
                            if (param.effectPattern == "None") {
                                return null;
                            }
                            return "attack_effect_enemy";
                        } else if (ability == SkillParameter.Ability.Attack) {
                            // E.g. a basic Attack on an enemy team with null effectPattern gets
                            // level 2, giving p2e_pskill_ followed by the lower-cased element name
                            // and 2.
                            return "p2{0}_pskill_{1}".Formats(attackerType, "{0}{1}".Formats(element, effectLevel));
                        } else if (ability == SkillParameter.Ability.FixedAttack || ability == SkillParameter.Ability.RatioAttack) {
                            // Fixed and ratio attacks ignore the element: SS against an enemy
                            // gives p2e_fixed3.
                            return "p2{0}_fixed{1}".Formats(attackerType, effectLevel);
                        }
                        // Other attack abilities use skill_ plus element and level, e.g.
                        // p2e_skill_ then the element and 1 for an S pattern.
                        return "p2{0}_{1}".Formats(attackerType, elementName);
                    }
                    case AbilityType.Buff:
                    case AbilityType.None: {
                        // None as effectPattern and ReplaceSkill show no effect.
                        if (param.effectPattern == "None") {
                            return null;
                        }
                        if (ability == SkillParameter.Ability.ReplaceSkill) {
                            return null;
                        }
                        // AttackUp and SpeedUp share the attack-buff name and every other buff
                        // uses the defense one, prefixed p2p_ on allies and e2e_ on enemies.
                        bool isAttackParAmeterUp = ability == SkillParameter.Ability.AttackUp || ability == SkillParameter.Ability.SpeedUp;
                        string abilityName = "buff_defense";
                        if (isAttackParAmeterUp) {
                            abilityName = "buff_attack";
                        }
                        if (attackerType == "p") {
                            return "p2p_{0}".Formats(abilityName);
                        } else {
                            return "e2e_{0}".Formats(abilityName);
                        }
                    }
                    case AbilityType.Heal: {
                        // Heal and the dispel cases don't check for None; of these, only the buff
                        // dispel appends the level.
                        return "p2p_heal";
                        }
                    case AbilityType.DispelBuff: {
                        return "p2e_dispel_buff" + effectLevel;
                        }
                    case AbilityType.DispelDebuff:
                    case AbilityType.CureRecast: {
                        return "p2p_dispel_debuff";
                        }
                    case AbilityType.Debuff: {
                        // AddAbility shows nothing; poison, silence and stun have their own names,
                        // and only poison takes the level.
                        if (ability == SkillParameter.Ability.AddAbility) {
                            return null;
                        }
                        if (ability == SkillParameter.Ability.Poison) {
                            return "p2e_poison" + effectLevel;
                        }
                        if (ability == SkillParameter.Ability.Silence) {
                            return "p2e_silent";
                        }
                        if (ability == SkillParameter.Ability.Stun) {
                            return "p2e_stun";
                        }
                        bool isAttackParAmeterUp = ability == SkillParameter.Ability.AttackDown || ability == SkillParameter.Ability.SpeedDown;
                        string abilityName = "debuff_defense";
                        if (isAttackParAmeterUp) {
                            abilityName = "debuff_attack";
                        }
                        // The prefix is e2p_ on a non-enemy target and p2e_ on an enemy one.
                        if (attackerType == "p") {
                            return "e2p_{0}".Formats(abilityName);
                        } else {
                            return "p2e_{0}".Formats(abilityName);
                        }
                    }
                    default: {
                            return null;
                        }
                }
            }
            else {                
                // Any caster that is not a PlayerBattleMonster takes this branch, with names that
                // don't depend on the target apart from heal's level.
                switch (abilityType) {
                    case AbilityType.Attack : {
                        if (param.effectPattern == "None") {
                            return null;
                        }
                        return "e2p_skill1";
                    }
                    case AbilityType.Heal : {
                        string effectLevel = "1";
                        // Same level rules as above, except that SS is not recognized here and
                        // keeps 1.
                        if ( param.effectPattern == null ) {
                            if ( targetObject is EnemyMonsterTeam ) {
                                effectLevel = "2";
                            }
                        } else if ( param.effectPattern == "S" ) {
                            effectLevel = "1";
                        } else if ( param.effectPattern == "L" ) {
                            effectLevel = "2";
                        }
                        return "e2e_heal" +  effectLevel;
                    }
                    case AbilityType.DispelBuff : {
                        // The dispels reuse the attack debuff and buff names rather than names of
                        // their own.
                        return "e2p_debuff_attack";
                    }
                    case AbilityType.DispelDebuff: 
                    case AbilityType.CureRecast : {
                        return "e2e_buff_attack";
                    }
                    case AbilityType.Buff: 
                    case AbilityType.None: {
                        if (param.effectPattern == "None") {
                            return null;
                        }
                        // Barrier and the two reflect abilities have their own names; None still
                        // suppresses the effect first.
                        if (ability == SkillParameter.Ability.Barrier) {
                            return "e2e_block";
                        }
                        if (ability == SkillParameter.Ability.ReflectAttack || ability == SkillParameter.Ability.ReflectCurePowerAttack) {
                            return "e2e_buff_reflect";
                        }
                        bool isAttackParAmeterUp = ability == SkillParameter.Ability.AttackUp || ability == SkillParameter.Ability.SpeedUp;
                        string abilityName = "buff_defense";
                        if (isAttackParAmeterUp) {
                            abilityName = "buff_attack";
                        }
                        return "e2e_{0}".Formats(abilityName);
                    }
                    case AbilityType.Debuff: {
                        // Only Poison is special-cased and no level is added; Silence, Stun and
                        // AddAbility get e2p_debuff_defense.
                        if (ability == SkillParameter.Ability.Poison) {
                            return "e2p_poison";
                        }
                        bool isAttackParAmeterUp = ability == SkillParameter.Ability.AttackDown || ability == SkillParameter.Ability.SpeedDown;
                        string abilityName = "debuff_defense";
                        if (isAttackParAmeterUp) {
                            abilityName = "debuff_attack";
                        }
                        return "e2p_{0}".Formats(abilityName);
                    }
                    // Ability types not listed give null.
                    default: {
                            return null;
                        }
                }
            }
        }
	}
}
