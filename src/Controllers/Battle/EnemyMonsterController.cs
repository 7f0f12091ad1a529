/*
 * Drives one enemy's on-screen presence in battle. Initialize binds an EnemyBattleMonster to the
 * child controllers for life points, status icons, element icon and images, and to a per-object
 * EnemyBattleEffectController. It also subscribes to the monster's life-point, progress and
 * disturb notifications. Those notifications then steer the barrier bar, the active gauge, and a
 * warning aura with a pre-cut-in that is queued through the battle effect manager. Taps become
 * normal- or skill-target selection events for outside listeners, and the selection marks are
 * cleared when the monster dies. Initialize must run before the other members, since the monster
 * and the effect controller are only assigned there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Battle;
using Selririx.Moefan.Views.Tween;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Battle
{
    public class EnemyMonsterController : SelririxMonoBehaviour
    {
        public EnemyBattleMonster enemyMonster;
        public EnemyMonsterLifePointController enemyMonsterLifePointController;
        public BarrierLifePointController barrierLifePointController;
        public EnemyMonsterTargetController enemyMonsterTargetController;
        public EnemyMonsterSkillTargetController enemyMonsterSkillTargetController;
        public EnemyMonsterDamagedTextController enemyMonsterDamagedTextController;
        public GameObject effectPositionObject;

        public GameObject warnAura;
        private GameObject warnAuraObject;
        private bool warnAuraQueued;
        /// <summary>
        /// Progress object that was current when the aura was queued; OnProgress and
        /// OnDisturbAccepted clear it together with the aura.
        /// </summary>
        private ActionProgressObject tempProgressObject;

        private EnemyMonsterImageController enemyMonsterImageController;

        public GameObject monsterSkillCutIn;
        public GameObject monsterWarnSkillCutIn;
        public GameObject monsterPreCutIn;
        public GameObject enemyAttackEffectPrefab;
        public GameObject enemyDiedEffectPrefab;
        private GameObject enemyDiedEffectObject;

        public GameObject droppableTreasurePrefab;
        public String treasureImageName;

        public GameObject stunEffectPrefab;
        private Coroutine stunEffect;

        public MonsterStatusIconsController monsterStatusIconsController;
        public Image elementIcon;
        public EnemyMonsterActiveGaugeController enemyMonsterActiveGaugeController;

        private EnemyBattleEffectController enemyBattleEffectController;

        /// <summary>
        /// Last visibility set by ShowGameObjects or HideGameObjects, passed on to the effect
        /// controller; it becomes true when the image child is shown and false when any other child
        /// is deactivated.
        /// </summary>
        private bool isShow;

        public float enemySkillCutInSecond = 0.25f;
        public float enemySkillCutInWaitSecond = 1.5f;
        public float enemyMonsterDamagedEffectSecond = 1f;
        public float enemyMonsterDiedEffectSecond = 1f;
        public float enemyMonsterDamagedGaugeEffectSecond = 0.2f;

        /// <summary>
        /// Every event starts with an empty handler, so it can be invoked without a null check.
        /// </summary>
        public event Action<BattleMonster> onSelectNormalTarget = (em) => { };
        public event Action<BattleMonster> onRemoveNormalTarget = (em) => { };
        public event Action<BattleMonster> onSelectSkillTarget = (em) => { };
        public event Action<BattleMonster> onRemoveSkillTarget = (em) => { };
        public event Action<BattleMonster> onCommitSelectingSkillTarget = (em) => { };
        public event Action<bool> onUseSkillBefore = (b) => { };
        public event Action<bool> onUseSkillAfter = (b) => { };

        public void Initialize(EnemyBattleMonster monster) {
            // Activates every child and shows the image first; on the first call the effect
            // controller does not exist yet, so only isShow changes.
            ShowGameObjects(false);

            enemyMonster = monster;
            enemyMonsterLifePointController.Initialize(monster);
            // Every life-point change runs OnChangeLifePoint, which clears the selection marks
            // once the monster has died.
            enemyMonster.onChangeLifePointListener += OnChangeLifePoint;

            // If several image controllers are found, each is initialized but the field keeps the
            // last one visited.
            ForAllChildComponents<EnemyMonsterImageController>(i => {
                enemyMonsterImageController = i;
                enemyMonsterImageController.Initialize(monster);
            });

            monsterStatusIconsController.Initialize(() => {
                return enemyMonster.GetEnableExtraStatus ();
            });

            elementIcon.sprite = SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadElementIcon(enemyMonster.Param.Element, true);
            // Starts with neither the normal nor the skill selection mark set.
            OnRemoveAllTargetAfter();

            // Deactivates the non-image children and hides the image, so the enemy stays invisible
            // until DoEncountEffect shows it again.
            HideGameObjects(true);
            // Reassigning drops any handlers added before Initialize and leaves no-ops.
            onUseSkillBefore = (b) => { };
            onUseSkillAfter = (b) => { };
            enemyMonster.onProgressListener += new Action<ActionProgressObject, float>(OnProgress);
            enemyMonster.onDisturbAccepted += new Action(OnDisturbAccepted);
            enemyMonsterActiveGaugeController.SetInvisible();
            barrierLifePointController.SetInvisible();
            // Reuses an EnemyBattleEffectController already on this object or adds one, then hands
            // it every view part it animates; SetShow passes the visibility left by
            // HideGameObjects above.
            enemyBattleEffectController = this.GetComponentOrAddComponent<EnemyBattleEffectController>();
            enemyBattleEffectController.Initialize(enemyMonster, this, enemyMonsterImageController, enemyMonsterLifePointController, enemyMonsterDamagedTextController, barrierLifePointController, monsterWarnSkillCutIn, monsterSkillCutIn, stunEffectPrefab, enemyDiedEffectPrefab, droppableTreasurePrefab, effectPositionObject);
            enemyBattleEffectController.SetShow(isShow);
        }

        /// <summary>
        /// Forwards to the effect controller, so this works only after Initialize.
        /// </summary>
        public void AddOnDropTreasure(Action<QuestMonsterDrop> action)
        {
            enemyBattleEffectController.onDropTreasure += action;
        }

        public void AddOnDropTreasureFood(Action<Food, long> action)
        {
            enemyBattleEffectController.onDropTreasureFood += action;
        }

        public void ApplyBattleSession(BattleSessionService battleSessionService, BattleEnemyMonsterSession battleEnemyMonsterSession) {
            // The callback re-reads the monster's extra statuses and current life point into the
            // icons and the life bar.
            battleSessionService.ApplyEnemyMonsterBattleSession(GetMonster(), battleEnemyMonsterSession, () => {
                monsterStatusIconsController.RefreshIcons ();
                enemyMonsterLifePointController.SetCurrentLifePoint(GetMonster().CurrentLifePoint);
            });
        }

        /// <summary>
        /// Runs on every progress tick from the monster.
        /// </summary>
        private void OnProgress(ActionProgressObject obj, float progressRate) {
            // While a barrier is in use, the bar is shown and re-initialized on each tick from the
            // barrier's power and effect count; it is hidden only once the barrier is off and its
            // remaining points are at or below zero.
            if (enemyMonster.UseBarrier() == true) {
                barrierLifePointController.SetVisible();
                var barrier = enemyMonster.GetBarrierStatus();
                if (barrier.IsDefined()) {
                    barrierLifePointController.Initialize((int)barrier.Get().AbilityParameter.Power, barrier.Get().EffectCount);
                }
            }
            if (enemyMonster.UseBarrier() == false && barrierLifePointController.RestLifePoint() <= 0) {
                barrierLifePointController.SetInvisible();
            }
            var tuts = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.tutorialStatus;
            // During the Battle1 tutorial step, the gauge and warning aura are left untouched.
            if (tuts == User.TutorialStatus.Battle1) {
            } else {
                enemyMonsterActiveGaugeController.SetValue(progressRate);

                // Example: with a warning action next, a tick at 0.3 queues the aura once and
                // shows the gauge. A tick at 0.2, or any tick without a warning action next,
                // destroys an existing aura and hides the gauge.
                if (enemyMonster.IsNextWarn() && progressRate > 0.25f) {
                    if (warnAuraObject == null && !warnAuraQueued) {
                        warnAuraQueued = true;
                        SceneSelririxMonoBehaviour<BattleEffectManager>.Instance.AddEffect(EffectUtils.Exec(ShowWarnAura()));
                        tempProgressObject = obj;
                        enemyMonsterActiveGaugeController.SetVisible();
                    }
                } else {
                    if (warnAuraObject != null) {
                        Destroy(warnAuraObject);
                        tempProgressObject = null;
                    }
                    enemyMonsterActiveGaugeController.SetInvisible();
                }
            }
        }

        /// <summary>
        /// Handles onDisturbAccepted by removing a shown warning aura; the gauge is left for the
        /// next OnProgress tick to update.
        /// </summary>
        private void OnDisturbAccepted()
        {
            if(warnAuraObject != null)
            {
                if (tempProgressObject != null)
                {
                    tempProgressObject = null;
                }
                Destroy(warnAuraObject);
            }
        }

        /// <summary>
        /// Runs through the effect manager, so warnAuraObject stays null until it starts; the queued
        /// flag keeps a tick in between from queuing a second aura.
        /// </summary>
        IEnumerator ShowWarnAura() {
            // The aura is parented to this object, while the pre-cut-in goes under the transform
            // three levels up, outside this enemy's subtree.
            warnAuraObject = InstantiateAsChild(warnAura);
            warnAuraQueued = false;
            GameObject preCutIn = Instantiate(monsterPreCutIn);
            preCutIn.transform.SetParent(this.transform.parent.parent.parent, false);
            preCutIn.GetComponent<EnemyMonsterPreCutInController>().DoCutIn(enemyMonster);

            // Keeps this effect running for two seconds after the cut-in starts.
            yield return new WaitForSeconds (2.0f);
        }

        /// <summary>
        /// Visits every child, since the predicate always accepts. The image child is shown, and
        /// other children are activated unless showMainVisualOnly is true.
        /// </summary>
        private void ShowGameObjects(bool showMainVisualOnly) {
            ForAllChildsWithIndex(g => {
                return true;
            }, (i, gg) => {
                if (gg.GetComponent<EnemyMonsterImageController>() != null) {
                    gg.GetComponent<EnemyMonsterImageController>().Show();
                    isShow = true;
                    if(enemyBattleEffectController != null) {
                        enemyBattleEffectController.SetShow(isShow);
                    }
                } else if (!showMainVisualOnly) {
                    gg.SetActive(true);
                }
            });
        }

        /// <summary>
        /// Mirror of ShowGameObjects: non-image children are deactivated, and the image is hidden
        /// only when hideMainVisual is true.
        /// </summary>
        public void HideGameObjects(bool hideMainVisual) {
            ForAllChildsWithIndex(g => {
                return true;
            }, (i, gg) => {
                if (gg.GetComponent<EnemyMonsterImageController>() == null) {
                    gg.SetActive(false);
                    isShow = false;
                    if (enemyBattleEffectController != null) {
                        enemyBattleEffectController.SetShow(isShow);
                    }
                } else if (hideMainVisual) {
                    gg.GetComponent<EnemyMonsterImageController>().Hide();
                }
            });
        }

        public void ActivateNormalTargetIcon() {
            enemyMonsterTargetController.Activate();
        }

        public void DeactivateNormalTargetIcon() {
            enemyMonsterTargetController.Deactivate();
        }

        public void ShowSkillTargetIcon(UserSkill skill, BattleMonster playerMonster) {
            Element attackElement = skill.GetAttackElement();
            SkillTargetType stType;

            // Non-attacking, fixed-damage or non-elemental skills get NA. Otherwise the attack
            // element is compared with the enemy's element, checking advantage before
            // disadvantage, and Even is the fallback.
            if (!skill.HasAbilityAttack() || skill.HasFixedAttack() || attackElement == Element.None) {
                stType = SkillTargetType.NA;
            } else if (Elements.IsEnhanced(attackElement, enemyMonster.Param.Element)) {
                stType = SkillTargetType.Good;
            } else if (Elements.IsWeaken(attackElement, enemyMonster.Param.Element)) {
                stType = SkillTargetType.Bad;
            } else {
                stType = SkillTargetType.Even;
            }

            enemyMonsterSkillTargetController.Show();
            enemyMonsterSkillTargetController.SetType(stType);
        }

        public void HideSkillTargetIcon() {
            enemyMonsterSkillTargetController.Hide();
        }

        /// <summary>
        /// For a living enemy this toggles the normal-target mark. The first tap fires the select
        /// event before setting the mark and plays the tap sound; a second tap fires the remove
        /// event and clears the mark. Tapping a dead enemy only clears both marks, without events.
        /// </summary>
        public void OnTap() {
            if (enemyMonster.IsAlive()) {
                if (!enemyMonsterTargetController.IsSelected) {
                    onSelectNormalTarget(enemyMonster);
                    enemyMonsterTargetController.SetSelection();
                    AudioClip audioClip = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.BattleEnemyTap);
                    AudioManager.PlayForSE(audioClip);
                } else {
                    onRemoveNormalTarget(enemyMonster);
                    OnRemoveNormalTargetAfter();
                }
            } else {
                OnRemoveAllTargetAfter();
            }
        }

        /// <summary>
        /// Only reports the commit and plays the sound; the skill-target mark itself is not set
        /// here.
        /// </summary>
        public void OnTapAsSelectingSkillTarget() {
            if (enemyMonster.IsAlive()) {
                onCommitSelectingSkillTarget(enemyMonster);
                AudioClip audioClip = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.BattleEnemyTap);
                AudioManager.PlayForSE(audioClip);
            } else {
                OnRemoveAllTargetAfter();
            }
        }

        /// <summary>
        /// スクリーン座標が、モンスターの画像のRect内にあるかどうかを判定する。
        /// </summary>
        public bool ContainsInRect(Vector3 screenPoint, Camera cam = null) {
            // A null camera falls back to Camera.main.
            cam = cam ?? Camera.main;
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPoint, cam);
        }

        /// <summary>
        /// The lifePoint argument is not read. On death, each mark still set is first reported
        /// through its remove event so listeners drop this enemy as a target, and then the mark is
        /// cleared.
        /// </summary>
        public void OnChangeLifePoint(long lifePoint) {
            if (!enemyMonster.IsAlive()) {
                if(enemyMonsterTargetController.IsSelected) {
                    onRemoveNormalTarget(enemyMonster);
                    OnRemoveNormalTargetAfter();
                }
                if(enemyMonsterSkillTargetController.IsSelected) {
                    onRemoveSkillTarget(enemyMonster);
                    OnRemoveSkillTargetAfter();
                }
            }
        }

        public void OnRemoveNormalTargetAfter() {
            enemyMonsterTargetController.RemoveSelection();
        }

        public void OnRemoveSkillTargetAfter() {
            enemyMonsterSkillTargetController.RemoveSelection();
        }

        public void OnRemoveAllTargetAfter() {
            OnRemoveNormalTargetAfter();
            OnRemoveSkillTargetAfter();
        }

        /// <summary>
        /// A dead enemy is left hidden; otherwise every child is activated and the image plays its
        /// encounter effect.
        /// </summary>
        public void DoEncountEffect()
        {
            if(!GetMonster().IsAlive())
            {
                return;
            }
            ShowGameObjects(false);
            enemyMonsterImageController.DoEncountEffect(null);
        }

        public void RefreshMonsterStatusIcons () {
            monsterStatusIconsController.RefreshIcons ();
        }

        public EnemyBattleEffectController GetEffectController()
        {
            return enemyBattleEffectController;
        }

        public EnemyBattleMonster GetMonster() {
            return this.enemyMonster;
        }

        /// <summary>
        /// Only a living enemy plays its appear animation.
        /// </summary>
        public void Appear()
        {
            if (!GetMonster().IsAlive())
            {
                return;
            }
            enemyMonsterImageController.Appear();
        }
    }
}
