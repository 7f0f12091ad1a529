/*
 * Builds the player team's side of battle presentation as Effect trees made with EffectUtils, for
 * the battle code to run. Most action hooks return an empty sequence, so the player side adds
 * nothing of its own when it acts. The work is in the Reaction overloads, which combine life point
 * animations, team voices, field shake and information text. The ReactionEnd overloads then finish
 * the life point display and refresh the status icons through OnReactionAfter. Initialize must run
 * before any reaction, because every reaction reads the controllers and team stored there.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Battle;

using UnityEngine;

namespace Selririx.Moefan.Controllers.Battle
{
    public class PlayerTeamBattleEffectController : BattleEffectController
    {
        /// <summary>
        /// These fields are assigned only in Initialize, and the reaction and refresh methods read
        /// them without a null check.
        /// </summary>
        private MonsterStatusIconsController monsterStatusIconsController;
        private PlayerTeamLifePointController playerTeamLifePointController;

        private GameObject playerTeamEffectPositionObject;

        /// <summary>
        /// The team is the source of monster voices, max life for the damage voice threshold, and
        /// the resist check for extra statuses.
        /// </summary>
        private PlayerMonsterTeam playerMonsterTeam;

        public PlayerTeamBattleEffectController()
        {
        }

        /// <summary>
        /// The constructor takes no arguments, so this call does the real setup and must come
        /// before any effect method is used.
        /// </summary>
        public void Initialize(
            MonsterStatusIconsController monsterStatusIconsController,
            PlayerTeamLifePointController playerTeamLifePointController,
            GameObject playerTeamEffectPositionObject,
            PlayerMonsterTeam playerMonsterTeam)
        {
            this.monsterStatusIconsController = monsterStatusIconsController;
            this.playerTeamLifePointController = playerTeamLifePointController;

            this.playerTeamEffectPositionObject = playerTeamEffectPositionObject;

            this.playerMonsterTeam = playerMonsterTeam;
        }

        /// <summary>
        /// スキル演出
        /// </summary>
        public override Effect CutIn(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
            // An empty Seq is how each hook here returns a no-op effect, so callers never receive
            // null.
            return EffectUtils.Seq();
        }
        /// <summary>
        /// 連鎖スキル演出
        /// </summary>
        public override Effect Chain(ActionResult actionResult)
        {
            return EffectUtils.Seq();
        }
        /// <summary>
        /// 行動開始演出
        /// </summary>
        public override Effect ActionBegin(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
            return EffectUtils.Seq();
        }
        /// <summary>
        /// ダメージ演出
        /// </summary>
        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
        {
            return EffectUtils.Seq();
        }
        /// <summary>
        /// 回復演出
        /// </summary>
        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
        {
            return EffectUtils.Seq();
        }
        /// <summary>
        /// 状態異常付加演出
        /// </summary>
        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
        {
            return EffectUtils.Seq();
        }
        /// <summary>
        /// スキル入替演出
        /// </summary>
        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ReplaceSkillResult replaceSkillResult)
        {
            return EffectUtils.Seq();
        }
        /// <summary>
        /// スキルレシピ回復演出
        /// </summary>
        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverRecastResult recoverRecastResult)
        {
            return EffectUtils.Seq();
        }
        /// <summary>
        /// 被ダメージ演出
        /// </summary>
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
        {
            // All effects for this hit go into a single Sync group: one life point effect per
            // damage detail, then one voice and one field shake.
            var sync = EffectUtils.Sync();
            foreach (var damage in attackResult.DamageDetails)
            {
                // Each damage detail passes both its FinalDamage and its LifeDamage, so a
                // multi-hit attack produces one life point effect per hit.
                sync.Add(EffectUtils.Exec(this.playerTeamLifePointController.DoDamagedEffect(damage.FinalDamage, damage.LifeDamage)));
            }

            // The voice is picked once per attack from the summed LifeDamage, not once per hit.
            sync.Add(EffectUtils.Exec(this.PlayDamageVoice(attackResult)));

            sync.Add(EffectUtils.Exec(becc.GetFieldController().ShakeField(0.5f, 0.5f)));

            return sync;
        }
        /// <summary>
        /// 被回復演出
        /// </summary>
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
        {
            Debug.Log("Reaction : " + abilityParameter.Ability);
            // The order is the recovery animation first and then, only for HealForReRaise, the
            // revive message.
            var seq = EffectUtils.Seq();
            seq.Add(EffectUtils.Exec(this.playerTeamLifePointController.DoRecoveredEffect(recoverResult.Recover)));

            if (abilityParameter.Ability == SkillParameter.Ability.HealForReRaise)
            {
                var texts = new List<string>();
                texts.Add("復活効果発動");
                // The message list holds a single line, shown with an argument of 1.
                seq.Add(EffectUtils.Exec(becc.GetBattleInformationController().Show(texts, 1)));
            }

            return seq;
        }
        /// <summary>
        /// 被状態異常付加演出
        /// </summary>
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
        {
            // Every player monster controller plays its own reaction to the status change,
            // alongside the team-level voice and shake.
            var playerMonsterControllers = becc.GetPlayerMonsterControllers();

            var sync = EffectUtils.Sync();
            foreach (var playerMonsterController in playerMonsterControllers)
            {
                sync.Add(playerMonsterController.Reaction(becc, abilityParameter, extraStatusChangeResult));
            }

            // The voice and shake need three things: a status is present, the team did not resist
            // it, and its setting marks it as a debuff. A resisted debuff, a buff or a null status
            // get only the per-monster reactions.
            if (extraStatusChangeResult.ExtraStatus != null
                && !extraStatusChangeResult.IsResist(playerMonsterTeam)
                && extraStatusChangeResult.ExtraStatus.ExtraStatus.Setting().IsDebuff)
            {
                sync.Add(EffectUtils.Exec(this.PlayReceiveDebuffVoice()));

                sync.Add(EffectUtils.Exec(becc.GetFieldController().ShakeField(0.5f, 0.5f)));
            }

            return sync;
        }
        /// <summary>
        /// スキル入替被演出
        /// </summary>
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ReplaceSkillResult replaceSkillResult)
        {
            return EffectUtils.Seq();
        }
        /// <summary>
        /// スキルレシピ被回復演出
        /// </summary>
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverRecastResult recoverRecastResult)
        {
            // One information line is built for each target, filled in with that target's name.
            List<string> texts = new List<string>();
            recoverRecastResult.Targets.ForEach(l =>
            {
                texts.Add("{0}のスキルの再使用ターンが回復".Formats(l.GetName()));
            });

            // The information lines come first in the sequence, and the recast update runs after
            // them.
            var seq = EffectUtils.Seq(
                    EffectUtils.Exec(becc.GetBattleInformationController().Show(texts, 0.5f)),
                    EffectUtils.Exec(this.SendChangeSkillRecast())
                );

            return seq;
        }

        /// <summary>
        /// The coroutine yields once, then calls RecoverRecast(0, true) on every skill of every
        /// monster in the player team.
        /// </summary>
        private IEnumerator SendChangeSkillRecast()
        {
            yield return null;

            this.playerMonsterTeam.GetMonsters().ForEach(l =>
            {
                l.Skills.ForEach(ll => ll.RecoverRecast(0, true));
            });
        }

        private IEnumerator PlayDamageVoice(AttackResult attackResult)
        {
            // LifeDamage of each detail is converted with Wrap and summed into a long, so large
            // per-hit totals are added without int arithmetic.
            var damages = attackResult.DamageDetails.Map(l => l.LifeDamage.Wrap());

            long totalDamage = 0;
            damages.ForEach(l => totalDamage += l);

            long maxLifePoint = playerMonsterTeam.MaxLifePoint;

            // One image id is taken per team monster, so every team member voices the reaction
            // together.
            var ids = playerMonsterTeam.GetMonsters().Map(l => l.Param.Monster.GetImageId().Wrap());

            // The threshold is a quarter of team max life. With MaxLifePoint 4000, rate is 1000: a
            // total of 1000 plays DamageLarge and 999 plays DamageSmall.
            float rate = maxLifePoint * 0.25f;
            if (totalDamage >= rate)
            {
                SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.PlayMultiMonsterVoice(ids, VoiceType.DamageLarge);
            }
            else
            {
                SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.PlayMultiMonsterVoice(ids, VoiceType.DamageSmall);
            }

            yield return null;
        }

        /// <summary>
        /// A received debuff always uses the DamageMedium voice for the whole team, no matter how
        /// strong the status is.
        /// </summary>
        private IEnumerator PlayReceiveDebuffVoice()
        {
            var ids = playerMonsterTeam.GetMonsters().Map(l => l.Param.Monster.GetImageId().Wrap());
            SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.PlayMultiMonsterVoice(ids, VoiceType.DamageMedium);

            yield return null;
        }

        /// <summary>
        /// 演出後の情報反映(Damage)
        /// </summary>
        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
        {
            // The damage end groups the life point end effect with the status icon refresh.
            var sync = EffectUtils.Sync();
            sync.Add(EffectUtils.Exec(this.playerTeamLifePointController.DoDamageEndedEffect()));
            sync.Add(EffectUtils.Exec(this.OnReactionAfter(becc)));
            return sync;
        }

        /// <summary>
        /// 演出後の情報反映(Recover)
        /// </summary>
        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
        {
            // Recovery needs no life point end step, so it only refreshes the status icons.
            return EffectUtils.Seq(
                EffectUtils.Exec(this.OnReactionAfter(becc))
                );
        }

        /// <summary>
        /// 演出後の情報反映(ExtraStatus)
        /// </summary>
        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
        {
            // The information effect is built once before the branch and added in both paths. The
            // icon refresh is added last, so icons update after any text.
            var seq = EffectUtils.Seq();

            var informationEffect = ShowExtraStatusInformation(becc, extraStatusChangeResult);

            // When the team resisted, the resist visual plays first and the information effect
            // follows it in the sequence.
            if (extraStatusChangeResult.IsResist(playerMonsterTeam))
            {
                seq.Add(EffectUtils.Exec(this.ShowResistEffect(becc)));

                seq.Add(informationEffect);
            }
            else
            {
                seq.Add(informationEffect);
            }

            seq.Add(EffectUtils.Exec(this.OnReactionAfter(becc)));

            return seq;
        }

        /// <summary>
        /// The named effect object is created, and every step yielded by
        /// EffectFromBattleEffectSetting is passed upward, so the sequence holding this coroutine
        /// waits until the effect ends.
        /// </summary>
        private IEnumerator ShowResistEffect(BattleEffectControllerContainer becc)
        {
            GameObject effect = this.CreateEffect(becc, this, "p2p_resist2");

            var ee = this.EffectFromBattleEffectSetting(effect, EffectUtils.Seq(), false);

            while (ee.MoveNext())
            {
                yield return ee.Current;
            }
        }

        /// <summary>
        /// 演出後の情報反映(SkillReplace)
        /// </summary>
        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ReplaceSkillResult replaceSkillResult)
        {
            return EffectUtils.Seq();
        }

        /// <summary>
        /// 演出後の情報反映(RecoverRecast)
        /// </summary>
        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverRecastResult recoverRecastResult)
        {
            // Recast recovery ends with the icon refresh only; the recast values themselves change
            // in SendChangeSkillRecast during Reaction.
            return EffectUtils.Seq(
                EffectUtils.Exec(this.OnReactionAfter(becc))
                );
        }

        /// <summary>
        /// 演出後の情報反映(アクション)
        /// </summary>
        public override Effect ActionEnd(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
            return EffectUtils.Seq();
        }

        /// <summary>
        /// This is a public entry point for refreshing the status icons outside the effect flow,
        /// for example when other code changes a status directly.
        /// </summary>
        public void OnMayChangeStatus()
        {
            this.RefreshMonsterStatusIcons();
        }

        private void RefreshMonsterStatusIcons()
        {
            this.monsterStatusIconsController.RefreshIcons();
        }

        /// <summary>
        /// The refresh runs before the single yield, so icons are already updated when the
        /// coroutine first returns. The container argument is not read.
        /// </summary>
        private IEnumerator OnReactionAfter(BattleEffectControllerContainer bcc)
        {
            OnMayChangeStatus();

            yield return null;
        }

        /// <summary>
        /// This exposes the same team instance given to Initialize, not a copy made here.
        /// </summary>
        public PlayerMonsterTeam GetPlayerMonsterTeam()
        {
            return this.playerMonsterTeam;
        }
    }
}
