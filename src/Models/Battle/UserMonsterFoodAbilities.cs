/*
 * Collects a player's food abilities for battle and turns them into stat effects or a chain-time
 * bonus. Callers add or merge entries, then ask for either team-targeted or self-targeted effects;
 * the self variants keep only entries owned by the given monster. Each query filters entries by
 * target, drops those whose condition fails, merges entries of the same ability group into one
 * copy, and rolls the merged rate through the lottery service. For each group that wins, it builds
 * skill parameters and extra-status commands. Rolls happen on every call, and the queries leave
 * the stored entries unchanged.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle
{
    public class UserMonsterFoodAbilities
    {
        /// <summary>
        /// Decides for each merged group whether it fires; used by every effect query and by the
        /// chain-time bonus.
        /// </summary>
        LotteryService lotteryService;
        /// <summary>
        /// Entries in insertion order; may hold several entries of the same group and from
        /// different owners, which are only combined at query time.
        /// </summary>
        List<UserMonsterFoodAbility> userMonsterFoodAbilities;

        public UserMonsterFoodAbilities(LotteryService lotteryService)
        {
            this.lotteryService = lotteryService;
            this.userMonsterFoodAbilities = new List<UserMonsterFoodAbility>();
        }

        /// <summary>
        /// オブジェクトをマージします
        /// </summary>
        /// <returns>The merge.</returns>
        /// <param name="userMonsterFoodAbilities">User monster food abilities.</param>
        public void Merge(UserMonsterFoodAbilities userMonsterFoodAbilities)
        {
            // Appends the other collection's entries as shared references; the other instance
            // keeps its own list and is not emptied.
            this.userMonsterFoodAbilities.AddRange(userMonsterFoodAbilities.userMonsterFoodAbilities);
        }

        /// <summary>
        /// 餌の能力を追加します。
        /// </summary>
        /// <param name="userMonsterFoodAbility">User monster food ability.</param>
        public void Add(UserMonsterFoodAbility userMonsterFoodAbility)
        {
            this.userMonsterFoodAbilities.Add(userMonsterFoodAbility);
        }

        /// <summary>
        /// 自チームを対象とする餌の能力を適用します。
        /// </summary>
        /// <returns>餌の能力が適用されたモンスターのステータス</returns>
        /// <param name="b">ステータス</param>
        /// <param name="monster">適用先のモンスター</param>
        public MonsterParameterCorrection ApplyExtraStatusForSelfTeam(MonsterParameterCorrection b, PlayerMonsterTeam team, PlayerBattleMonster monster)
        {
            // Team abilities are not filtered by owner, so entries from every monster merged in
            // here count toward the team.
            var userMonsterFoodAbilities = this.userMonsterFoodAbilities.Filter(l => l.IsTargetSelfTeam());
            return ApplyExtraStatus(userMonsterFoodAbilities, b, team, monster, true);
        }

        /// <summary>
        /// 自キャラを対象とする餌の能力を適用します。
        /// </summary>
        /// <returns>餌の能力が適用されたモンスターのステータス</returns>
        /// <param name="b">ステータス</param>
        /// <param name="monster">適用先のモンスター</param>
        public MonsterParameterCorrection ApplyExtraStatusForSelf(MonsterParameterCorrection b, PlayerMonsterTeam team, PlayerBattleMonster monster)
        {
            // Keeps only self-targeted entries whose owner id matches this monster's user monster,
            // so one monster's food never boosts another.
            var userMonsterFoodAbilities = this.userMonsterFoodAbilities.Filter(l => l.IsTargetSelf()).Filter(l => l.owendUserMonsterId == monster.Param.UserMonster.id);
            return ApplyExtraStatus(userMonsterFoodAbilities, b, team, monster, false);
        }

        /// <summary>
        /// チェイン経過時間のボーナス率
        /// </summary>
        /// <returns>ボーナス率</returns>
        /// <param name="team">Team.</param>
        /// <param name="monster">Monster.</param>
        public Rate GetChainTimeBonus(PlayerMonsterTeam team, PlayerBattleMonster monster)
        {
            Rate result = new Rate();
            // Only ChainTimeUp entries count here; they are team-targeted, so the owner is not
            // checked.
            var filterd = this.userMonsterFoodAbilities.Filter(l => l.IsTargetSelfTeam()).Filter(l => l.abilityGroup == FoodAbilityGroup.AbilityGroup.ChainTimeUp);
            var mergedFoodAbilities = MergeSameFoodAbilityGroup(filterd, team, monster);

            // Sums the merged, condition-checked groups that win their lottery roll, so two
            // entries of power 10 and 15 give a rate of 25 when the roll wins.
            mergedFoodAbilities.ForEach(l =>
            {
                if (lotteryService.IsWin(l.possibilityRate)) result += new Rate((int)l.power);
            });

            return result;
        }

        MonsterParameterCorrection ApplyExtraStatus(List<UserMonsterFoodAbility> userMonsterFoodAbilities, MonsterParameterCorrection b, PlayerMonsterTeam team, PlayerBattleMonster monster, bool forTeam)
        {
            // Rolls the lottery again rather than reusing the result of an earlier
            // GetExtraStatusForSelfTeam or GetExtraStatusForSelf call.
            var extraStatues = GetExtraStatusByFoodAbilities(userMonsterFoodAbilities, team, monster, forTeam);

            // Each status receives the correction returned by the previous one, so statuses stack
            // in list order; with no winners b comes back unchanged.
            extraStatues.ForEach(e => b = e.Apply(b));

            return b;
        }

        /// <summary>
        /// 自チームを対象とする餌の能力から発生する効果を取得します。
        /// </summary>
        /// <param name="team">Team.</param>
        /// <param name="monster">Monster.</param>
        public List<ExtraStatus> GetExtraStatusForSelfTeam(PlayerMonsterTeam team, PlayerBattleMonster monster)
        {
            var userMonsterFoodAbilities = this.userMonsterFoodAbilities.Filter(l => l.IsTargetSelfTeam());
            return GetExtraStatusByFoodAbilities(userMonsterFoodAbilities, team, monster, true);
        }

        /// <summary>
        /// 自キャラを対象とする餌の能力から発生する効果を取得します。
        /// </summary>
        /// <param name="team">Team.</param>
        /// <param name="monster">Monster.</param>
        public List<ExtraStatus> GetExtraStatusForSelf(PlayerMonsterTeam team, PlayerBattleMonster monster)
        {
            var userMonsterFoodAbilities = this.userMonsterFoodAbilities.Filter(l => l.IsTargetSelf()).Filter(l => l.owendUserMonsterId == monster.Param.UserMonster.id);
            return GetExtraStatusByFoodAbilities(userMonsterFoodAbilities, team, monster, false);
        }

        /// <summary>
        /// Runs merge, lottery and conversion for an already target-filtered list; forTeam selects
        /// both the SkillParameter target string and the object the ability is aimed at.
        /// </summary>
        List<ExtraStatus> GetExtraStatusByFoodAbilities(
            List<UserMonsterFoodAbility> userMonsterFoodAbilities,
            PlayerMonsterTeam team,
            PlayerBattleMonster monster,
            bool forTeam
        )
        {
            var results = new List<ExtraStatus>();
            var mergedFoodAbilities = MergeSameFoodAbilityGroup(userMonsterFoodAbilities, team, monster);

            mergedFoodAbilities.ForEach(delegate (UserMonsterFoodAbility userMonsterFoodAbility)
            {
                // The merged rate is capped at Rate.Base before this roll, so several entries of
                // one group give one combined chance and one roll rather than several rolls.
                if (lotteryService.IsWin(userMonsterFoodAbility.possibilityRate))
                {
                    var sps = ConvertUserMonsterFoodAbility(userMonsterFoodAbility, forTeam); 
                    sps.ForEach(skillParameter =>
                    {
                        var anc = Selririx.Moefan.Models.Battle.Ability.AbilityCommandCreator.Create(skillParameter.GetAbility());
                        // Abilities whose command is not an added-extra-status command yield
                        // nothing here and are skipped without error.
                        if (anc is Selririx.Moefan.Models.Battle.Ability.AddedExtraStatusAbiliityCommand && anc != null)
                        {
                            var addedExtraStatusAbilityCommand = anc as Selririx.Moefan.Models.Battle.Ability.AddedExtraStatusAbiliityCommand;

                            // Builds a skill with a single level-1 entry so the ability can go
                            // through the normal skill path with the monster as caster.
                            var skill = new Skill();

                            var skillLevel = new SkillLevel();
                            skillLevel.level = 1;
                            skill.levels = new List<SkillLevel>();
                            skill.levels.Add(skillLevel);

                            var userSkill = new UserSkill(skill, 1, false, 0);

                            // The target is the team for team abilities and the monster itself
                            // otherwise, matching the target string set in
                            // ConvertUserMonsterFoodAbility.
                            BattleObject t = null;
                            if (forTeam)
                            {
                                t = team;
                            }
                            else
                            {
                                t = monster;
                            }

                            var abilityParameter = AbilityParameters.CreateFromSkillParameter(
                                monster,
                                new BattleSkill(monster, userSkill),
                                skillParameter,
                                t
                            );

                            // One ExtraStatus per converted SkillParameter, so a winning
                            // AllStatusUp group can contribute up to four.
                            results.Add(addedExtraStatusAbilityCommand.GetExtraStatus(abilityParameter));
                        }
                    });
                }
            });

            return results;
        }

        /// <summary>
        /// 同じ餌の能力をマージする。
        /// </summary>
        /// <param name="userMonsterFoodAbilities">対象の餌の能力リスト</param>
        /// <param name="team">チーム</param>
        /// <param name="monster">モンスター</param>
        List<UserMonsterFoodAbility> MergeSameFoodAbilityGroup(List<UserMonsterFoodAbility> userMonsterFoodAbilities, PlayerMonsterTeam team, PlayerBattleMonster monster)
        {
            // Entries failing their condition are dropped before merging, so they add neither rate
            // nor power to their group.
            var filterd = userMonsterFoodAbilities.Filter(umfa => umfa.MeetsCondition(team, monster));

            // One result per ability group; e.g. two AttackUp entries with rates 30 and 50 and
            // powers 10 and 5 become one AttackUp with rate 80 and power 15.
            return filterd.GroupBy(ag => ag.abilityGroup).Select(delegate (UniLinq.IGrouping<FoodAbilityGroup.AbilityGroup, UserMonsterFoodAbility> abilityGroups)
            {
                UserMonsterFoodAbility result = null;

                abilityGroups.ToList().ForEach(ag =>
                {
                    if (result == null)
                    {
                        // The first entry is copied, not used directly, so merging never writes
                        // into the stored entries and repeated queries do not keep growing their
                        // values.
                        result = UserMonsterFoodAbility.Copy(ag);
                    }
                    else
                    {
                        // Later entries add their rate and powers only; condition, owner and the
                        // other fields stay those of the first entry.
                        result.Merge(ag);
                    }
                });

                //100% を超えた場合は、置き換え。
                if (result.possibilityRate > Rate.Base)
                {
                    result.possibilityRate = Rate.Base;
                }

                return result;
            }).ToList();
        }

        /// <summary>
        /// ユーザーの餌の能力をスキルのパラメータに変換をします。
        /// </summary>
        /// <returns>変換したスキルのパラメータ</returns>
        /// <param name="userMonsterFoodAbility">ユーザーの餌の能力</param>
        List<SkillParameter> ConvertUserMonsterFoodAbility(UserMonsterFoodAbility userMonsterFoodAbility, bool forTeam)
        {
            var results = new List<SkillParameter>();
            // Throws InvalidOperationException for a group that ConvertAbility does not handle;
            // this is reached only for groups that met their condition and won the lottery.
            var abilities = ConvertAbility(userMonsterFoodAbility.abilityGroup);
            abilities.ForEach(delegate (SkillParameter.Ability spAbility)
            {
                var sp = new SkillParameter();
                sp.ability = spAbility.ToString();
                // Every produced parameter gets the full merged power, including each of the four
                // produced for AllStatusUp.
                sp.power = userMonsterFoodAbility.power;
                if (forTeam)
                {
                    sp.target = SkillParameter.Target.SelfTeam.ToString();
                }
                else
                {
                    sp.target = SkillParameter.Target.Self.ToString();
                }
                sp.duration = 0;
                results.Add(sp);
            });

            return results;
        }

        /// <summary>
        /// Maps each food group to one skill ability, except AllStatusUp, which expands to life
        /// point, attack, speed and cure power ups; some names differ, e.g. CriticalRateUp becomes
        /// CriticalPossibilityUp.
        /// </summary>
        List<SkillParameter.Ability> ConvertAbility(FoodAbilityGroup.AbilityGroup abilityGroup)
        {
            var results = new List<SkillParameter.Ability>();

            if (abilityGroup == FoodAbilityGroup.AbilityGroup.AttackUp)
            {
                results.Add(SkillParameter.Ability.AttackUp);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.CurePowerUp)
            {
                results.Add(SkillParameter.Ability.CurePowerUp);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.SpeedUp)
            {
                results.Add(SkillParameter.Ability.SpeedUp);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.CriticalRateUp)
            {
                results.Add(SkillParameter.Ability.CriticalPossibilityUp);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.CriticalDamageUp)
            {
                results.Add(SkillParameter.Ability.CriticalDamageUp);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.AllStatusUp)
            {
                results.Add(SkillParameter.Ability.LifePointUp);
                results.Add(SkillParameter.Ability.AttackUp);
                results.Add(SkillParameter.Ability.SpeedUp);
                results.Add(SkillParameter.Ability.CurePowerUp);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.LifePointUp)
            {
                results.Add(SkillParameter.Ability.LifePointUp);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.AttackCountUp)
            {
                results.Add(SkillParameter.Ability.AddAttackCount);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.ResistBind)
            {
                results.Add(SkillParameter.Ability.ResistBind);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.ResistAttackDown)
            {
                results.Add(SkillParameter.Ability.ResistAttackDown);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.ResistCurePowerDown)
            {
                results.Add(SkillParameter.Ability.ResistCurePowerDown);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.ResistSpeedDown)
            {
                results.Add(SkillParameter.Ability.ResistActiveSpeedDown);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.ResistPoison)
            {
                results.Add(SkillParameter.Ability.ResistPoison);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.ChainTimeUp)
            {
                results.Add(SkillParameter.Ability.ChainTimeUp);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.MonsterExpUpForQuest)
            {
                results.Add(SkillParameter.Ability.MonsterExpUp);
            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.GoldUpForQuest)
            {
                results.Add(SkillParameter.Ability.GoldUp);

            }
            else if (abilityGroup == FoodAbilityGroup.AbilityGroup.GetFoodForQuest)
            {
                results.Add(SkillParameter.Ability.GoldUp);
            }
            else
            {
                throw new InvalidOperationException("invalid food ability group. " + abilityGroup);
            }

            return results;
        }
    }

    public class UserMonsterFoodAbility
    {
        /// <summary>
        /// Compared with PlayerBattleMonster.Param.UserMonster.id by the self-targeted queries.
        /// </summary>
        public long owendUserMonsterId;
        public FoodAbilityGroup.AbilityGroup abilityGroup;
        /// <summary>
        /// Chance passed to LotteryService.IsWin; summed when merged and capped at Rate.Base
        /// afterwards.
        /// </summary>
        public int possibilityRate;
        public FoodAbilityGroup.AbilityConditionType conditionType;
        /// <summary>
        /// Text read by MeetsCondition: an element name or a whole-number percentage, depending on
        /// conditionType.
        /// </summary>
        public string conditionValue;
        public long power;
        public long additionalPower;

        public UserMonsterFoodAbility()
        {

        }

        /// <summary>
        /// Adds rate, power and additional power, e.g. rates 30 and 50 give 80; group, owner and
        /// condition are neither compared nor changed, so callers must only merge entries of the
        /// same group.
        /// </summary>
        public void Merge(UserMonsterFoodAbility userMonsterFoodAbility)
        {
            this.possibilityRate = this.possibilityRate + userMonsterFoodAbility.possibilityRate;
            this.power = this.power + userMonsterFoodAbility.power;
            this.additionalPower = this.additionalPower + userMonsterFoodAbility.additionalPower;
        }

        /// <summary>
        /// Copies all seven fields into a new instance so the result can be merged into without
        /// touching the source.
        /// </summary>
        public static UserMonsterFoodAbility Copy(UserMonsterFoodAbility userMonsterFoodAbility)
        {
            var umfa = new UserMonsterFoodAbility();
            umfa.abilityGroup = userMonsterFoodAbility.abilityGroup;
            umfa.additionalPower = userMonsterFoodAbility.additionalPower;
            umfa.conditionType = userMonsterFoodAbility.conditionType;
            umfa.conditionValue = userMonsterFoodAbility.conditionValue;
            umfa.owendUserMonsterId = userMonsterFoodAbility.owendUserMonsterId;
            umfa.possibilityRate = userMonsterFoodAbility.possibilityRate;
            umfa.power = userMonsterFoodAbility.power;
            return umfa;
        }

        /// <summary>
        /// 自チームを対象とする餌の能力かどうか
        /// </summary>
        /// <returns><c>true</c> 自チームを対象とする餌の能力, <c>false</c> 自キャラを対象とする餌の能力</returns>
        public bool IsTargetSelfTeam()
        {
            // These five groups are team-targeted; every other group counts as self-targeted
            // through IsTargetSelf, so each entry falls into exactly one of the two kinds of
            // query.
            return abilityGroup == FoodAbilityGroup.AbilityGroup.ResistAttackDown || 
                abilityGroup == FoodAbilityGroup.AbilityGroup.ResistCurePowerDown || 
                abilityGroup == FoodAbilityGroup.AbilityGroup.ResistSpeedDown || 
                abilityGroup == FoodAbilityGroup.AbilityGroup.ResistPoison ||
                abilityGroup == FoodAbilityGroup.AbilityGroup.ChainTimeUp;
        }

        /// <summary>
        /// 自キャラを対象とする餌の能力かどうか
        /// </summary>
        /// <returns><c>true</c> 自キャラを対象とする餌の能力, <c>false</c> 自チームを対象とする餌の能力.</returns>
        public bool IsTargetSelf()
        {
            return !IsTargetSelfTeam();
        }

        /// <summary>
        /// 餌の能力の条件が満たされているか
        /// </summary>
        /// <returns>満たされていれば、<c>true</c> 満たされていなければ、 <c>false</c>.</returns>
        /// <param name="team">Team.</param>
        /// <param name="monster">Monster.</param>
        public bool MeetsCondition(PlayerMonsterTeam team, PlayerBattleMonster monster)
        {
            // Default always holds, and any condition type not listed here never holds.
            switch (conditionType)
            {
                case FoodAbilityGroup.AbilityConditionType.Default:
                    return true;
                case FoodAbilityGroup.AbilityConditionType.Element:
                    // A null element value imposes no condition, while a null monster fails any
                    // named element.
                    if (conditionValue == null) return true;
                    if (monster == null) return false;
                    var elementCondition = Enum<Element>.Parse(conditionValue, true);
                    return monster.Param.Element == elementCondition;
                case FoodAbilityGroup.AbilityConditionType.LifePointLower:
                    {
                        // conditionValue must be whole-number text; int.Parse throws on null or
                        // non-numeric text. The check holds while team life is at or below that
                        // Rate applied to the team's max life.
                        var percentage = new Rate(int.Parse(conditionValue));
                        var lifePointLowerCondition = percentage.convert(team.MaxLifePoint);
                        return team.LifePoint <= lifePointLowerCondition;
                    }
                case FoodAbilityGroup.AbilityConditionType.LifePointUpper:
                    {
                        // Same parsing as the lower case; holds at or above the threshold, so at
                        // exactly the threshold both the lower and the upper condition hold.
                        var percentage = new Rate(int.Parse(conditionValue));
                        var lifePointUpperrCondition = percentage.convert(team.MaxLifePoint);
                        return team.LifePoint >= lifePointUpperrCondition;
                    }
                default:
                    return false;
            }
        }
    }
}
