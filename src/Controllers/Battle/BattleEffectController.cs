/*
 * Plays battle visual effects, builds the messages for status changes, and counts treasure drops
 * for the battle result. BattleTreasureContainer adds the monster and food drops from this session
 * to totals copied from a BattleSession. BattleEffectController is the abstract base class for
 * battle effect controllers. Its subclasses return an Effect for each phase of an action and each
 * result type. DoEffect finds the target's controller through a BattleEffectControllerContainer
 * and can create an effect prefab that the target positions and parents. It then runs the target's
 * reaction Effect and passes on each nested step, so the caller's coroutine waits on every one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using Selririx.Framework;
using Selririx.Moefan.Controllers;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.Battle;
using Ability = Selririx.Moefan.Models.Battle.Ability;

namespace Selririx.Moefan.Controllers.Battle
{
    /// <summary>
    /// Pairs a dropped food with its quantity; the constructor sets both values, and they can only
    /// be read after that.
    /// </summary>
    public class BattleTreasureFood
    {
        public BattleTreasureFood(Food food, long itemCount)
        {
            Food = food;
            ItemCount = itemCount;
        }

        public Food Food { get; private set; }
        public long ItemCount { get; private set; }
    }

    public class BattleTreasureContainer
    {
        /// <summary>
        /// Monster drops recorded in this session; the Get*TreasureCount methods count them by
        /// rarity.
        /// </summary>
        private List<QuestMonsterDrop> drops;
        /// <summary>
        /// Totals copied from a BattleSession by PlayBackByBattleSession; they stay zero until it
        /// is called and are added on top of the counts taken from the drop lists.
        /// </summary>
        private int otherNormalTreasureCount;
        private int otherRareTreasureCount;
        private int otherSuperRareTreasureCount;

        /// <summary>
        /// Food drops recorded in this session; the food getters count entries in this list, so two
        /// AddDrop calls for a normal food with itemCount 5 and 3 add 2 to
        /// GetNormalTreasureFoodCount.
        /// </summary>
        private List<BattleTreasureFood> dropFoods;
        private long otherNormalTreasureFoodCount;
        private long otherRareTreasureFoodCount;
        private long otherSuperRareTreasureFoodCount;
        
        public BattleTreasureContainer()
        {
            // Both lists start empty, so before any drop is added the getters return only the
            // copied totals.
            this.drops = new List<QuestMonsterDrop>();
            this.dropFoods = new List<BattleTreasureFood>();
        }

        public void AddDrop(QuestMonsterDrop drop)
        {
            this.drops.Add (drop);
        }

        public void AddDrop(Food food, long itemCount)
        {
            this.dropFoods.Add(new BattleTreasureFood(food, itemCount));
        }
        
        /// <summary>
        /// Assigns all six copied totals rather than adding to them, so a second call keeps only
        /// the last session's values; drops added through AddDrop are not affected.
        /// </summary>
        public void PlayBackByBattleSession(BattleSession battleSession)
        {
            this.otherNormalTreasureCount = battleSession.normalTreasureCount;
            this.otherRareTreasureCount = battleSession.rareTreasureCount;
            this.otherSuperRareTreasureCount = battleSession.superRareTreasureCount;
            this.otherNormalTreasureFoodCount = battleSession.normalTreasureFoodCount;
            this.otherRareTreasureFoodCount = battleSession.rareTreasureFoodCount;
            this.otherSuperRareTreasureFoodCount = battleSession.superRareTreasureFoodCount;
        }

        public int GetNormalTreasureCount()
        {
            // Counts drops whose monster rarity is normal and adds the copied total; for example,
            // 3 normal drops with otherNormalTreasureCount 2 give 5. The rare and super rare
            // getters work the same way.
            return this.drops.Filter (l => Monster.IsNormalRarity(l.monster.monster.rarity)).Count + this.otherNormalTreasureCount;
        }
        
        public int GetRareTreasureCount()
        {
            return this.drops.Filter (l => Monster.IsRareRarity(l.monster.monster.rarity)).Count + this.otherRareTreasureCount;
        }
        
        public int GetSuperRareTreasureCount()
        {
            return this.drops.Filter (l => Monster.IsSuperRareRarity(l.monster.monster.rarity)).Count + this.otherSuperRareTreasureCount;
        }

        public long GetNormalTreasureFoodCount()
        {
            // The filtered Count is an int and is widened to long before the copied food total is
            // added.
            return this.dropFoods.Filter(l => Food.IsNormalRarity(l.Food.rarity)).Count + otherNormalTreasureFoodCount;
        }

        public long GetRareTreasureFoodCount()
        {
            return this.dropFoods.Filter(l => Food.IsRareRarity(l.Food.rarity)).Count + otherRareTreasureFoodCount;
        }

        public long GetSuperRareTreasureFoodCount()
        {
            return this.dropFoods.Filter(l => Food.IsSuperRareRarity(l.Food.rarity)).Count +
                   otherSuperRareTreasureFoodCount;
        }
    }

    /// <summary>
    /// Each abstract method returns the Effect for one phase of an action, and the overloads choose
    /// the presentation by result type; the protected helpers below are shared by all subclasses.
    /// </summary>
    public abstract class BattleEffectController : SelririxMonoBehaviour
    {
        public abstract Effect CutIn(BattleEffectControllerContainer becc, ActionResult actionResult);
        public abstract Effect Chain(ActionResult actionResult);
        public abstract Effect ActionBegin(BattleEffectControllerContainer becc, ActionResult actionResult);

        public abstract Effect Action(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter,
            AttackResult attackResult);

        public abstract Effect Action(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter,
            RecoverResult recoverResult);

        public abstract Effect Action(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter,
            ExtraStatusChangeResult extraStatusChangeResult);

        public abstract Effect Action(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter,
            ReplaceSkillResult replaceSkillResult);

        public abstract Effect Action(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter,
            RecoverRecastResult recoverRecastResult);

        public abstract Effect Reaction(BattleEffectControllerContainer becc,
            Ability.AbilityParameter abilityParameter, AttackResult attackResult);

        public abstract Effect Reaction(BattleEffectControllerContainer becc,
            Ability.AbilityParameter abilityParameter, RecoverResult recoverResult);

        public abstract Effect Reaction(BattleEffectControllerContainer becc,
            Ability.AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult);

        public abstract Effect Reaction(BattleEffectControllerContainer becc,
            Ability.AbilityParameter abilityParameter, ReplaceSkillResult replaceSkillResult);

        public abstract Effect Reaction(BattleEffectControllerContainer becc,
            Ability.AbilityParameter abilityParameter, RecoverRecastResult recoverRecastResult);

        public abstract Effect ReactionEnd(BattleEffectControllerContainer becc,
            Ability.AbilityParameter abilityParameter, AttackResult attackResult);

        public abstract Effect ReactionEnd(BattleEffectControllerContainer becc,
            Ability.AbilityParameter abilityParameter, RecoverResult recoverResult);

        public abstract Effect ReactionEnd(BattleEffectControllerContainer becc,
            Ability.AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult);

        public abstract Effect ReactionEnd(BattleEffectControllerContainer becc,
            Ability.AbilityParameter abilityParameter, ReplaceSkillResult replaceSkillResult);

        public abstract Effect ReactionEnd(BattleEffectControllerContainer becc,
            Ability.AbilityParameter abilityParameter, RecoverRecastResult recoverRecastResult);

        public abstract Effect ActionEnd(BattleEffectControllerContainer becc, ActionResult actionResult);

        /// <summary>
        /// Plays an instantiated effect prefab together with the reaction; a BattleAudioPlayEffect
        /// component starts its sound as a separate coroutine, so the sound does not delay the
        /// visual sequence.
        /// </summary>
        protected virtual IEnumerator EffectFromBattleEffectSetting(GameObject effect, Effect reaction,
            bool isCritical)
        {
            var battleAudioPlayEffect = effect.GetComponent<BattleAudioPlayEffect>();
            if (battleAudioPlayEffect != null)
            {
                StartCoroutine(battleAudioPlayEffect.StartEffect(isCritical));
            }
            
			// With a BattleEffectSetting, that component decides when the reaction's Execute
			// sequence runs inside its own sequence; its steps are yielded one by one so this
			// coroutine waits on each.
			var battleEffectSetting = effect.GetComponent<BattleEffectSetting>();
            if (battleEffectSetting != null)
            {
                var e = battleEffectSetting.Effect(reaction.Execute());
                while (e.MoveNext())
                {
                    yield return e.Current;
                }
            }
            else
            {
                // Without a BattleEffectSetting, the prefab's EffectSecond value sets the delay:
                // with effectSecond 0.5 the reaction starts half a second after the prefab
                // appears.
                var effectSecond = effect.GetComponent<EffectSecond>().effectSecond;
                yield return new WaitForSeconds(effectSecond);
                var v = RunEffect(reaction, 0f);
                while (v.MoveNext())
                {
                    yield return v.Current;
                }
            }
        }

        /// <summary>
        /// Waits waitSecond, then runs the Effect and yields each of its steps so the outer
        /// coroutine waits on them too.
        /// </summary>
        private IEnumerator RunEffect(Effect e, float waitSecond)
        {
            yield return new WaitForSeconds(waitSecond);
            var ee = e.Execute();
            while (ee.MoveNext())
            {
                yield return ee.Current;
            }
        }

        /// <summary>
        /// Main path for showing a reaction: the target controller is looked up in becc by the
        /// parameter's TargetObject, and reactionEffect receives that controller and builds the
        /// Effect to play.
        /// </summary>
        protected IEnumerator DoEffect(BattleEffectControllerContainer becc, Ability.AbilityParameter parameter,
            Func<BattleEffectController, Effect> reactionEffect, bool isCritical = false)
        {
            var targetController = becc.GetByBattleObject(parameter.TargetObject);
            // With no EffectPattern there is no prefab: the reaction runs on its own and
            // isCritical is not used.
            if (parameter.EffectPattern == null)
            {
                var effect = reactionEffect(targetController);
                var exec = effect.Execute();
                while (exec.MoveNext())
                {
                    yield return exec.Current;
                }
            }
            else
            {
                // The prefab is created and placed before reactionEffect is called, so the
                // target's Effect is built after the effect object exists.
                var effect = this.CreateEffect(becc, targetController, parameter.EffectPattern);

                var e = this.EffectFromBattleEffectSetting(effect, reactionEffect(targetController), isCritical);
                while (e.MoveNext())
                {
                    yield return e.Current;
                }
            }
        }

        /// <summary>
        /// Loads the prefab named by effectPattern through BattleResourceManager and instantiates
        /// it, lets the target controller choose its parent, and starts any positioner or shooter
        /// component with the target position.
        /// </summary>
        protected GameObject CreateEffect(BattleEffectControllerContainer becc, BattleEffectController targetController,
            string effectPattern)
        {
            // The position is taken from the target before the new object is parented and is
            // passed to both optional components below.
            var position = targetController.GetTargetPosition(this);
            var loadEffectPrefab = BattleResourceManager.Instance.LoadBattleEffect(effectPattern);
            var effect = GameObject.Instantiate(loadEffectPrefab) as GameObject;
            targetController.SetEffectParent(this, effect);
            var effectAdditiveCameraObjectPositioner = effect.GetComponent<EffectAdditiveCameraObjectPositioner>();
            if (effectAdditiveCameraObjectPositioner != null)
            {
                effectAdditiveCameraObjectPositioner.Initialize(position);
            }
            var abstractShooter = effect.GetComponent<AbstractShooter>();
            if (abstractShooter != null)
            {
                abstractShooter.Initialize(position);
                // The shooter coroutine runs on this controller, not on the target, and nothing
                // here waits for it; Unity stops it if this controller's object is deactivated or
                // destroyed.
                StartCoroutine(abstractShooter.Shoot());
            }
            return effect;
        }

        /// <summary>
        /// Subclasses can override this to aim effects elsewhere; ownerTargetController is the
        /// controller that started the effect, and this default ignores it and returns its own
        /// position.
        /// </summary>
        protected virtual Vector3 GetTargetPosition(BattleEffectController ownerTargetController)
        {
            return this.gameObject.transform.position;
        }

        /// <summary>
        /// By default the effect is attached under this controller's transform; overrides can pick
        /// another parent based on the owner.
        /// </summary>
        protected virtual void SetEffectParent(BattleEffectController ownerTargetController, GameObject effect)
        {
            this.transform.AppendChild(effect.transform, false);
        }

        /// <summary>
        /// Shows the status texts for one second in the battle information window; if the list is
        /// empty, Show returns without opening a window.
        /// </summary>
        protected Effect ShowExtraStatusInformation(BattleEffectControllerContainer becc,
            ExtraStatusChangeResult extraStatusChangeResult)
        {
            return EffectUtils.Exec(becc.GetBattleInformationController()
                .Show(GetExtraStatusInformationTexts(extraStatusChangeResult), 1.0f));
        }

        /// <summary>
        /// Builds the message lines for a status change. The wording depends on whether this
        /// controller is the player team, the enemy team, a single player or enemy monster, or
        /// something else. A resisted change gets the blocked message instead of the applied one.
        /// </summary>
        protected List<string> GetExtraStatusInformationTexts(ExtraStatusChangeResult extraStatusChangeResult)
        {
            var texts = new List<String>();

            if (extraStatusChangeResult.ExtraStatus != null)
            {
                var extraStatusName =
                    extraStatusChangeResult.ExtraStatus.ExtraStatus.Setting().Name;
                
                // A status with no setting name produces no text.
                if (!extraStatusName.IsNullOrEmpty())
                {
                    // Team controllers add one line for the whole side, worded for allies or
                    // enemies, and check resistance against the whole team.
                    if (this is PlayerTeamBattleEffectController)
                    {
                        if (extraStatusChangeResult.IsResist(
                            (this as PlayerTeamBattleEffectController).GetPlayerMonsterTeam()))
                        {
                            texts.Add(string.Format("{0}の効果を防御した", extraStatusName));
                        }
                        else
                        {
                            texts.Add(string.Format("味方全体に{0}の効果", extraStatusName));
                        }
                    }
                    else if (this is EnemyTeamBattleEffectController)
                    {
                        if (extraStatusChangeResult.IsResist(
                            (this as EnemyTeamBattleEffectController).GetEnemyMonsterTeam()))
                        {
                            texts.Add(string.Format("{0}の効果を防御した", extraStatusName));
                        }
                        else
                        {
                            texts.Add(string.Format("敵全体に{0}の効果", extraStatusName));
                        }
                    }
                    else
                    {
                        // Single-monster controllers check resistance against their own monster.
                        var isResist = false;
                        if (this is PlayerBattleEffectController)
                        {
                            isResist =
                                extraStatusChangeResult.IsResist(
                                    (this as PlayerBattleEffectController).GetPlayerBattleMonster());
                        }
                        else if (this is EnemyBattleEffectController)
                        {
                            isResist =
                                extraStatusChangeResult.IsResist(
                                    (this as EnemyBattleEffectController).GetEnemyBattleMonster());
                        }
                        else
                        {
                            // Any other controller treats the change as resisted when it has a
                            // Client but no Targets.
                            isResist = extraStatusChangeResult.Targets.IsEmpty() &&
                                       extraStatusChangeResult.Client != null;
                        }

                        if (isResist)
                        {
                            texts.Add(string.Format("{0}の効果を防御した", extraStatusName));
                        }
                        else
                        {
                            // Adds one line per target: BattleMonster targets are named, and other
                            // targets get the unnamed line.
                            foreach (var target in extraStatusChangeResult.Targets)
                            {
                                if (target is BattleMonster)
                                {
                                    var targetBattleMosnter = target as BattleMonster;
                                    texts.Add(string.Format("{0}に{1}の効果", targetBattleMosnter.GetName(),
                                        extraStatusName));
                                }
                                else
                                {
                                    texts.Add(string.Format("{0}の効果", extraStatusName));
                                }
                            }
                        }
                    }
                }
            }


            // Statuses removed by the change get their own lines after any applied one, and team
            // controllers again use wording for the whole side.
            if (extraStatusChangeResult.RecoverExtraStatus != null)
            {
                foreach (var extraStatus in extraStatusChangeResult.RecoverExtraStatus)
                {
                    var extraStatusName =
                        extraStatus.ExtraStatus.Setting().Name;
                    
                    if (!extraStatusName.IsNullOrEmpty())
                    {
                        if (this is PlayerTeamBattleEffectController)
                        {
                            texts.Add(string.Format("味方全体の{0}の効果を解除", extraStatusName));
                        }
                        else if (this is EnemyTeamBattleEffectController)
                        {
                            texts.Add(string.Format("敵全体の{0}の効果を解除", extraStatusName));
                        }
                        else
                        {
                            foreach (var target in extraStatusChangeResult.Targets)
                            {
                                if (target is BattleMonster)
                                {
                                    var targetBattleMosnter = target as BattleMonster;
                                    texts.Add(string.Format("{0}の{1}の効果を解除", targetBattleMosnter.GetName(),
                                        extraStatusName));
                                }
                                else
                                {
                                    texts.Add(string.Format("{0}の効果を解除", extraStatusName));
                                }

                            }
                        }


                    }
                }
            }

            // Distinct removes repeated lines; for example, two targets that are not monsters both
            // produce the same unnamed line, and only one is kept.
            return texts.Distinct().ToList();
        }
    }
}
