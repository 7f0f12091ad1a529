/*
 * Describes one effect of a skill and the condition under which it works, reading its kind, target
 * and element from strings each time they are asked for. SkillParameter keeps ability, target and
 * element as text and turns them into the Ability, Target and Element enums on every call,
 * throwing InvalidEnumArgumentException when the text matches no member. Its power, duration and
 * actionCount live in wrapper objects that are created holding 0 on first access. Copy gives a
 * clone its own power and duration wrappers. SkillWorkCondition parses its own conditionType the
 * same way and answers two questions: whether a triggered condition fires for a monster, and
 * whether the team state lets the skill be used.
 */
using System;
using System.Collections.Generic;

using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
    public class SkillParameter : BaseEntity
    {

        /// <summary>
        /// Read from the ability string through GetAbility, so text must match a member for the
        /// parameter to be usable.
        /// </summary>
        public enum Ability
        {
            Attack,                     // 攻撃
            CurePowerAttack,            // 回復力攻撃
            FixedAttack,                // 固定値ダメージ
            FixedAttackByReflect,       // 固定値ダメージ（反射）
            FixedAttackByPoison,        // 固定値ダメージ（毒）
            RatioAttack,                // 敵HPN%ダメージ
            Heal,                       // HP回復
            HealForReRaise,             // 戦闘不能回復
            AttackUp,                   // 攻撃力アップ
            CurePowerUp,                // 回復力アップ
            SpeedUp,                    // 素早さアップ
            LifePointUp,                // HPアップ
            ChainTimeUp,                // チェイン時間アップ
            GoldUp,                     // ゴールド獲得量アップ
            MonsterExpUp,               // モンスター経験値量アップ
            ResistUp,                   // 確定阻止率アップ
            AttackDown,                 // 攻撃力ダウン
            CurePowerDown,              // 回復力ダウン
            SpeedDown,                  // 素早さダウン
            ResistExtraStatus,          // 状態異常阻止
            ResistStun,                 // 軽度状態異常阻止
            Poison,                     // 毒
            Stun,                       // 軽度状態異常
            Sleep,                      // 睡眠
            Silence,                    // 沈黙
            Barrier,                    // バリア
            Bind,                       // 拘束
            DispelDebuff,               // ステータスダウン解除
            DispelStun,                 // 軽度状態異常解除
            DispelBuff,                 // ステータスアップ解除
            AddAbility,                 // 内部的にアビリティ追加（状態異常・状態アップ用）
            ReplaceSkill,               // 内部的にスキルアビリティ置き換え（軽度状態異常用）
            CureRecast,                 // 内部的にクールタイム回復（軽度状態異常用）
            DispelBind,                 // 拘束解除
            Drain,                      // 攻撃力N%ドレイン
            AttackCountUp,              // 攻撃回数アップ
            ResistBind,                 // 拘束阻止率アップ
            ResistPoison,               // 毒阻止率アップ
            ResistAttackDown,           // 攻撃力ダウン阻止率アップ
            ResistCurePowerDown,        // 回復力ダウン阻止率アップ
            ResistActiveSpeedDown,      // 素早さダウン阻止率アップ
            ResistSilence,              // 沈黙阻止率アップ
            CriticalPossibilityUp,      // 急所率アップ
            CriticalDamageUp,           // 急所ダメージアップ
            AddAttackCount,             // スキル攻撃回数アップアビリティ追加

            ReflectCurePowerAttack,     // 回復力反射
            ReflectAttack,              // 攻撃力反射

            ReRaise,                    // 戦闘不能時HP回復

            AttackThroughBarrier,               // バリア無視攻撃
            CurePowerAttackThroughBarrier,      // バリア無視回復力攻撃

            ResistCurePowerAttack,      // プレイヤー側回復力反射阻止率アップ
            ResistAttack,				// プレイヤー側攻撃力反射阻止率アップ

            ExpandWeakness,				// 倍率減少時効果
        }

        /// <summary>
        /// Read from the target string through GetTarget; IsSelfTarget, NeedTarget and
        /// IsTargetRandom each group these members differently.
        /// </summary>
        public enum Target
        {
            Self,               // 自モンスター
            SelfTeam,           // 自モンスターパーティー
            SelfRandom,         // 自モンスターランダム
            SelfOtherMembers,   // 自パーティー自身以外のモンスター
            SelfTeamRandomES,   // 自モンスターパーティーからランダムに1体取得
            Other,              // 敵モンスター
            OtherTeam,          // 敵モンスターパーティー
            OtherRandom,        // 敵モンスターランダム
        }

        public long id;
        public string ability;
        public string target;
        public bool isDefenseThrough;
        public string element;

        /// <summary>
        /// Null until power is first read or written; both accessors create it holding 0, so an
        /// unset power reads as 0.
        /// </summary>
        private EncryptLong _power;
        public long power
        {
            get
            {
                if (_power == null)
                    _power = new EncryptLong(0);
                return _power.Value;
            }
            set
            {
                if (_power == null)
                    _power = new EncryptLong(0);
                _power.Value = value;
            }
        }
        /// <summary>
        /// Same lazy pattern as _power: created holding 0 on first get or set.
        /// </summary>
        private EncryptInt _duration;
        public int duration
        {
            get
            {
                if (_duration == null)
                    _duration = new EncryptInt(0);
                return _duration.Value;
            }
            set
            {
                if (_duration == null)
                    _duration = new EncryptInt(0);
                _duration.Value = value;
            }
        }
        /// <summary>
        /// Same lazy pattern as _power: created holding 0 on first get or set.
        /// </summary>
        private EncryptInt _actionCount;
        public int actionCount
        {
            get
            {
                if (_actionCount == null)
                    _actionCount = new EncryptInt(0);
                return _actionCount.Value;
            }
            set
            {
                if (_actionCount == null)
                    _actionCount = new EncryptInt(0);
                _actionCount.Value = value;
            }
        }
        public string effectPattern;
        public SkillWorkCondition skillWorkCondition;

        /// <summary>
        /// A copy with its own power and duration, so a skill level's bonus added to it leaves
        /// this parameter as it is.
        /// </summary>
        public SkillParameter Copy()
        {
            // MemberwiseClone copies every field as is, so id, the strings and the
            // skillWorkCondition reference are shared with the original.
            var copy = (SkillParameter)MemberwiseClone();
            // Reading power through the getter means a parameter whose wrapper was never created
            // gives the copy a wrapper holding 0.
            copy._power = new EncryptLong(power);
            copy._duration = new EncryptInt(duration);
            return copy;
        }

        public Element GetElement()
        {
            // A null element counts as Element.All; any other text must name an Element member or
            // the call throws.
            if (element == null)
            {
                return Element.All;
            }

            Option<Element> opt = Utils.Enum<Element>.ParseOption(this.element, true);
            if (opt.IsDefined())
            {
                return opt.Get();
            }
            throw new System.ComponentModel.InvalidEnumArgumentException();
        }

        public Ability GetAbility()
        {
            return GetAbility(this.ability);
        }

        public Target GetTarget()
        {
            return GetTarget(this.target);
        }

        public bool IsSelfTarget()
        {
            // True for Self, SelfTeam, SelfOtherMembers and SelfRandom; any other target gives
            // false. Unknown target text throws before the comparison.
            Target targetValue = this.GetTarget();
            return targetValue == Target.Self
                    || targetValue == Target.SelfTeam
                    || targetValue == Target.SelfOtherMembers
                    || targetValue == Target.SelfRandom;
        }

        public bool NeedTarget()
        {
            // Only a single enemy target (Other) needs one chosen; OtherTeam and OtherRandom give
            // false.
            Target targetValue = this.GetTarget();
            return targetValue == Target.Other;
        }

        public bool IsTargetRandom()
        {
            // True only for OtherRandom and SelfRandom; any other target gives false.
            Target targetValue = this.GetTarget();
            return targetValue == Target.OtherRandom || targetValue == Target.SelfRandom;
        }

        public static Ability GetAbility(string name)
        {
            // Shared by the instance GetAbility; an unmatched name throws
            // InvalidEnumArgumentException instead of giving a default member.
            Option<Ability> opt = Utils.Enum<Ability>.ParseOption(name, true);
            if (opt.IsDefined())
            {
                return opt.Get();
            }
            throw new System.ComponentModel.InvalidEnumArgumentException();
        }

        public static Target GetTarget(string name)
        {
            Option<Target> opt = Utils.Enum<Target>.ParseOption(name, true);
            if (opt.IsDefined())
            {
                return opt.Get();
            }
            throw new System.ComponentModel.InvalidEnumArgumentException();
        }

    }

    public class SkillWorkCondition
    {
        public enum ConditionType
        {
            Element,
            ElementCount,
            LifePointUpper,
            LifePointLower,
            SkillUsed,
            ActionEnded,
            AttackEnded,
            OtherKilled,
        }

        /// <summary>
        /// Both come as text: conditionType names a ConditionType member, and conditionValue is
        /// read per kind as an int or an Element name.
        /// </summary>
        public string conditionType;
        public string conditionValue;

        public ConditionType GetConditionType()
        {
            // Parsed on every call; unknown text throws with that text in the message, so each
            // method below throws on a bad conditionType before checking anything else.
            Option<ConditionType> opt = Utils.Enum<ConditionType>.ParseOption(this.conditionType, true);

            if (opt.IsDefined())
            {
                return opt.Get();
            }
            throw new System.ComponentModel.InvalidEnumArgumentException("value[{0}] not matched.".Formats(this.conditionType));
        }

        public bool IsInvisible()
        {
            // True for SkillUsed and OtherKilled conditions, false for the rest.
            return GetConditionType() == ConditionType.SkillUsed
                || GetConditionType() == ConditionType.OtherKilled
                ;
        }

        public bool CanWork(BattleMonster monster, ConditionType conditionType, Option<long> skillId)
        {
            // A condition of a different kind than the trigger never fires, whatever the monster's
            // state.
            if (GetConditionType() != conditionType)
            {
                return false;
            }

            switch (conditionType)
            {
                case ConditionType.SkillUsed:
                    {
                        // skillId is only read here, so callers need a defined id only when the
                        // trigger is SkillUsed.
                        var sid = skillId.Get();
                        // Looks the id up among all of the monster's skills; a skill the monster
                        // lacks means the condition cannot fire.
                        BattleSkill bskill = monster.AllSkills.Find(l => l.Skill.id == sid);
                        if (bskill == null)
                        {
                            return false;
                        }
                        // conditionValue is the required use count, compared inclusively: with
                        // "3", ExecutedCount 2 gives false and 3 gives true. Non-numeric text
                        // makes int.Parse throw FormatException.
                        return bskill.ExecutedCount >= int.Parse(this.conditionValue);
                    }
                case ConditionType.ActionEnded:
                case ConditionType.AttackEnded:
                // Once the kinds match, every kind besides SkillUsed fires with no further check.
                default:
                    {
                        return true;
                    }
            }
        }

        // スキル使用条件
        public bool CanUseSKill(PlayerMonsterTeam playerMonsterTeam, PlayerBattleMonster monster)
        {
            // Only Element, ElementCount, LifePointLower and LifePointUpper can allow a skill; any
            // other kind falls through to false.
            switch (GetConditionType())
            {
                case ConditionType.Element:
                    {
                        // No element given means no element requirement, so this passes even with
                        // a null monster.
                        if (this.conditionValue == null)
                        {
                            return true;
                        }
                        // With an element required, a missing monster fails; otherwise the
                        // monster's own element must equal the named one.
                        if (monster != null)
                        {
                            Element element = Utils.Enum<Element>.Parse(this.conditionValue, true);
                            return monster.Param.Element == element;
                        }
                        return false;
                    }
                case ConditionType.ElementCount:
                    {
                        // Counts distinct elements among the team's monsters: with "3", a team
                        // whose elements are A, A, B, C has three and passes, while A, A, B fails.
                        int elementCount = int.Parse(this.conditionValue);
                        HashSet<Element> elements = new HashSet<Element>();
                        playerMonsterTeam.GetMonsters().ForEach(l => {
                            elements.Add(l.Param.Element);
                        });
                        return elements.Count >= elementCount;
                    }
                case ConditionType.LifePointLower:
                    {
                        // The threshold is the team's maximum life point run through a Utils.Rate
                        // built from conditionValue; current life point at or below it passes,
                        // equality included.
                        Utils.Rate rate = new Utils.Rate(int.Parse(this.conditionValue));
                        int hp = rate.convert(playerMonsterTeam.MaxLifePoint);
                        return playerMonsterTeam.LifePoint <= hp;
                    }
                case ConditionType.LifePointUpper:
                    {
                        // Same threshold as LifePointLower, but it passes when life point is at or
                        // above it.
                        Utils.Rate rate = new Utils.Rate(int.Parse(this.conditionValue));
                        int hp = rate.convert(playerMonsterTeam.MaxLifePoint);
                        return playerMonsterTeam.LifePoint >= hp;
                    }
            }
            return false;
        }
    }
}
