/*
 * Plays the sequence shown after a monster is enhanced with material monsters. Initialize stores
 * the before and after snapshots, lays out one material icon per material in up to two centred
 * rows and wires the next button. Render fades in, flies the materials into the base one after
 * another, swaps the base for the monster's battle image and starts the level-up panel. The step
 * field then decides what each tap does, moving from the level-up panel to a skill panel and a
 * slot-unlock panel only when they have something to show. Initialize must run before Render,
 * whose callback runs after the final fade to black.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Selririx;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.MonsterList.Enhancement
{
    public class EnhancementDirectionController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Next reads the current stage to decide whether a tap skips an animation, starts the
        /// following panel, finishes, or does nothing. The values ending in Render mark an
        /// animation in progress, and the values ending in Rendered mark a finished panel waiting
        /// for a tap.
        /// </summary>
        public enum Step
        {
            Awake,
            Initialized,
            LevelUpResultRender,
            LevelUpResultRendered,
            SkillLevelUpRender,
            SkillLevelUprendered,
            FoodAbilitySlotAddRender,
            FoodAbilitySlotAddRendered,
        }

        public BaseController baseController;
        public GameObject materialComponents;
        public Image monsterImage;
        public GameObject powerUpEffectPrefab;
        public GameObject materialPrefab;
        public GameObject resultGoodPrefab;
        public GameObject resultGreatPrefab;
        public GameObject skillLevelUpPrefab;
        public GameObject addAbilitySlotPrefab;
        public MonsterLevelUpDirectionController monsterLevelUpDirectionController;
        public MonsterSkillLevelUpDirectionController monsterSkillLevelUpDirectionController;
        public MonsterAddAbilitySlotDirectionController monsterAddAbilitySlotDirectionController;
        public Button nextButton;

        /// <summary>
        /// These are the positions given to Instantiate for the result text, the skill level-up
        /// text and the slot-unlock prefab.
        /// </summary>
        public Vector3 resultTextPosition = new Vector3(1f, -1f, 0f);
        public Vector3 skillLevelUpTextPosition = new Vector3(0f, 0f, 0f);
        public Vector3 addAbilitySlotPosition = new Vector3(0f, 0f, 0f);

        /// <summary>
        /// Starts as Awake because it is the enum's first value, becomes Initialized at the end of
        /// Initialize, and is then advanced by the render coroutines and their completion
        /// callbacks.
        /// </summary>
        private Step step;
        private WrappedUserMonster beforeUserMonster;
        private WrappedUserMonster afterUserMonster;
        private List<UserMonster> materialUserMonsters;
        private bool isFever;
        private List<MaterialController> materialControllers;
        /// <summary>
        /// Assigned only when the opening fade-in in Render completes, and invoked by Finalize
        /// after the closing fade.
        /// </summary>
        private Action callback;

        /// <summary>
        /// These are the layout values for GetPositionX: at most rowCount icons sit in one row, and
        /// the spacing unit is half a column plus half the padding, 164/2 + 36/2 = 100.
        /// </summary>
        private int rowCount = 5;
        private float columnWidth = 164;
        private float padding = 36; 

        /// <summary>
        /// The base view is set up from the pre-enhancement monster, and RenderMaterialIn later
        /// walks materialControllers by the index of materialUserMonsters, so the two lists are
        /// built here in the same order and length.
        /// </summary>
        public void Initialize(
            WrappedUserMonster beforeUserMonster,
            WrappedUserMonster afterUserMonster,
            List<UserMonster> materialUserMonsters,
            bool isFever)
        {
            this.beforeUserMonster = beforeUserMonster;
            this.afterUserMonster = afterUserMonster;
            this.materialUserMonsters = materialUserMonsters;
            this.isFever = isFever;

            // Initialize should run once per instance, because each call adds one more listener
            // that runs Next.
            nextButton.onClick.AddListener(
                () => {
                    Next();
                }
            );

            baseController.Initialize(beforeUserMonster.UserMonster.monster);

            this.materialControllers = new List<MaterialController>();
            // Example: with 7 materials, indices 0 to 4 form the upper row at y -160, and indices
            // 5 and 6 form the lower row at y -380.
            for (int i = 0; i < materialUserMonsters.Count; i++)
            {
                GameObject material = Instantiate(materialPrefab, GetPosition(i, materialUserMonsters.Count), transform.rotation) as GameObject;
                materialComponents.AppendChild(material, false);

                MaterialController materialController = material.GetComponent<MaterialController>();
                materialController.Initialize(materialUserMonsters[i].monster);
                this.materialControllers.Add(materialController);
            }

            // The battle image is loaded now but kept disabled until the white fade-out in
            // RenderIconFadeOutCoroutine reveals it in place of the base view.
            InitializeMonsterImage();

            // Taps can reach Next once the step is Initialized, but Next ignores this stage until
            // the level-up result starts.
            this.step = Step.Initialized;
        }

        private void InitializeMonsterImage()
        {
            monsterImage.sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleImage(beforeUserMonster.UserMonster.monster.GetBattleImageId());
            monsterImage.enabled = false;
        }

        /// <summary>
        /// The callback is stored only after the half-second fade-in finishes, and the material
        /// animation starts in that same completion handler.
        /// </summary>
        public void Render(Action callback)
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(0.5f, () => {
                this.callback = callback;
                StartCoroutine(RenderMaterialIn());
            });
        }

        /// <summary>
        /// Waits 0.3s, then starts the materials in list order 0.2s apart without waiting for each
        /// one to finish. With three materials they start at 0.3s, 0.5s and 0.7s. Each material
        /// except the last triggers a small flash on the base when its own animation ends, and the
        /// last one's completion starts the icon fade-out.
        /// </summary>
        private IEnumerator RenderMaterialIn()
        {
            yield return new WaitForSeconds(0.3f);
            int max = materialUserMonsters.Count;
            for (int i = 0; i < max; i++)
            {
                MaterialController controller = materialControllers[i];
                // The last material needs no trailing wait, because the next stage is driven by
                // its completion callback.
                if (i == max - 1)
                {
                    controller.MaterialIn(() => {
                        RenderIconFadeOut();
                    });
                }
                else
                {
                    controller.MaterialIn(() => {
                        baseController.EffectSmallFlash();
                    });
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }

        private void RenderIconFadeOut()
        {
            StartCoroutine(RenderIconFadeOutCoroutine());
        }

        /// <summary>
        /// Plays the finish sound, the large flash and the halo, holds for 0.8s, then fades out to
        /// white. While the screen is white it shows the monster image, destroys the base view,
        /// attaches the power-up effect, and prepares and fades in the level-up panel, then fades
        /// the screen back in before calling RenderLevelResult.
        /// </summary>
        private IEnumerator RenderIconFadeOutCoroutine()
        {
            AudioManager.PlayForSE(SEKey.EnhancementFinish);
            baseController.EffectLargeFlash();
            baseController.EffectHalo();

            yield return new WaitForSeconds(0.8f);

            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.5f, Color.white, () => {
                this.monsterImage.enabled = true;

                // The base view is gone after this line, so baseController cannot be used for the
                // rest of the sequence.
                Destroy(baseController.gameObject);

                GameObject effect = Instantiate<GameObject>(powerUpEffectPrefab);
                monsterImage.gameObject.AppendChild(effect, true);

                monsterLevelUpDirectionController.Initialize(beforeUserMonster, afterUserMonster);
                monsterLevelUpDirectionController.FadeIn(() => {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(0.5f, () => {
                        RenderLevelResult();
                    });
                });
            });
        }

        /// <summary>
        /// While the step is LevelUpResultRender, a tap calls Skip on the level-up panel instead of
        /// advancing.
        /// </summary>
        private void RenderLevelResult()
        {
            this.step = Step.LevelUpResultRender;
            StartCoroutine(RenderLevelResultCoroutine());
        }

        /// <summary>
        /// Spawns the result text, using the great variant when isFever is set and the good variant
        /// otherwise, then waits before starting the level-up panel animation. Both branches wait
        /// 1.5s in total after the text appears: the fever branch waits 0.5s, plays the sound and a
        /// voice line, then waits 1s, while the other branch plays the sound at once and waits
        /// 1.5s.
        /// </summary>
        private IEnumerator RenderLevelResultCoroutine()
        {
            yield return new WaitForSeconds(0.3f);

            GameObject resultPrefab = resultGoodPrefab;
            if (this.isFever)
            {
                resultPrefab = resultGreatPrefab;
            }

            GameObject resultTextObj = Instantiate(resultPrefab, resultTextPosition, transform.rotation) as GameObject;
            gameObject.AppendChild(resultTextObj, true);

            if (this.isFever)
            {
                yield return new WaitForSeconds(0.5f);
                AudioManager.PlayForSE(ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadME(MEKey.GachaFinishForSuperRare));
                AudioManager.PlayForVoice(ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadLineaVoice("018"));
                yield return new WaitForSeconds(1f);
            }
            else
            {
                AudioManager.PlayForSE(ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadME(MEKey.GachaFinishForSuperRare));
                yield return new WaitForSeconds(1.5f);
            }

            // The step becomes LevelUpResultRendered only when the panel finishes, and that is the
            // state in which a tap moves on.
            monsterLevelUpDirectionController.Render(() =>
            {
                this.step = Step.LevelUpResultRendered;
            });
        }

        /// <summary>
        /// Next starts this coroutine from LevelUpResultRendered. FadeOut(null) hides the level-up
        /// panel without waiting for it to finish. The step becomes SkillLevelUpRender at once, so
        /// taps do nothing during the 1.3s text hold and the panel's fade-in and render, and the
        /// completion callback then sets SkillLevelUprendered.
        /// </summary>
        private IEnumerator RenderSkillResult()
        {
            if (this.step == Step.LevelUpResultRendered)
            {
                monsterLevelUpDirectionController.FadeOut(null);
            }

            this.step = Step.SkillLevelUpRender;
            GameObject skillLevelUpTextObj = Instantiate(skillLevelUpPrefab, skillLevelUpTextPosition, transform.rotation) as GameObject;
            gameObject.AppendChild(skillLevelUpTextObj, true);
            AudioManager.PlayForSE(ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadME(MEKey.GachaFinish));
            yield return new WaitForSeconds(1.3f);

            monsterSkillLevelUpDirectionController.Initialize(beforeUserMonster, afterUserMonster);
            monsterSkillLevelUpDirectionController.FadeIn(() =>
            {
                monsterSkillLevelUpDirectionController.Render(() =>
                {
                    this.step = Step.SkillLevelUprendered;
                });
            });
        }

        /// <summary>
        /// Works like RenderSkillResult, but it can follow either the level-up panel or the skill
        /// panel, so it fades out whichever panel the current step says is on screen before showing
        /// the slot panel.
        /// </summary>
        private IEnumerator RenderFoodAbilitySlotResult()
        {
            if (this.step == Step.LevelUpResultRendered)
            {
                monsterLevelUpDirectionController.FadeOut(null);
            }
            else if (this.step == Step.SkillLevelUprendered)
            {
                monsterSkillLevelUpDirectionController.FadeOut(null);
            }

            this.step = Step.FoodAbilitySlotAddRender;
            GameObject addAbilitySlotObj = Instantiate(addAbilitySlotPrefab, addAbilitySlotPosition, transform.rotation) as GameObject;
            gameObject.AppendChild(addAbilitySlotObj, true);
            AudioManager.PlayForSE(ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadME(MEKey.GachaFinish));
            yield return new WaitForSeconds(1.3f);

            monsterAddAbilitySlotDirectionController.Initialize(beforeUserMonster, afterUserMonster);
            monsterAddAbilitySlotDirectionController.FadeIn(() =>
            {
                monsterAddAbilitySlotDirectionController.Render(() =>
                {
                    this.step = Step.FoodAbilitySlotAddRendered;
                });
            });
        }

        /// <summary>
        /// Only the level-up animation can be skipped; taps in the other in-progress stages, and in
        /// Awake and Initialized, do nothing. From a finished panel the next panel is chosen in the
        /// fixed order level-up, skill, slot, passing over panels with nothing to show, and
        /// Finalize runs when none remain.
        /// </summary>
        private void Next()
        {
            switch (this.step)
            {
                case Step.Awake:
                    break;
                case Step.Initialized:
                    break;
                case Step.LevelUpResultRender:
                    this.monsterLevelUpDirectionController.Skip();
                    break;
                case Step.LevelUpResultRendered:
                    // Example: if no skill level rose but a slot was unlocked, the skill panel is
                    // passed over and the slot panel follows the level-up panel directly.
                    if (ExistsSkillLevelUp())
                    {
                        StartCoroutine(RenderSkillResult());
                    }
                    else if (ExistsFoodAbilitySlotAdd())
                    {
                        StartCoroutine(RenderFoodAbilitySlotResult());
                    }
                    else
                    {
                        Finalize();
                    }
                    break;
                case Step.SkillLevelUpRender:
                    break;
                case Step.SkillLevelUprendered:
                    if (ExistsFoodAbilitySlotAdd())
                    {
                        StartCoroutine(RenderFoodAbilitySlotResult());
                    }
                    else
                    {
                        Finalize();
                    }
                    break;
                case Step.FoodAbilitySlotAddRender:
                    break;
                case Step.FoodAbilitySlotAddRendered:
                    Finalize();
                    break;
            }
        }

        /// <summary>
        /// Setting the step back to Initialized first makes further taps do nothing while the
        /// closing fade to black runs, and the stored Render callback runs once that fade
        /// completes.
        /// </summary>
        private void Finalize()
        {
            this.step = Step.Initialized;
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.5f, Color.black, () => {
                this.callback();
            });
        }

        /// <summary>
        /// Compares the two snapshots' skills position by position and returns true if any skill's
        /// level increased. The loop runs over the before list's count and reads the after list at
        /// the same index, so the after list is expected to hold the same skills in the same order.
        /// An empty before list gives false.
        /// </summary>
        private bool ExistsSkillLevelUp()
        {
            bool result = false;

            List<UserSkill> beforeUserSkills = beforeUserMonster.Skills;
            List<UserSkill> afterUserSkills = afterUserMonster.Skills;

            for (int i = 0; i < beforeUserSkills.Count; i++)
            {
                UserSkill beforeSkill = beforeUserSkills[i];
                UserSkill afterSkill = afterUserSkills[i];
                if (beforeSkill.level < afterSkill.level)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true only when some slot changed exactly from -1 before to 0 after. Example:
        /// before [-1, -1, 5] and after [0, -1, 5] give true at index 0. A -1 slot that comes back
        /// holding any other id is not counted here.
        /// </summary>
        private bool ExistsFoodAbilitySlotAdd()
        {
            bool result = false;

            List<long> beforeFoodAbilityIds = beforeUserMonster.UserMonster.foodAbilityIds;
            List<long> afterFoodAbilityIds = afterUserMonster.UserMonster.foodAbilityIds;

            for (int i = 0; i < beforeFoodAbilityIds.Count; i++)
            {
                long beforeFoodAbilityId = beforeFoodAbilityIds[i];
                long afterFoodAbilityId = afterFoodAbilityIds[i];
                if (beforeFoodAbilityId == -1 && afterFoodAbilityId == 0)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Indices below rowCount go on the upper row at y -160 and the rest on the lower row at y
        /// -380, and GetPositionX supplies x.
        /// </summary>
        private Vector3 GetPosition(int index, int totalCount)
        {
            if (index < this.rowCount)
            {
                return new Vector3(GetPositionX(index, totalCount), -160f, 0f);
            }
            else
            {
                return new Vector3(GetPositionX(index, totalCount), -380f, 0f);
            }
        }

        /// <summary>
        /// Maps an index to an x offset centred within its row, in multiples of unit (100). The
        /// upper row counts at most rowCount icons, while the lower row restarts its index at zero
        /// and counts only the overflow. Example: with a total of 7, index 6 becomes _index 1 of
        /// _totalCount 2, which gives +100. A row count above five throws
        /// InvalidOperationException, so more than ten materials cannot be laid out.
        /// </summary>
        private float GetPositionX(int index, int totalCount)
        {
            int _index = index;
            int _totalCount = totalCount;
            if (index < rowCount)
            {
                if (totalCount >= rowCount)
                {
                    _totalCount = rowCount;
                }
            }
            else
            {
                _index = index - rowCount;
                _totalCount = totalCount - rowCount;
            }

            float unit = (columnWidth / 2) + (padding / 2);

            // Odd counts are centred on 0 in steps of two units, so 3 icons sit at -200, 0 and
            // 200. Even counts sit at odd multiples of the unit, so 4 icons sit at -300, -100, 100
            // and 300.
            switch (_totalCount)
            {
                case 1:
                    return 0;
                case 2:
                    switch (_index)
                    {
                        case 0:
                            return -unit * 1;
                        case 1:
                            return unit * 1;
                        default:
                            throw new System.InvalidOperationException();
                    }
                case 3:
                    switch (_index)
                    {
                        case 0:
                            return -unit * 2;
                        case 1:
                            return 0;
                        case 2:
                            return unit * 2;
                        default:
                            throw new System.InvalidOperationException();
                    }
                case 4:
                    switch (_index)
                    {
                        case 0:
                            return -unit * 3;
                        case 1:
                            return -unit * 1;
                        case 2:
                            return unit * 1;
                        case 3:
                            return unit * 3;
                        default:
                            throw new System.InvalidOperationException();
                    }
                case 5:
                    switch (_index)
                    {
                        case 0:
                            return -unit * 4;
                        case 1:
                            return -unit * 2;
                        case 2:
                            return 0;
                        case 3:
                            return unit * 2;
                        case 4:
                            return unit * 4;
                        default:
                            throw new System.InvalidOperationException();
                    }
                default:
                    throw new System.InvalidOperationException();
            }
        }
    }
}
