/*
 * Skill data comes in two forms: Skill keeps the server values as received, and UserSkill is built
 * from one Skill at a chosen level. The UserSkill constructor finds the SkillLevel entry for that
 * level, takes its recast, and adds its power and duration to copies of up to three skill
 * parameters. The query methods then scan those adjusted parameters for targets, ability groups
 * and an element. Static factories choose the Skill, level, lock state and unlock level from a
 * UserMonster slot or from a given Skill. SkillLevel keeps its numbers in EncryptInt wrappers,
 * each created holding 0 on first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
    /// <summary>
    /// server から送られて来たままの構造を保持する型
    /// </summary>
    public class Skill
    {
        public long id;
        public string name;
        public string description;
        public string iconPattern;
        public bool isChainInitiation;
        public string voiceId;
        /// <summary>
        /// Base parameters for slots 1 to 3. Any of them may be null, and UserSkill adds a level's
        /// power and duration to copies of the non-null ones.
        /// </summary>
        public SkillParameter skillParameter1;
        public SkillParameter skillParameter2;
        public SkillParameter skillParameter3;
        public long groupId;
        /// <summary>
        /// One entry per level. UserSkill picks the entry whose level equals its own and also uses
        /// this list for max-level checks.
        /// </summary>
        public List<SkillLevel> levels;
        public List<Skill> additionalSkills;
    }

    /// <summary>
    /// クライアントで使用するために処理されたUserSkill
    /// Encryptableなど
    /// </summary>
    public class UserSkill
    {
		/// <summary>
		/// These readonly values are copied from the Skill once, in the constructor, and stay fixed
		/// even if the public skill field is replaced later.
		/// </summary>
		public readonly long id;
		public readonly string name;
		public readonly string description;
		public readonly string iconPattern;
		public readonly bool isChainInitiation;
		public readonly string voiceId;
        public Skill skill;
        /// <summary>
        /// The level entry found at construction. The level property can be set later without
        /// changing this entry or the parameters built from it.
        /// </summary>
        private SkillLevel skillLevel;
        public readonly List<SkillParameter> skillParameters;
        /// <summary>
        /// The lock state and unlock level are fixed at construction; GetNecessaryToUnlockLoveLevel
        /// returns the unlock level.
        /// </summary>
        private bool isLocked;
        private int unlockLevel;

        /// <summary>
        /// さらに発動するスキル
        /// </summary>
		public List<Skill> additionalSkills;

        /// <summary>
        /// The level and recast values live in EncryptInt wrappers and are read and written only
        /// through the properties of the same names.
        /// </summary>
        private EncryptInt _level = new EncryptInt(0);
        private EncryptInt _recast = new EncryptInt(0);

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="skill"></param>
        /// <param name="level"></param>
        /// <param name="isLocked"></param>
        /// <param name="unlockLevel"></param>
        public UserSkill(Skill skill, int level, bool isLocked, int unlockLevel)
        {
            this.skill = skill;
            // Requires levels to hold an entry for this level: Find gives null when none matches,
            // and the recast read below then throws NullReferenceException.
            this.skillLevel = this.skill.levels.Find(l => l.level == level);
            this.skillParameters = new List<SkillParameter>();

            this.id = skill.id;
            this.name = skill.name;
            this.description = skill.description;
            this.iconPattern = skill.iconPattern;
			this.level = level; // EncryptInt
            // recast starts at the entry's value and can be overwritten later through the
            // property.
            this.recast = skillLevel.recast; // EncryptInt
            this.isChainInitiation = skill.isChainInitiation;
            this.voiceId = skill.voiceId;
			this.isLocked = isLocked;			
			this.unlockLevel = unlockLevel;
			// additionalSkills stays an empty list unless the Skill has its own list, in which
			// case that same list object is kept rather than copied.
			this.additionalSkills = new List<Skill>();
			
            // The level's power and duration values are added onto copies of the Skill's
            // parameters, so the Skill itself is left as it is. Only non-null slots are kept, in
            // slot order 1 to 3.
            if (this.skill.skillParameter1 != null)
            {
                var parameter1 = this.skill.skillParameter1.Copy();
                // Example: a base power of 100 with a power1 of 20 gives 120 in the copy; duration
                // works the same way with duration1.
                parameter1.power += this.skillLevel.power1; // EncryptInt
                parameter1.duration += this.skillLevel.duration1; // EncryptInt
                this.skillParameters.Add(parameter1);
            }

            if (this.skill.skillParameter2 != null)
            {
                var parameter2 = this.skill.skillParameter2.Copy();
                parameter2.power += this.skillLevel.power2; // EncryptInt
                parameter2.duration += this.skillLevel.duration2; // EncryptInt
                this.skillParameters.Add(parameter2);
            }

            if (this.skill.skillParameter3 != null)
            {
                var parameter3 = this.skill.skillParameter3.Copy();
                parameter3.power += this.skillLevel.power3; // EncryptInt
                parameter3.duration += this.skillLevel.duration3; // EncryptInt
                this.skillParameters.Add(parameter3);
            }
			
			if(this.skill.additionalSkills != null)
			{
				this.additionalSkills = this.skill.additionalSkills;
			}
        }

        /// <summary>
        /// IsSkillLevelMax reads this property, but the parameters keep the values from the
        /// construction level even after level is changed.
        /// </summary>
        public int level
        {
            get
            {
                return this._level.Value;
            }
            set
            {
                this._level.Value = value;
            }
        }

        public int recast
        {
            get
            {
                return this._recast.Value;
            }
            set
            {
                this._recast.Value = value;
            }
        }

        public bool IsLocked()
        {
			return this.isLocked;
        }

        public bool IsUnlocked()
        {
            return !this.IsLocked();
        }

		/// <summary>
		/// Returns the unlock level given at construction, such as the slot constant chosen by
		/// GetUnlockLevel, or 0 for other slots.
		/// </summary>
		public int GetNecessaryToUnlockLoveLevel()
		{
			return this.unlockLevel;
		}

        public bool IsSelfTarget()
        {
            // True when at least one adjusted parameter targets self; an empty parameter list
            // gives false.
            return this.skillParameters.Exists(l => l.IsSelfTarget());
        }

        public bool IsSkillLevelMax()
        {
            // Looks for an entry exactly one level higher. With levels 1, 2 and 3 at level 3 there
            // is no 4, so this is true. With levels 1 and 3 at level 1 it is also true, because 2
            // is missing.
            return this.skill.levels.Find(l => l.level == this.level + 1) == null;
        }

        /// <summary>
        /// レベルの最大値を返す
        /// </summary>
        public int GetMaxLevel()
        {
            // Takes the highest level value among all entries, whatever the current level is.
            return this.skill.levels.Map(l => l.level.Wrap()).Max();
        }

        public bool NeedTarget()
        {
            return this.skillParameters.Exists(l => l.NeedTarget());
        }

        public bool HasAbilityAttack()
        {
            // Here, attack means any of the five abilities in IsAttackAbility, not only Attack
            // itself.
            return this.skillParameters.Exists(l => this.IsAttackAbility(l.GetAbility()));
        }

        public bool HasSelfTargetAttack()
        {
            return this.skillParameters.Exists(l => this.IsAttackAbility(l.GetAbility()) && l.IsSelfTarget());
        }

        public bool HasAbilityHeal()
        {
            return this.skillParameters.Exists(l => this.IsHealAbility(l.GetAbility()));
        }

        public bool HasOtherTargetHeal()
        {
            // True only for a Heal parameter that does not target self.
            return this.skillParameters.Exists(l => this.IsHealAbility(l.GetAbility()) && !l.IsSelfTarget());
        }

        public bool HasFixedAttack()
        {
            // FixedAttack, FixedAttackByPoison and RatioAttack are a subset of the attack
            // abilities; Attack and CurePowerAttack do not count here.
            return this.skillParameters.Exists(l =>
            {
                var a = l.GetAbility();
                if (a == SkillParameter.Ability.FixedAttack) return true;
                if (a == SkillParameter.Ability.FixedAttackByPoison) return true;
                if (a == SkillParameter.Ability.RatioAttack) return true;
                return false;
            });
        }

        /// <summary>
        /// These are the five attack abilities used by HasAbilityAttack, HasSelfTargetAttack and
        /// the first check in GetAttackElement.
        /// </summary>
        private bool IsAttackAbility(SkillParameter.Ability ability)
        {
            if (ability == SkillParameter.Ability.Attack) return true;
            if (ability == SkillParameter.Ability.CurePowerAttack) return true;
            if (ability == SkillParameter.Ability.FixedAttack) return true;
            if (ability == SkillParameter.Ability.FixedAttackByPoison) return true;
            if (ability == SkillParameter.Ability.RatioAttack) return true;
            return false;
        }

        private bool IsHealAbility(SkillParameter.Ability ability)
        {
            if (ability == SkillParameter.Ability.Heal) return true;
            return false;
        }

        public Element GetAttackElement()
        {
            // Only Attack and CurePowerAttack parameters add an element. Distinct non-None
            // elements are collected, and the element is returned only when exactly one is found;
            // otherwise the result is None.
            if (this.HasAbilityAttack())
            {
                var elements = new List<Element>();
                this.skillParameters.ForEach(l =>
                {
                    var ability = l.GetAbility();
                    var element = Element.None;
                    if (ability == SkillParameter.Ability.Attack)
                    {
                        element = l.GetElement();
                    }
                    else if (ability == SkillParameter.Ability.CurePowerAttack)
                    {
                        element = l.GetElement();
                    }
                    if (element != Element.None && !elements.Exists(ll => ll == element))
                    {
                        elements.Add(element);
                    }
                });
                
                // Example: two Attack parameters with Fire give Fire, and Fire with Water gives
                // None. A skill with only FixedAttack passes the check above but collects no
                // element, so it gives None.
                if (elements.Count == 1)
                {
                    return elements[0];
                }
            }

            return Element.None;
        }

        public static Option<UserSkill> CreateForLeaderSkill(UserMonster userMonster)
        {
            // A monster without a leader skill gives None. Otherwise the leader skill is built at
            // level 1, locked as the monster's current love level reports, with the leader unlock
            // level constant.
            if (userMonster.monster.leaderSkill != null)
            {
                return new Some<UserSkill>(new UserSkill(userMonster.monster.leaderSkill, 1, userMonster.currentLoveLevel.IsLeaderSkillLocked(), MonsterLoveLevel.LeaderSkillUnlockLevel));
            }

			return new None<UserSkill>();
        }
		
		public static UserSkill CreateByLeaderSkill(Skill skill)
		{
			// Unlike CreateForLeaderSkill, this builds the skill at level 1 and never locks it.
			return new UserSkill(skill, 1, false, MonsterLoveLevel.LeaderSkillUnlockLevel);
		}
		
		public static UserSkill CreateBySkill(Skill skill, int index)
		{
			// Defaults the level to 1.
			return UserSkill.CreateBySkill(skill, index, 1);
		}
		
		public static UserSkill CreateBySkill(Skill skill, int index, int skillLevel)
		{
			// The unlock level comes from the slot index, so indexes other than 1 to 3 give 0.
			int unlockLevel = UserSkill.GetUnlockLevel(index);
			return new UserSkill(skill, skillLevel, false, unlockLevel);
		}

        public bool HasAbilityCommand(Type ttt)
        {
            // Creates an ability command for each parameter's ability and compares its exact
            // runtime type with ttt, so a subclass of ttt does not match.
            return this.skillParameters.Exists(l => AbilityCommandCreator.Create(l.GetAbility()).GetType() == ttt);
        }

        public static Option<UserSkill> CreateForSkill(UserMonster userMonster, int index)
        {
            // The defaults are a null skill, level 0 and locked; an index outside 1 to 6 keeps
            // them and so returns None.
            Skill skill = null;
            var skillLevel = 0;
            var isLocked = true;
			var unlockLevel = UserSkill.GetUnlockLevel(index);

            // Slots 1 to 3 use the monster's stored skill level and love-level lock; slots 4 to 6
            // are always level 1 and unlocked.
            if (index == 1)
            {
                skill = userMonster.monster.skill1;
                skillLevel = userMonster.skill1Level;
                isLocked = userMonster.currentLoveLevel.IsSkill1Locked();
            }
            else if (index == 2)
            {
                skill = userMonster.monster.skill2;
                skillLevel = userMonster.skill2Level;
                isLocked = userMonster.currentLoveLevel.IsSkill2Locked();
            }
            else if (index == 3)
            {
                skill = userMonster.monster.skill3;
                skillLevel = userMonster.skill3Level;
                isLocked = userMonster.currentLoveLevel.IsSkill3Locked();
            }
            else if (index == 4)
            {
                skill = userMonster.monster.skill4;
                skillLevel = 1;
                isLocked = false;
            }
            else if (index == 5)
            {
                skill = userMonster.monster.skill5;
                skillLevel = 1;
                isLocked = false;
            }
            else if (index == 6)
            {
                skill = userMonster.monster.skill6;
                skillLevel = 1;
                isLocked = false;
            }

            // A slot with no skill on the monster also gives None.
            if (skill != null)
            {
                return new Some<UserSkill>(new UserSkill(skill, skillLevel, isLocked, unlockLevel));
            }

            return new None<UserSkill>();
        }
		
		private static int GetUnlockLevel(int index)
		{
			// Only slots 1 to 3 have an unlock level constant; any other index gives 0.
			if (index == 1)
			{
                return MonsterLoveLevel.Skill1UnlockLevel;
            }
            else if (index == 2)
            {
				return MonsterLoveLevel.Skill2UnlockLevel;
            }
            else if (index == 3)
            {
				return MonsterLoveLevel.Skill3UnlockLevel;
            }
			return 0;
		}
    }

    /// <summary>
    /// スキルレベル情報
    /// </summary>
    public class SkillLevel
    {
        /// <summary>
        /// スキルのレベル
        /// </summary>
        public int level;

        /// <summary>
        /// スキル文章
        /// </summary>
        public string description;

        /// <summary>
        /// These fields start null. Each property below creates an EncryptInt holding 0 on the
        /// first get or set, so a value that was never assigned reads as 0 instead of throwing.
        /// </summary>
        private EncryptInt _recast;
		private EncryptInt _power1;
		private EncryptInt _duration1;
		private EncryptInt _power2;
		private EncryptInt _duration2;
		private EncryptInt _power3;
		private EncryptInt _duration3;
        
        /// <summary>
        /// The starting recast for a UserSkill built at this level.
        /// </summary>
        public int recast
		{
			get
			{
				if (this._recast == null) {
					this._recast = new EncryptInt(0);
				}
				return this._recast.Value;
			}
			set
			{
				if (this._recast == null) {
					this._recast = new EncryptInt(0);
				}
				this._recast.Value = value;
			}
		}

        /// <summary>
        /// UserSkill adds power1 and duration1 to its copy of skillParameter1; the 2 and 3 pairs go
        /// to slots 2 and 3 in the same way.
        /// </summary>
        public int power1
		{
			get
			{
				if (this._power1 == null) {
					this._power1 = new EncryptInt(0);
				}
				return this._power1.Value;
			}
			set
			{
				if (this._power1 == null) {
					this._power1 = new EncryptInt(0);
				}
				this._power1.Value = value;
			}
		}

        public int duration1
		{
			get
			{
				if (this._duration1 == null) {
					this._duration1 = new EncryptInt(0);
				}
				return this._duration1.Value;
			}
			set
			{
				if (this._duration1 == null) {
					this._duration1 = new EncryptInt(0);
				}
				this._duration1.Value = value;
			}
		}
        
        /// <summary>
        /// Slot 2 values, read only when the Skill has a skillParameter2.
        /// </summary>
        public int power2
		{
			get
			{
				if (this._power2 == null) {
					this._power2 = new EncryptInt(0);
				}
				return this._power2.Value;
			}
			set
			{
				if (this._power2 == null) {
					this._power2 = new EncryptInt(0);
				}
				this._power2.Value = value;
			}
		}

        public int duration2
		{
			get
			{
				if (this._duration2 == null) {
					this._duration2 = new EncryptInt(0);
				}
				return this._duration2.Value;
			}
			set
			{
				if (this._duration2 == null) {
					this._duration2 = new EncryptInt(0);
				}
				this._duration2.Value = value;
			}
		}
        
        /// <summary>
        /// Slot 3 values, read only when the Skill has a skillParameter3.
        /// </summary>
        public int power3
		{
			get
			{
				if (this._power3 == null) {
					this._power3 = new EncryptInt(0);
				}
				return this._power3.Value;
			}
			set
			{
				if (this._power3 == null) {
					this._power3 = new EncryptInt(0);
				}
				this._power3.Value = value;
			}
		}

		/// <summary>
		/// Follows the same lazy zero rule as the other values; duration3 is added together with
		/// power3.
		/// </summary>
		public int duration3
		{
			get
			{
				if (this._duration3 == null) {
					this._duration3 = new EncryptInt(0);
				}
				return this._duration3.Value;
			}
			set
			{
				if (this._duration3 == null) {
					this._duration3 = new EncryptInt(0);
				}
				this._duration3.Value = value;
			}
		}
    }
}
