/*
 * Wraps a UserMonster together with its MonsterParameter to derive stats, growth, gold values,
 * skills and a score. The constructor builds Skills and LeaderSkill once. Each of the four stats
 * is computed on first read as a level-scaled base from GetCurrentLongValue plus a plus bonus,
 * then cached in an EncryptLong inside an Option. Later changes to the wrapped level or plus
 * counts therefore do not reach an existing instance. GrownExp, the gold values, the level queries
 * and GetMonsterScore are recomputed on each call, and the score reads the cached stats.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Selririx.Moefan.Models.Entities
{
    /// <summary>所持しているモンスター</summary>
    public class WrappedUserMonster
    {
        private UserMonster userMonster;
        private MonsterParameter monsterParameter;

        public WrappedUserMonster(
                UserMonster userMonster, 
                MonsterParameter monsterParameter)
        {
            // These assignments must come first, because the skill building below reads the
            // monster through the fields and through the UserMonster property.
            this.userMonster = userMonster;
            this.monsterParameter = monsterParameter;

            // 全てスキル持ってない
            if (this.userMonster.monster.skill1 == null 
                && this.userMonster.monster.skill2 == null 
                && this.userMonster.monster.skill3 == null)
            {
                // When none of the three skills exists, no UserSkill is built. This leaves
                // IsAllSkillLevelMax true and adds no heal rate to the score.
                Skills = new List<UserSkill>();
            }
            else
            {
                List<int> t = new List<int> { 1, 2, 3, 4, 5, 6 };

                // Otherwise, indices 1 through 6 are each passed to UserSkill.CreateForSkill, and
                // the results are flattened into Skills in index order.
                Skills = t.Map(i => UserSkill.CreateForSkill(UserMonster, i)).Flatten();
            }

            // The leader skill is built whatever the skill check above decided.
            LeaderSkill = UserSkill.CreateForLeaderSkill(this.UserMonster);
        }

        public List<UserSkill> Skills { get; private set; }

        public Option<UserSkill> LeaderSkill { get; private set; }





        /// <summary>所持モンスター</summary>
        public UserMonster UserMonster { get { return userMonster; } }

        /// <summary>モンスター</summary>
        public Monster Monster { get { return userMonster.monster; } }

        /// <summary>モンスターパラメータ</summary>
        public MonsterParameter MonsterParameter { get { return monsterParameter; } }


        private Option<EncryptLong> _lifePoint = new None<EncryptLong>();
        /// <summary>HP</summary>
        public long LifePoint
        {
            get
            {
                if (!_lifePoint.IsDefined())
                {
                    // Reading LifePoint also fills the LifePointPlusPower cache, and both then
                    // stay fixed. For example, a base of 600 and 3 plus with a per-one value of 10
                    // gives 630.
                    long lifePoint = GetCurrentLongValue(
                            userMonster.monster.maxLifePoint,
                            userMonster.monster.minLifePoint) + LifePointPlusPower;
                    _lifePoint = new Some<EncryptLong>(new EncryptLong(lifePoint));
                }
                return _lifePoint.Get().Value;
            }
        }

        private Option<EncryptLong> _lifePointPlusPower = new None<EncryptLong>();
        /// <summary>HPプラス補正値</summary>
        public long LifePointPlusPower
        {
            get
            {
                if (!_lifePointPlusPower.IsDefined())
                {
                    // Reading lifePointPlus can raise 0 to 1 for an HpPlus monster, so such a
                    // monster always gets at least one per-one step. The product is computed as an
                    // int before being widened.
                    int lifePointPlusPower = userMonster.lifePointPlus * GlobalSetting.LifePointPlusPerOne;
                    _lifePointPlusPower = new Some<EncryptLong>(new EncryptLong(lifePointPlusPower));
                }
                return _lifePointPlusPower.Get().Value;
            }
        }

        private Option<EncryptLong> _attackPower = new None<EncryptLong>();
        /// <summary>こうげき</summary>
        public long AttackPower
        {
            get
            {
                if (!_attackPower.IsDefined())
                {
                    long attackPower = GetCurrentLongValue(
                        userMonster.monster.maxAttackPower,
                        userMonster.monster.minAttackPower) + AttackPowerPlusPower;
                    _attackPower = new Some<EncryptLong>(new EncryptLong(attackPower));
                }
                return _attackPower.Get().Value;
            }
        }

        private Option<EncryptLong> _attackPowerPlusPower = new None<EncryptLong>();
        /// <summary>こうげきプラス補正値</summary>
        public long AttackPowerPlusPower
        {
            get
            {
                if (!_attackPowerPlusPower.IsDefined())
                {
                    int attackPowerPlusPower = userMonster.attackPowerPlus * GlobalSetting.AttackPowerPlusPerOne;
                    _attackPowerPlusPower = new Some<EncryptLong>(new EncryptLong(attackPowerPlusPower));
                }
                return _attackPowerPlusPower.Get().Value;
            }
        }

        private Option<EncryptLong> _curePower = new None<EncryptLong>();
        /// <summary>かいふく</summary>
        public long CurePower
        {
            get
            {
                if (!_curePower.IsDefined())
                {
                    long curePower = GetCurrentLongValue(
                        userMonster.monster.maxCurePower,
                        userMonster.monster.minCurePower) + CurePowerPlusPower;
                    _curePower = new Some<EncryptLong>(new EncryptLong(curePower));
                }
                return _curePower.Get().Value;
            }
        }

        private Option<EncryptLong> _curePowerPlusPower = new None<EncryptLong>();
        /// <summary>かいふくプラス補正値</summary>
        public long CurePowerPlusPower
        {
            get
            {
                if (!_curePowerPlusPower.IsDefined())
                {
                    int curePowerPlusPower = userMonster.curePowerPlus * GlobalSetting.CurePowerPerOne;
                    _curePowerPlusPower = new Some<EncryptLong>(new EncryptLong(curePowerPlusPower));
                }
                return _curePowerPlusPower.Get().Value;
            }
        }

        private Option<EncryptLong> _speed = new None<EncryptLong>();
        /// <summary>すばやさ</summary>
        public long Speed
        {
            get
            {
                if (!_speed.IsDefined())
                {
                    long speed = GetCurrentLongValue(
                        userMonster.monster.maxSpeed,
                        userMonster.monster.minSpeed) + SpeedPlusPower;
                    _speed = new Some<EncryptLong>(new EncryptLong(speed));
                }
                return _speed.Get().Value;
            }
        }

        private Option<EncryptLong> _speedPlusPower = new None<EncryptLong>();
        /// <summary>すばやさプラス補正値</summary>
        public long SpeedPlusPower
        {
            get
            {
                if (!_speedPlusPower.IsDefined())
                {
                    int speedPlusPower = userMonster.speedPlus * GlobalSetting.SpeedPlusPerOne;
                    _speedPlusPower = new Some<EncryptLong>(new EncryptLong(speedPlusPower));
                }
                return _speedPlusPower.Get().Value;
            }
        }

        /// <summary>獲得経験値</summary>
        public long GrownExp
        {
            get
            {
                // Growth exp runs linearly from half of baseGrownExp at level 1 to the full value
                // at the max level. It uses the stored level field rather than the exp-derived
                // level.
                long startExp = monsterParameter.baseGrownExp / 2;
                long endExp = monsterParameter.baseGrownExp;

                int maxLevel = monsterParameter.GetMaxLevel();

                if (userMonster.level == maxLevel)
                {
                    return endExp;
                }
                else if (userMonster.level == 1)
                {
                    return startExp;
                }
                else
                {
                    // The per-level step is integer-divided before multiplying. With baseGrownExp
                    // 1000 and max level 50, the step is 500/49 = 10, so level 25 gives 10*24+500
                    // = 740.
                    return (endExp - startExp) / (maxLevel - 1)
                            * (userMonster.level - 1) + startExp;
                }
            }
        }

        /// <summary> レベルアップに必要な強化ゴールド</summary>
        public long EnhancementGold
        {
            get
            {
                // レベルアップに必要な強化ゴールドを計算
                return monsterParameter.enhancementGold * userMonster.level;
            }
        }

        /// <summary>売却金額</summary>
        public long SellGold
        {
            get
            {
                // 売却ゴールドを計算
                return monsterParameter.baseGold + (50 * this.UserMonster.level);

            }
        }

        /// <summary>属性</summary>
        public Element Element
        {
            get { return this.Monster.GetElement(); }
        }

        /// <summary>入手日</summary>
        private DateTime gotTime;
        public DateTime GotTime
        {
            get
            {
                // default(DateTime) marks "not parsed yet". gotTime must match yyyy-MM-dd HH:mm:ss
                // exactly, or DateTime.ParseExact throws FormatException (ArgumentNullException
                // for null).
                if (gotTime == default(DateTime))
                {
                    gotTime = DateTime.ParseExact(this.UserMonster.gotTime, "yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                }
                return gotTime;
            }
        }

        /// <summary> 現在のレベルを返す</summary>
        public MonsterLevel GetCurrentLevel()
        {
            // The level here comes from exp via the parameter table, not from userMonster.level.
            // GetNextLevel, IsLevelMax and the remaining-exp figure follow exp, while the stats
            // and gold values follow the stored level.
            return monsterParameter.GetLevelByExp(userMonster.exp);
        }

        /// <summary>現在のレベルから一つ上のレベルを返す</summary>
        public Option<MonsterLevel> GetNextLevel()
        {
            return monsterParameter.GetLevelByLevel(GetCurrentLevel().level + 1);
        }

        /// <summary>最大Lvを返す（突破ボーナス込み）</summary>
        public int GetMaxLevel()
        {
            return monsterParameter.GetMaxLevel();
        }

        /// <summary>最大Lvかどうか</summary>
        public bool IsLevelMax()
        {
            return monsterParameter.GetMaxLevel() == GetCurrentLevel().level;
        }

        /// <summary>Lv上限モンスターかどうか</summary>
        public bool IsLoveLevelMax()
        {
            // True when there is no next love level, that is, when nextLoveLevel is null.
            return !userMonster.NextLoveLevel.IsDefined();
        }

        /// <summary> 全スキルレベルMAXかどうか</summary>
        public bool IsAllSkillLevelMax()
        {
            foreach (UserSkill skill in Skills)
            {
                if (!skill.IsSkillLevelMax())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary> ゼロプラスモンスターどうか</summary>
        public bool IsZeroPointPlus()
        {
            // Reads the plus getters, which report 1 for a matching plus-category monster, so such
            // a monster is never zero-plus even with nothing stored.
            return userMonster.lifePointPlus == 0
                    && userMonster.attackPowerPlus == 0
                    && userMonster.curePowerPlus == 0
                    && userMonster.speedPlus == 0;
        }

        public long GetTotalPointPlus()
        {
            return userMonster.lifePointPlus
                        + userMonster.attackPowerPlus
                        + userMonster.curePowerPlus
                        + userMonster.speedPlus;
        }

        /// <summary> プラスポイント最大かどうか</summary>
        public bool IsPlusMax()
        {
            // プラスポイントは元は99固定だったが396に変更
            return userMonster.lifePointPlus
                + userMonster.attackPowerPlus
                + userMonster.curePowerPlus
                + userMonster.speedPlus == 396;
        }

        /// <summary> プラスモンスターかどうか</summary>
        public bool HasPlus()
        {
            // True when there are any plus points, or when the monster's category is a plus
            // category even with a zero total.
            return userMonster.lifePointPlus
                    + userMonster.attackPowerPlus
                    + userMonster.curePowerPlus
                    + userMonster.speedPlus > 0
                    || this.Monster.IsCategoryPlus();
        }

        private long GetCurrentLongValue(long max, long min)
        {
            int maxLevel = monsterParameter.GetMaxLevel();
            // The endpoints are fixed: the max level returns max, and level 1 returns min.
            if (userMonster.level == maxLevel)
            {
                return max;
            }
            else if (userMonster.level == 1)
            {
                return min;
            }
            else
            {
                long diff = max - min;
	            // Between the endpoints the value is min + round(level * (max - min) / maxLevel),
	            // dividing by maxLevel rather than maxLevel - 1. With min 100, max 1100 and max
	            // level 50, level 25 gives 600, and level 49 gives 1080 before the jump to 1100.
	            // Math.Round rounds halves to even here.
	            float rate = ((float)diff) / maxLevel;
	            float decimalValue = userMonster.level * rate;
	            long value = (long)Math.Round(decimalValue);
	            return min + value;
            }
        }

        public bool IsSameMonster(WrappedUserMonster other)
        {
            // Equality is by UserMonster id only; the cached stats and parameters are not
            // compared.
            return this.UserMonster.id == other.UserMonster.id;
        }

// レベルアップに必要な経験値
		public long GetCurrentRemainExpToNextLevel()
		{
            if (!GetNextLevel().IsDefined())
            {
                return 0;
            }

            // Example: a next-level exp of 1200 with 1050 exp held leaves 150; the result is 0
            // when there is no next level.
            return GetNextLevel().Get().exp - userMonster.exp;
		}

// レベル上限解放に必要な経験値
		public long GetCurrentRemainExpToNextLoveLevel()
		{
            if (!userMonster.NextLoveLevel.IsDefined())
            {
                return 0;
            }

			// Love exp still needed is nextLoveLevel.exp - loveExp, or 0 at the last love level.
			return userMonster.nextLoveLevel.exp - userMonster.loveExp;
		}

		public List<UserSkill> GetSkillsBeingAbleToLevelUpByEnhancement()
		{
            List<Skill> skills = new List<Skill>();
            // Collects the monster's skills 1 to 3 that exist and that currentLoveLevel has not
            // locked; currentLoveLevel and monster must be non-null.
            if (!this.UserMonster.currentLoveLevel.IsSkill1Locked() && this.UserMonster.monster.skill1 != null)
            {
                skills.Add(this.UserMonster.monster.skill1);
            }

            if (!this.UserMonster.currentLoveLevel.IsSkill2Locked() && this.UserMonster.monster.skill2 != null)
            {
                skills.Add(this.UserMonster.monster.skill2);
            }

            if (!this.UserMonster.currentLoveLevel.IsSkill3Locked() && this.UserMonster.monster.skill3 != null)
            {
                skills.Add(this.UserMonster.monster.skill3);
            }

            // From the built Skills, keeps those not yet at max skill level whose skill id matches
            // one collected above, in Skills order.
            List<UserSkill> targetUserSkills = Skills.FilterNot(userSkill => userSkill.IsSkillLevelMax())
                .Filter(userSkill => skills.Any(skill => skill.id == userSkill.skill.id));

			return targetUserSkills;
		}

		public bool IsAllSlotOpened()
		{
			// Open means no -1 entries; a null food ability list also counts as all opened.
			return this.UserMonster.GetEmptyFoodAbilitySlotCount() == 0;
		}

		public int GetMonsterScore()
		{
			// HP weighs 0.4 against 1 for the other three stats. For example, attack 1000, cure
			// 500, speed 300 and HP 2000 give 2600.
			double basic = AttackPower + CurePower + Speed + LifePoint * 0.4;
			// Love level 1 gives a factor of 1.0, and each further level adds 0.05, so level 3
			// gives 1.1.
			double loveScore = (this.UserMonster.currentLoveLevel.level * 0.05) + 0.95;

			double healSkillScoreRate = 1d;
			// Every Heal parameter of every unlocked skill adds 0.1 to the heal factor, so one
			// Heal parameter makes it 1.1.
			Skills.ForEach(l => {
				if (!l.IsLocked()) {
					l.skillParameters.Filter(sp => sp.GetAbility() == SkillParameter.Ability.Heal)
					.ForEach(ll => {
						healSkillScoreRate += 0.1;
					});
				}
			});

			double leaderSkillScoreRate = 1d;
			List<SkillParameter.Ability> addedAbilityList = new List<SkillParameter.Ability>();
			LeaderSkill.ForEach(l => {
				if (!l.IsLocked()) {
					l.skillParameters.ForEach(sp => {
					   var isTargetLeaderSkill = sp.GetAbility() == SkillParameter.Ability.AttackUp ||
							sp.GetAbility() == SkillParameter.Ability.CurePowerUp ||
							sp.GetAbility() == SkillParameter.Ability.LifePointUp ||
							sp.GetAbility() == SkillParameter.Ability.SpeedUp;
					   // Only AttackUp, CurePowerUp, LifePointUp and SpeedUp count, each ability
					   // once via its first parameter. Each adds power / 20000, so power 2000 adds
					   // 0.1.
					   if (isTargetLeaderSkill && !addedAbilityList.Contains(sp.GetAbility())) {
							leaderSkillScoreRate += sp.power / 10000d / 2d;
							addedAbilityList.Add(sp.GetAbility());
						}
					});
				}
			});

			// Continuing the example: 2600 × 1.1 × 1.1 × 1.1 = 3460.6, which rounds to 3461.
			return (int)Math.Round(basic * loveScore * healSkillScoreRate * leaderSkillScoreRate);
		}
    }
}
