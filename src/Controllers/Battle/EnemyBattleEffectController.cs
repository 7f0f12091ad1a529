/*
 * Plays the on-screen side of one enemy monster's battle turn. Each override returns an Effect
 * built with EffectUtils Seq, Sync, Exec and Wait for the caller to run, and most return an empty
 * sequence while isShow is false. Initialize must run before any effect method, because they use
 * the monster, controllers and prefabs it stores. Attack reactions queue a damage or reflect
 * effect for each hit on this monster. The attack ReactionEnd then drains the gauge and, once the
 * monster dies, hides it, plays the death effect and drops a treasure or food box, raising
 * onDropTreasure or onDropTreasureFood.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Battle;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ability = Selririx.Moefan.Models.Battle.Ability;

namespace Selririx.Moefan.Controllers.Battle
{
    public class EnemyBattleEffectController : BattleEffectController
    {
        /// <summary>
        /// Duration handed to the short cut-in controller; enemySkillCutInWaitSecond is handed to
        /// it alongside as the hold time.
        /// </summary>
        private float enemySkillCutInSecond = 0.25f;

        private float enemySkillCutInWaitSecond = 0.8f;

        private float enemyAttackEffectSecond = 0.5f;

        /// <summary>
        /// Used as the duration of the damaged image effect and the life or barrier tween, and as
        /// the wait after each hit; the damage text gets twice this, 0.8 s with the default.
        /// </summary>
        private float enemyMonsterDamagedEffectSecond = 0.4f;

        private float enemyMonsterRecoverEffectSecond = 0.4f;

        /// <summary>
        /// DoDamageEnded both passes this to the gauge drain and waits this long before checking
        /// for death.
        /// </summary>
        private float enemyMonsterDamagedGaugeEffectSecond = 0.1f;

        private float enemyMonsterDiedEffectSecond = 0.8f;

        private EnemyBattleMonster monster;

        private EnemyMonsterController enemyMonsterController;

        private EnemyMonsterImageController enemyMonsterImageController;

        private EnemyMonsterLifePointController enemyMonsterLifePointController;

        private EnemyMonsterDamagedTextController enemyMonsterDamagedTextController;

        private BarrierLifePointController barrierLifePointController;

        private GameObject monsterWarnSkillCutInPrefab;

        private GameObject monsterSkillCutInPrefab;

        private GameObject stunEffectPrefab;

        private GameObject enemyDiedEffectPrefab;

        private GameObject droppableTreasurePrefab;

        /// <summary>
        /// Handle of the running ShowStunEffect loop, or null when none runs; the
        /// ExtraStatusChangeResult ReactionEnd checks it so a second loop is not started over an
        /// active one.
        /// </summary>
        private Coroutine stunEffect;

        /// <summary>
        /// Starts false until SetShow(true); DoDamageEnded sets it false on death, so later effect
        /// calls return empty sequences and the death handling runs only once.
        /// </summary>
        private bool isShow;

        /// <summary>
        /// Non-null while a death effect object exists, so repeated death handling does not spawn
        /// more; cleared after the drop finishes.
        /// </summary>
        private GameObject enemyDiedEffectObject;

        private GameObject effectPositionObject;

        /// <summary>
        /// Both events start with an empty delegate, so raising them with no subscribers does not
        /// throw.
        /// </summary>
        public event Action<QuestMonsterDrop> onDropTreasure = delegate { };

        public event Action<Food, long> onDropTreasureFood = delegate { };

        private FoodService foodService;

        /// <summary>
        /// foodService is built here because DropTreasureFood needs it to look up dropped food.
        /// </summary>
        void Awake()
        {
            foodService = new FoodService(new FoodDao());
        }

        /// <summary>
        /// Stores the monster, its controllers and the prefabs; the effect methods read these
        /// fields, so this must be called first.
        /// </summary>
        public void Initialize(EnemyBattleMonster monster, EnemyMonsterController enemyMonsterController, EnemyMonsterImageController enemyMonsterImageController, EnemyMonsterLifePointController enemyMonsterLifePointController, EnemyMonsterDamagedTextController enemyMonsterDamagedTextController, BarrierLifePointController barrierLifePointController, GameObject monsterWarnSkillCutIn, GameObject monsterSkillCutIn, GameObject stunEffectPrefab, GameObject enemyDiedEffectPrefab, GameObject droppableTreasurePrefab, GameObject effectPositionObject)
        {
            this.monster = monster;
            this.enemyMonsterController = enemyMonsterController;
            this.enemyMonsterImageController = enemyMonsterImageController;
            this.enemyMonsterLifePointController = enemyMonsterLifePointController;
            this.enemyMonsterDamagedTextController = enemyMonsterDamagedTextController;
            this.barrierLifePointController = barrierLifePointController;
            monsterWarnSkillCutInPrefab = monsterWarnSkillCutIn;
            monsterSkillCutInPrefab = monsterSkillCutIn;
            this.stunEffectPrefab = stunEffectPrefab;
            this.enemyDiedEffectPrefab = enemyDiedEffectPrefab;
            this.droppableTreasurePrefab = droppableTreasurePrefab;
            this.effectPositionObject = effectPositionObject;
        }

        public void SetShow(bool isShow)
        {
            this.isShow = isShow;
        }

        /// <summary>
        /// With a prior warning active, plays the full cut-in using the monster's battle image;
        /// otherwise plays the short cut-in with the two enemy cut-in durations.
        /// </summary>
        public override Effect CutIn(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
            if (!isShow)
                return EffectUtils.Seq();
            // 直前予告
            if (monster.IsPrevWarn())
            {
                var effect = GameObject.Instantiate(monsterWarnSkillCutInPrefab);

                // The cut-in is parented under the player team's effect controller, with
                // worldPositionStays false so it keeps its own local layout.
                effect.transform.SetParent(becc.GetPlayerTeamBattleEffectController().transform, false);

                // NOTE:直前予告は画像しか使用しない
                var battleImage = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleImage(monster.Param.Monster.GetBattleImageId());

                // The large monster position supplies both the center point and the size passed to
                // DoCutIn.
                var pos = SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadMonsterPosition(monster.Param.Monster.GetBattleImageId());

                var controller = effect.GetComponent<MonsterSkillEffectController>();
                return
                    EffectUtils.Exec(
                        controller.DoCutIn(
                            actionResult.Skill, null, monster.Param.Element, battleImage
                                , pos.Large().MiddleCenter(), pos.Large().Size()));
            }
            else
            {
                // ボイスやSEが存在しないので、画像だけ出します
                var effect = GameObject.Instantiate(monsterSkillCutInPrefab);
                effect.transform.SetParent(becc.GetPlayerTeamBattleEffectController().transform, false);
                var controller = effect.GetComponent<MonsterSkillShortEffectController>();
                return
                    EffectUtils.Exec(controller.DoCutIn(monster, actionResult.Skill, enemySkillCutInSecond, enemySkillCutInWaitSecond));
            }
        }

        /// <summary>
        /// Enemies show nothing for chains or at action begin.
        /// </summary>
        public override Effect Chain(ActionResult actionResult)
        {
            return EffectUtils.Seq();
        }

        public override Effect ActionBegin(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
            return EffectUtils.Seq();
        }

        public override Effect Action(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, AttackResult attackResult)
        {
            if (!isShow)
                return EffectUtils.Seq();
            // The lambda asks each target controller for its matching Reaction, and DoAction hands
            // it to DoEffect.
            return DoAction(becc, abilityParameter, l => l.Reaction(becc, abilityParameter, attackResult));
        }

        public override Effect Action(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, RecoverResult recoverResult)
        {
            if (!isShow)
                return EffectUtils.Seq();
            return DoAction(becc, abilityParameter, l => l.Reaction(becc, abilityParameter, recoverResult));
        }

        public override Effect Action(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
        {
            if (!isShow)
                return EffectUtils.Seq();
            return DoAction(becc, abilityParameter, l => l.Reaction(becc, abilityParameter, extraStatusChangeResult));
        }

        /// <summary>
        /// Skill replacement has no enemy effect, and returns empty without checking isShow.
        /// </summary>
        public override Effect Action(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, ReplaceSkillResult replaceSkillResult)
        {
            return EffectUtils.Seq();
        }

        public override Effect Action(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, RecoverRecastResult recoverRecastResult)
        {
            if (!isShow)
                return EffectUtils.Seq();
            return DoAction(becc, abilityParameter, l => l.Reaction(becc, abilityParameter, recoverRecastResult));
        }

        public override Effect Reaction(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, AttackResult attackResult)
        {
            if (!isShow)
                return EffectUtils.Seq();

            var seq = EffectUtils.Seq();

            // Only hits whose target is this monster are shown; a reflected hit plays the reflect
            // effect with no extra wait, while any other hit plays its damage followed by a wait
            // of enemyMonsterDamagedEffectSecond, so hits play one after another.
            foreach (var damageDetail in attackResult.DamageDetails)
            {
                if (damageDetail.Target == monster)
                {
                    if (damageDetail.IsReflect)
                    {
                        seq.Add(EffectUtils.Exec(DoReflectEffect(becc)));
                    }
                    else
                    {
                        seq.Add(EffectUtils.Exec(DoDamaged(damageDetail)));
                        seq.Add(EffectUtils.Wait(enemyMonsterDamagedEffectSecond));
                    }
                }
            }

            return seq;
        }

        /// <summary>
        /// Creates the "e2e_reflect" effect with this controller as owner and forwards every yield
        /// of the setting's enumerator, so the caller waits until it ends.
        /// </summary>
        public IEnumerator DoReflectEffect(BattleEffectControllerContainer becc)
        {
            var effect = CreateEffect(becc, this, "e2e_reflect");
            var e = EffectFromBattleEffectSetting(effect, EffectUtils.Seq(), false);
            while (e.MoveNext())
            {
                yield return e.Current;
            }
        }

        public override Effect Reaction(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, RecoverResult recoverResult)
        {
            if (!isShow)
                return EffectUtils.Seq();
            // Healing is shown only as the life gauge recovering by the recovered amount over
            // enemyMonsterRecoverEffectSecond.
            return
                EffectUtils.Seq(
                    EffectUtils.Exec(enemyMonsterLifePointController.DoRecoveredEffect(recoverResult.Recover, enemyMonsterRecoverEffectSecond))
                );
        }

        public override Effect Reaction(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
        {
            return EffectUtils.Seq();
        }

        public override Effect Reaction(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, ReplaceSkillResult replaceSkillResult)
        {
            return EffectUtils.Seq();
        }

        public override Effect Reaction(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, RecoverRecastResult recoverRecastResult)
        {
            if (!isShow)
                return EffectUtils.Seq();
            var texts = new List<string>();
            // Adds one information line per target, built from that target's name, and the lines
            // are shown for 0.5 s.
            recoverRecastResult.Targets.ForEach(l => texts.Add("{0}のスキルの再使用ターンが回復".Formats(l.GetName())));

            return EffectUtils.Exec(becc.GetBattleInformationController().Show(texts, 0.5f));
        }

        /// <summary>
        /// Runs the gauge drain and death handling alongside DoAfter, which notifies the enemy team
        /// controller of a possible status change.
        /// </summary>
        public override Effect ReactionEnd(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, AttackResult attackResult)
        {
            var seq = EffectUtils.Seq();
            if (!isShow)
                return seq;
            seq.Add(EffectUtils.Exec(DoDamageEnded(becc)));
            return EffectUtils.Sync(seq, EffectUtils.Exec(DoAfter(becc)));
        }

        public override Effect ReactionEnd(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, RecoverResult recoverResult)
        {
            return EffectUtils.Seq();
        }

        public override Effect ReactionEnd(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
        {
            var seq = EffectUtils.Seq();
            if (!isShow)
                return seq;
            // Status text and the stun loop are started only while the monster is still alive.
            if (enemyMonsterController.GetMonster().IsAlive())
            {
                // Status text is skipped for whole-team targets (OtherTeam or SelfTeam) and shown
                // for every other target kind.
                if (abilityParameter.Target != SkillParameter.Target.OtherTeam
                    && abilityParameter.Target != SkillParameter.Target.SelfTeam)
                {
                    seq.Add(ShowExtraStatusInformation(becc, extraStatusChangeResult));
                }
                // The stun loop starts only when the monster is stunned and no loop is already
                // running.
                if (monster.IsStun() && stunEffect == null)
                {
                    seq.Add(EffectUtils.Exec(StartStunEffect()));
                }
            }
            return EffectUtils.Sync(seq, EffectUtils.Exec(DoAfter(becc)));
        }

        public override Effect ReactionEnd(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, ReplaceSkillResult replaceSkillResult)
        {
            return EffectUtils.Seq();
        }

        public override Effect ReactionEnd(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, RecoverRecastResult recoverRecastResult)
        {
            return EffectUtils.Seq();
        }

        /// <summary>
        /// Runs DoAfter even when hidden, since it has no isShow check.
        /// </summary>
        public override Effect ActionEnd(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
            var seq = EffectUtils.Seq();
            seq.Add(EffectUtils.Exec(DoAfter(becc)));
            return seq;
        }

        /// <summary>
        /// The ability effect and the attack motion run at the same time inside a Sync.
        /// </summary>
        private Effect DoAction(BattleEffectControllerContainer becc, Ability.AbilityParameter abilityParameter, Func<BattleEffectController, Effect> effectCreator)
        {
            var sync = EffectUtils.Sync();
            sync.Add(EffectUtils.Exec(DoEffect(becc, abilityParameter, l => effectCreator(l), false)));

            // Poison and reflect fixed attacks are not the monster's own strike, so they get no
            // attack motion.
            var notAction = (abilityParameter.Ability == SkillParameter.Ability.FixedAttackByPoison
                             || abilityParameter.Ability == SkillParameter.Ability.FixedAttackByReflect);

            if (!notAction)
            {
                // The attack motion and then its reset run in sequence, alongside the ability
                // effect.
                sync.Add(EffectUtils.Seq(
                    EffectUtils.Exec(enemyMonsterImageController.DoAttackEffect(enemyAttackEffectSecond)),
                    EffectUtils.Exec(enemyMonsterImageController.ResetAttackEffect())));
            }

            return sync;
        }

        /// <summary>
        /// Tells the enemy team's controller that statuses may have changed, then waits until the
        /// end of the frame.
        /// </summary>
        private IEnumerator DoAfter(BattleEffectControllerContainer becc)
        {
            becc.GetEnemyTeamBattleEffectController().OnMayChangeStatus();
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// The image, text and gauge coroutines are started without being awaited; this method
        /// waits only enemyMonsterDamagedEffectSecond, so the text (twice as long) outlives it.
        /// </summary>
        private IEnumerator DoDamaged(DamageDetail damageDetail)
        {
            StartCoroutine(enemyMonsterImageController.DoDamagedEffect(enemyMonsterDamagedEffectSecond, damageDetail.IsCritical));
            StartCoroutine(enemyMonsterDamagedTextController.DoEffect(damageDetail, enemyMonsterDamagedEffectSecond * 2.0f));
            // The barrier gauge takes FinalDamage only when the barrier is visible and no life
            // damage was dealt; for example, barrier shown, LifeDamage 0 and FinalDamage 120
            // lowers the barrier by 120, otherwise LifeDamage goes to the life gauge.
            if (barrierLifePointController.IsVisible() && damageDetail.LifeDamage == 0)
            {
                StartCoroutine(barrierLifePointController.DoDamage(damageDetail.FinalDamage, enemyMonsterDamagedEffectSecond));
            }
            else
            {
                StartCoroutine(enemyMonsterLifePointController.DoDamage(damageDetail.LifeDamage, enemyMonsterDamagedEffectSecond));
            }
            yield return new WaitForSeconds(enemyMonsterDamagedEffectSecond);
        }

        private IEnumerator DoDamageEnded(BattleEffectControllerContainer becc)
        {
            if (!isShow)
                yield break;

            // Drains the damaged part of the life gauge, then waits the same time before the death
            // check.
            StartCoroutine(enemyMonsterLifePointController.DoDamageEnded(enemyMonsterDamagedGaugeEffectSecond));
            yield return new WaitForSeconds(enemyMonsterDamagedGaugeEffectSecond);

            // (死亡)
            // NOTE: モンスターがまとめてHP = 0になるようにしているので、１回だけ起動する処理をかけるようにごちょごちょしています。
            if (!monster.IsAlive() && isShow)
            {
                // Clearing isShow first makes later calls skip this block and return empty
                // effects.
                isShow = false;
                // HideGameObjects is called with false before the death effect and with true after
                // the drop.
                enemyMonsterController.HideGameObjects(false);
                // 2個以上呼び出され大量の死亡エフェクトが生成されないように回避する処理
                if (enemyDiedEffectObject == null)
                {
                    // The death effect is instantiated at this object's position and rotation
                    // without a parent.
                    enemyDiedEffectObject = Instantiate(enemyDiedEffectPrefab, transform.position, transform.rotation) as GameObject;
                }
                StartCoroutine(enemyMonsterImageController.DoDiedEffect(enemyMonsterDiedEffectSecond));
                yield return new WaitForSeconds(enemyMonsterDiedEffectSecond);

                // A monster drop takes precedence; the food drop is checked only when no monster
                // drop is defined, so at most one box drops.
                var drop = monster.GetDrop();
                if (drop.IsDefined())
                {
                    var e = DropTreasure(drop.Get());
                    while (e.MoveNext())
                    {
                        yield return e.Current;
                    }
                }
                else
                {
                    var dropFood = monster.GetDropFood();
                    if (dropFood.IsDefined())
                    {
                        var e = DropTreasureFood(dropFood.Get());
                        while (e.MoveNext())
                        {
                            yield return e.Current;
                        }
                    }
                }
                // Resets the image's death effect and clears the guard so a later death can spawn
                // a new effect.
                enemyMonsterImageController.ResetDiedEffect();
                enemyDiedEffectObject = null;

                enemyMonsterController.HideGameObjects(true);
            }
        }

        private IEnumerator DropTreasureFood(UserFood dropFood)
        {
            var prev = transform.position;
            // The box lands one third of this RectTransform's height below the current position,
            // in world units; for example, height 300 and lossy y scale 0.01 give 300 / 3 * 0.01 =
            // 1 unit lower.
            var targetPosition = new Vector3(prev.x, transform.position.y - GetComponent<RectTransform>().sizeDelta.y / 3.0f * transform.lossyScale.y, transform.position.z);
            var food = foodService.FindFoodOption(dropFood.foodId).GetOrException();
            // The box image is chosen by the dropped food's rarity.
            var treasureImage = SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadTreasureFoodBox(food.rarity);

            var droppableTreasureController = InstantiateAsChild(droppableTreasurePrefab).GetComponent<DroppableTreasureController>();
            droppableTreasureController.Initialize(treasureImage, targetPosition);
            droppableTreasureController.Drop();
            var se = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.BattleTreasureDrop);
            AudioManager.PlayForSE(se);
            // The event fires as the drop starts, with the food and its item count, before the
            // wait for the box animation.
            onDropTreasureFood(food, dropFood.itemCount);
            yield return new WaitForSeconds(droppableTreasureController.TotalTime);
        }

        private IEnumerator DropTreasure(QuestMonsterDrop drop)
        {
            var prev = transform.position;
            var targetPosition = new Vector3(prev.x, transform.position.y - GetComponent<RectTransform>().sizeDelta.y / 3.0f * transform.lossyScale.y, transform.position.z);
            // Same landing spot as food drops; the box image is chosen by the dropped monster's
            // rarity.
            var treasureImage = SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadTreasureBox(drop.monster.monster.rarity);

            var droppableTreasureController = InstantiateAsChild(droppableTreasurePrefab).GetComponent<DroppableTreasureController>();
            droppableTreasureController.Initialize(treasureImage, targetPosition);
            droppableTreasureController.Drop();
            var se = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.BattleTreasureDrop);
            AudioManager.PlayForSE(se);
            // Listeners receive the drop as the animation starts; the coroutine then waits the
            // controller's TotalTime.
            onDropTreasure(drop);
            yield return new WaitForSeconds(droppableTreasureController.TotalTime);
        }

        /// <summary>
        /// Stores the loop's handle and yields once, so the returned Effect ends at once while the
        /// loop keeps running.
        /// </summary>
        private IEnumerator StartStunEffect()
        {
            stunEffect = StartCoroutine(ShowStunEffect());
            yield return null;
        }

        /// <summary>
        /// Each cycle spawns a stun effect child, plays the image's 0.5 s stun effect, waits 2 s
        /// and destroys the child, until the monster is no longer stunned or dies; the handle is
        /// then cleared.
        /// </summary>
        private IEnumerator ShowStunEffect()
        {
            while (monster.IsStun() && monster.IsAlive())
            {
                var prefab = InstantiateAsChild(stunEffectPrefab, transform.position, transform.rotation, false);
                var e = enemyMonsterImageController.DoStunEffect(0.5f);
                while (e.MoveNext())
                {
                    yield return e.Current;
                }
                yield return new WaitForSeconds(2.0f);
                Destroy(prefab);
            }
            stunEffect = null;
        }

        /// <summary>
        /// Effects aimed at this enemy are placed at its own world position.
        /// </summary>
        protected override Vector3 GetTargetPosition(BattleEffectController ownerTargetController)
        {
            return gameObject.transform.position;
        }

        /// <summary>
        /// Effects aimed at this enemy are attached as its children.
        /// </summary>
        protected override void SetEffectParent(BattleEffectController ownerTargetController, GameObject effect)
        {
            gameObject.transform.AppendChild(effect.transform, false);
        }

        public EnemyBattleMonster GetEnemyBattleMonster()
        {
            return monster;
        }
    }
}
