/*
 * Drives the results screen shown after a date ends. The saved finish result is loaded once and
 * deleted, and its before and after monster states fill the level text, the gauges and the
 * treasure cells. Render then plays a chain of callbacks in a fixed order: result text, talk
 * balloon, gold counter, exp gauge, love exp gauge, treasure opening, foods, quest points,
 * currency items, then love level bonuses. Each step sets dateResultAnimationPhase so OnGUI knows
 * which counters a tap should skip. A tap leaves for the date top scene only after isDateEnd and
 * dateResultScenarioTalkEnded are both true.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.TreasureCell;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.UI.PopupWindow;
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using TextFx.LegacyContent;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;

namespace Selririx.Moefan.Controllers.Date
{
    public class DateResultStageController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Marks the step of the reward sequence now running. OnGUI only acts on GetGold, GetExp
        /// and GetLoveExp, and the declared order is not the order the steps run in: foods come
        /// before quest points.
        /// </summary>
        private enum DateResultAnimationPhase
        {
            GetGold,
            GetExp,
            GetLoveExp,
            OpenTreasures,
            GetQuestPoint,
            GetCurrencyItem,
            GetFood,
            GetLoveLevelUpBonus,
            End,
        }

        /// <summary>
        /// Talk data filled by JsonReader from the scenario text for the result grade, then passed
        /// field by field to the talk balloon.
        /// </summary>
        public class DateResultTalk
        {
            public string timeLine;
            public string talk;
            public string voice;
        }

        public CharacterTalkBalloonController characterTalkBalloonController;

        public CounterController goldCounterController;
        public MonsterExpGaugeController monsterExpGaugeController;
        public MonsterLoveExpGaugeController monsterLoveExpGaugeController;
        public GameObject levelUpEffect;
        public Vector3 levelUpEffectPosition;
        public Vector3 loveLevelUpEffectPosition;
        public GameObject uiEffectContainer;
        public Text levelText;
        public Text loveLevelText;

        public GameObject resultGreatTextPrefab;
        public GameObject resultGoodTextPrefab;

        public GameObject treasureCellPrefab;
        public GameObject treasureCellContainer;

        public GameObject loveLevelBonusPopupWindowPrefab;
        public GameObject skillHeartBonusPopupWindowPrefab;
        public GameObject stoneBonusPopupWindowPrefab;
        public GameObject questPointGetPopupWindowPrefab;
        public GameObject currencyItemGetPopupWindowPrefab;

        public GameObject gotFoodsOverlayWindowPrefab;

        /// <summary>
        /// Set only when the love level bonus step finishes. Together with
        /// dateResultScenarioTalkEnded it lets OnGUI leave the scene.
        /// </summary>
        private bool isDateEnd;

        // データ
        private DateFinishResultDao dateFinishResultDao;
        /// <summary>
        /// Used to look up the parameters needed to wrap both the compared monsters and the
        /// treasure monsters. Built in Awake because it needs the configuration DAO.
        /// </summary>
        private MonsterParameterDao monsterParameterDao;

        // 大いちころ見た目
        private readonly float resultTextPosDiffX = -1.3f;

        // アニメーション
        private DateFinishResult dateFinishResult;
        /// <summary>
        /// Chosen in InitializeScenario together with resultTextPrefab, so both always match the
        /// same Good or Great result.
        /// </summary>
        private DateResultTalk dateResultTalk;
        private GameObject resultTextPrefab;

        /// <summary>
        /// Kept in the order the treasures appear in the result, which is the order
        /// OpenTreasuresCoroutine opens them.
        /// </summary>
        private List<TreasureCellController> treasureCellControllers;

        /// <summary>
        /// Before and after snapshots of the dated monster. The gauges animate from one to the
        /// other, and the love level popups compare them.
        /// </summary>
        private WrappedUserMonster beforeUserMonster;
        private WrappedUserMonster afterUserMonster;

        private CurrencyItemService currencyItemService;
        /// <summary>
        /// Cleared when the talk starts and set two seconds later by WaitForDateResultScenarioTalk,
        /// so the screen cannot be left before then.
        /// </summary>
        private bool dateResultScenarioTalkEnded;
        /// <summary>
        /// Starts at its default, GetGold, until Render assigns it. Each Render step overwrites it
        /// when it begins.
        /// </summary>
        private DateResultAnimationPhase dateResultAnimationPhase;

        /// <summary>
        /// The DAOs and the service are built here rather than in Start, so they exist before
        /// Start's coroutine runs.
        /// </summary>
        void Awake()
        {
            var configurationDao = new ConfigurationDao ();
            dateFinishResultDao = new DateFinishResultDao ();
            monsterParameterDao = new MonsterParameterDao (configurationDao);
            currencyItemService = new CurrencyItemService(new OwnedCurrencyItemDao(), new SellCurrencyItemIdDao());
        }

        /// <summary>
        /// Runs as a coroutine so it can wait one second after initializing, leaving time for the
        /// fade-in, before the animations start.
        /// </summary>
        private IEnumerator Start()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn (1.0F);

            AudioManager.Stop();

            Option<DateFinishResult> dateFinishResultOption = dateFinishResultDao.Load ();

            // With no saved result there is nothing to show, so the player goes straight back to
            // the date top scene.
            if (!dateFinishResultOption.IsDefined ()) {
                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.DateTop);
                yield break;
            }

            dateFinishResult = dateFinishResultOption.Get ();
            // Deleting the result right after reading it means the same rewards are never shown
            // twice on a later visit.
            dateFinishResultDao.Delete ();

            Initialize ();

            yield return new WaitForSeconds (1.0F);

            Render ();
        }

        /// <summary>
        /// The wrapped monsters must be built first, because InitializeResultData reads them.
        /// </summary>
        private void Initialize ()
        {
            beforeUserMonster = CreateWrappedUserMonster (dateFinishResult.beforeUserMonster);
            afterUserMonster = CreateWrappedUserMonster (dateFinishResult.afterUserMonster);

            InitializeScenario();
            InitializeEmote();
            InitializeResultData();
            InitializeTreasures();
        }

        private void InitializeScenario ()
        {
            var imageId = dateFinishResult.beforeUserMonster.monster.GetImageId ();

            // Stores the id of the dated monster so that another screen can read it later under
            // this key.
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<long>(
                MemoryStorageManager.StorageKey.HomeGreetingUserMonsterIdFromResult,
                dateFinishResult.beforeUserMonster.id);

            var scenario = string.Empty;
            // Picks both the scenario text and the result text prefab from the grade. Any result
            // other than Good or Great throws, so a finish result with another grade never reaches
            // Render.
            switch (dateFinishResult.GetResult ()) {
            case DateFinishResult.Result.Good:
                scenario = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadDateResultGoodScenario (imageId);
                resultTextPrefab = resultGoodTextPrefab;
                break;
            case DateFinishResult.Result.Great:
                scenario = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadDateResultGreatScenario (imageId);
                resultTextPrefab = resultGreatTextPrefab;
                break;
            default:
                throw new InvalidOperationException ();
            }

            dateResultTalk = JsonReader.Deserialize<DateResultTalk> (scenario);
        }

        private void InitializeEmote ()
        {
            characterTalkBalloonController.SetCharacterEmote (dateFinishResult.beforeUserMonster.monster.GetImageId());
        }

        private void InitializeResultData ()
        {
            // Starts the labels and gauges at the before state. The later gauge animations move
            // them toward the after state.
            levelText.text = GetLevelText (beforeUserMonster.UserMonster.level, beforeUserMonster.IsLevelMax ());
            monsterExpGaugeController.Initialize (beforeUserMonster, afterUserMonster);
            loveLevelText.text = GetLoveLevelText (beforeUserMonster.UserMonster.currentLoveLevel.level);
            monsterLoveExpGaugeController.Initialize (beforeUserMonster, afterUserMonster);
        }

        private void InitializeTreasures ()
        {
            treasureCellControllers = new List<TreasureCellController> ();

            // Each treasure monster is wrapped with its parameters and placed in a cell under the
            // container. A monster with no parameter entry throws InvalidOperationException and
            // stops the setup.
            foreach (var gotUserMonster in dateFinishResult.treasureUserMonsters) {
                var userMonster = gotUserMonster.monster;
                var monster = userMonster.monster;
                var monsterParameter = monsterParameterDao.FindBy (monster).GetOrException (() => {
                    return new InvalidOperationException ();
                });
                var wrappedUserMonster = new WrappedUserMonster (userMonster, monsterParameter);

                var treasureCellObject = Instantiate (treasureCellPrefab);
                treasureCellContainer.AppendChild (treasureCellObject);
                var treasureCellController = treasureCellObject.GetComponent<TreasureCellController> ();
                // isFirst comes from the treasure entry itself, so each cell can tell whether its
                // monster was newly obtained.
                treasureCellController.Initialize (wrappedUserMonster, gotUserMonster.isFirst, true);

                treasureCellControllers.Add (treasureCellController);
            }
        }

        /// <summary>
        /// Plays the finish sound, spawns the result text, then starts the reward chain once that
        /// text's animation completes. Each step takes the rest of the chain as its callback.
        /// </summary>
        private void Render ()
        {
            var dateFinishSe = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadME (MEKey.DateFinish);
            AudioManager.PlayForSE (dateFinishSe);

            var textObject = InstantiateAsChild (resultTextPrefab, resultTextPrefab.transform.position, resultTextPrefab.transform.rotation);
            EffectManager effectManager = textObject.GetComponent<EffectManager> ();
            // The end position is moved resultTextPosDiffX from the camera's right edge. For
            // example, with the right edge at x = 5 the text stops at x = 3.7.
            float cameraRightEdgePositionX = Camera.main.ViewportToWorldPoint (Vector2.one).x;
            effectManager.GetAnimation (0).GetAction (0).m_end_pos.Values [0] = Vector3.right * (cameraRightEdgePositionX + resultTextPosDiffX);

            dateResultAnimationPhase = DateResultAnimationPhase.GetGold;
            effectManager.PlayAnimation (() => {
                // The talk starts at the same time as the gold count and is not part of the
                // callback chain; it only arms the two-second exit timer.
                DateResultScenarioTalk();
                RenderResultGauge(() => {
                    RenderOpenTreasures(() => {
                        RenderFoodGet(() => {
                            RenderQuestPointBonus(() => {
                                RenderCurrencyItemGet(() => {
                                    RenderLoveLevelUpBonus();
                                });
                            });
                        });
                    });
                });
            });
        }


        /// <summary>
        /// The callback is passed through gold, exp and love exp in turn and runs only after the
        /// love exp gauge ends.
        /// </summary>
        private void RenderResultGauge (Action callback = null)
        {
            RenderGoldGauge (callback);
        }

        private void RenderGoldGauge (Action callback = null)
        {
            // Counts the gold up over 0.5 seconds. The handler below moves on to the exp gauge
            // once the count is done.
            goldCounterController.AddNum(dateFinishResult.gotGold, 0.5f);
            goldCounterController.onAddNumAfter += (_, _2, _3)=> {
                RenderExpGauge(callback);
            };
        }

        private void RenderExpGauge (Action callback = null)
        {
            dateResultAnimationPhase = DateResultAnimationPhase.GetExp;

            // The looping count-up sound must be stopped in the completion callback. Otherwise it
            // would go on playing into the next step.
            AudioManager.PlayForLoopSE (ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.BattleResultCountUpExp));
            monsterExpGaugeController.Progress (
                1.0F,
                (long remainExp) => {},
                (WrappedUserMonster levelUserMonster, bool isMaxLevel) => {
                    // On each level reached during the fill, a level-up effect is spawned at
                    // levelUpEffectPosition and the label shows the new level, or MAX.
                    var effect = Instantiate (levelUpEffect, levelUpEffectPosition, transform.rotation) as GameObject;
                    uiEffectContainer.AppendChild (effect);

                    levelText.text = GetLevelText (levelUserMonster.GetCurrentLevel().level, isMaxLevel);
                },
                () => {
                    AudioManager.StopLoopedSE ();
                    RenderLoveExpGauge (callback);
                }
            );
        }

        private void RenderLoveExpGauge (Action callback = null)
        {
            dateResultAnimationPhase = DateResultAnimationPhase.GetLoveExp;

            AudioManager.PlayForLoopSE (ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.BattleResultCountUpExp));
            // Same flow as the exp gauge, but the level-up callback gets a plain love level int,
            // and the effect appears at loveLevelUpEffectPosition.
            monsterLoveExpGaugeController.Progress (
                1.0F,
                (long remainExp) => {},
                (int level, bool isMaxLevel) => {
                    var effect = Instantiate (levelUpEffect, loveLevelUpEffectPosition, transform.rotation) as GameObject;
                    uiEffectContainer.AppendChild (effect);

                    loveLevelText.text = GetLoveLevelText (level);
                },
                () => {
                    AudioManager.StopLoopedSE ();
                    // Here the callback continues the chain from Render into the treasure opening.
                    if (callback != null) {
                        callback ();
                    }
                }
            );
        }

        private void RenderOpenTreasures (Action callback)
        {
            dateResultAnimationPhase = DateResultAnimationPhase.OpenTreasures;

            StartCoroutine (OpenTreasuresCoroutine(callback));
        }

        /// <summary>
        /// Opens the cells one by one and checks each frame until the current cell's Open callback
        /// clears wait. With no treasures, callback runs at once.
        /// </summary>
        private IEnumerator OpenTreasuresCoroutine (Action callback)
        {
            bool wait = false;

            foreach (var cellController in treasureCellControllers) {
                wait = true;
                cellController.Open (() => {
                    wait = false;
                });
                while (wait) { yield return new WaitForEndOfFrame (); }
            }

            callback ();
        }

        private void RenderQuestPointBonus (Action callback)
        {
            dateResultAnimationPhase = DateResultAnimationPhase.GetQuestPoint;

            // Zero or negative quest points skip the popup and go straight to the next step.
            if(dateFinishResult.treasureQuestPoint <= 0)
            {
                callback();
                return;
            }

            PopupWindowView popupWindow = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow ();

            popupWindow.Initialize ("魔力獲得", (view) => {
                var popupWindowObj = Instantiate(this.questPointGetPopupWindowPrefab);
                var popupWindowContent = popupWindowObj.GetComponent<PopupWindowQuestPointGet>();

                // The amount before the gain is worked out as after minus gained. For example, 120
                // after with 20 from treasures shows 100 rising to 120.
                popupWindowContent.Initialize("魔力を獲得しました！", this.dateFinishResult.afterUser.questPoint - this.dateFinishResult.treasureQuestPoint, this.dateFinishResult.afterUser.questPoint, this.dateFinishResult.treasureQuestPoint);

                return popupWindowObj;
            }
            );
            // Dismissing the popup is what continues the chain. Until OK is pressed, no later step
            // runs.
            popupWindow.AddAction (new PopupWindowAction (PopupWindowActionType.OK, (controller, contentChild) => {
                controller.Dismiss ();

                callback();
 
           }));

            popupWindow.Show (true);
        }

        private void RenderFoodGet (Action callback)
        {
            dateResultAnimationPhase = DateResultAnimationPhase.GetFood;

            // With no foods the overlay is skipped. Otherwise the chain continues from the
            // overlay's close action.
            if (dateFinishResult.gotFoods.Count == 0) {
                callback ();
                return;
            }

            var overlayUiController = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<GotFoodsOverlayWindowController> (gotFoodsOverlayWindowPrefab);

            overlayUiController.Initialize ("デートで食材を入手しました", dateFinishResult.gotFoods, () => {
                overlayUiController.Close ();
                callback ();
            }
            );

            overlayUiController.Open ();
        }

        /// <summary>
        /// Passes the whole list to the recursive dialog helper, which calls callback once every
        /// item has been shown.
        /// </summary>
        private void RenderCurrencyItemGet(Action callback)
        {
            dateResultAnimationPhase = DateResultAnimationPhase.GetCurrencyItem;

            OpenDialogPopupWindowCurrencyItemGet(dateFinishResult.gotCurrencyItems, () => {
                callback();
            });
        }

        /// <summary>
        /// Shows one popup per item. Each OK recurses with the list minus its first item, so three
        /// items give three popups in turn. A null or empty list calls callback at once.
        /// </summary>
        private void OpenDialogPopupWindowCurrencyItemGet(List<GotCurrencyItem> gotCurrencyItems, Action callback=null)
        {
            if (null != gotCurrencyItems)
            {
                //最初の通貨アイテムを取りだして残りのリストを保管
                var option_firstCurrencyItem = gotCurrencyItems.FirstOption();
                if (option_firstCurrencyItem.IsDefined())
                {
                    var currencyItem = option_firstCurrencyItem.Get();

                    PopupWindowView popupWindow = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();

                    popupWindow.Initialize("確認", (view) => {
                        var popupWindowObj = Instantiate(this.currencyItemGetPopupWindowPrefab);
                        var popupWindowContent = popupWindowObj.GetComponent<PopupWindowCurrencyItemGet>();

                        // The count is read before and after SaveByGotCurrencyItem, so the popup
                        // can show the old and the new totals for this item.
                        long current_currencyItemCount = this.currencyItemService.GetDisplayableCurrentCurrencyItemCountById(currencyItem.id);
                        this.currencyItemService.SaveByGotCurrencyItem(currencyItem);
                        long displayableCurrentCount = this.currencyItemService.GetDisplayableCurrentCurrencyItemCountById(currencyItem.id);

                        popupWindowContent.Initialize(
                            currencyItem.id, 
                            "「{0}」を獲得しました。".Formats(currencyItem.name), 
                            current_currencyItemCount, 
                            displayableCurrentCount,
                            currencyItem.itemCount
                        );

                        return popupWindowObj;
                    }
                    );
                    popupWindow.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (controller, contentChild) =>
                    {
                        controller.Dismiss();
                        this.OpenDialogPopupWindowCurrencyItemGet(gotCurrencyItems.Skip(1).ToList(), callback);
                    }));

                    popupWindow.Show(true);
                }
                else
                {
                    if (null != callback)
                    {
                        callback();
                    }
                }
            }
            else
            {
                if (null != callback)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Runs last. Bonuses appear only if the love level went up; if not, the screen is marked
        /// finished at once and every bonus in gotBonuses is ignored.
        /// </summary>
        private void RenderLoveLevelUpBonus ()
        {
            dateResultAnimationPhase = DateResultAnimationPhase.GetLoveLevelUpBonus;
            
            var bonuses = dateFinishResult.gotBonuses;
            var loveLevelUpBonus = bonuses.Filter (b => b.IsSKillOpen ());

            if (dateFinishResult.beforeUserMonster.currentLoveLevel.level < dateFinishResult.afterUserMonster.currentLoveLevel.level) {
                // The plain love level popup is shown only when no bonus passes IsSKillOpen. A
                // skill-open bonus popup uses the same result prefab, which shows the level change
                // in its place.
                if (loveLevelUpBonus.IsEmpty()) {
                    CreateLoveLevelPopup (() => {
                        StartCoroutine (RenderLoveLevelupBonusCoroutine (bonuses));
                    });
                } else {
                    StartCoroutine (RenderLoveLevelupBonusCoroutine (bonuses));
                }
            } else {
                isDateEnd = true;
            }
        }

        /// <summary>
        /// Shows every bonus in list order, one popup at a time, and waits each frame until the
        /// current popup's OK clears wait. The screen is marked finished only after the last one.
        /// </summary>
        private IEnumerator RenderLoveLevelupBonusCoroutine (List<GotBonus> bonuses)
        {
            bool wait = false;

            foreach (var bonus in bonuses) {
                wait = true;
                CreateBonusPopup (bonus, () => {
                    wait = false;
                });

                while (wait) { yield return new WaitForEndOfFrame (); }
            }

            isDateEnd = true;
        }

        /// <summary>
        /// Shows the before and after love levels with no bonus, then calls onFinish when OK is
        /// pressed.
        /// </summary>
        private void CreateLoveLevelPopup (Action onFinish)
        {
            PopupWindowView popupWindow = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow ();
            popupWindow.Initialize ("親愛度レベルアップ", (view) => {
                var popupWindowObj = Instantiate (this.loveLevelBonusPopupWindowPrefab);
                var resultController = popupWindowObj.GetComponent<LoveLevelResultController> ();
                resultController.Initialize (beforeUserMonster, afterUserMonster);

                return popupWindowObj;
            });

            popupWindow.AddAction (new PopupWindowAction (PopupWindowActionType.OK, (controller, contentChild) => {
                controller.Dismiss ();
                onFinish ();
            }));

            popupWindow.Show (true);
        }

        /// <summary>
        /// The three skill-open kinds share one popup. Any other kind not listed throws
        /// InvalidEnumArgumentException, and the bonus sequence stops there.
        /// </summary>
        private void CreateBonusPopup (GotBonus bonus, Action onFinish)
        {
            switch (bonus.GetKind ()) {
            case GotBonus.Kind.Skill2Open:
            case GotBonus.Kind.Skill3Open:
            case GotBonus.Kind.Skill4Open:
                CreateSkillOpenBonusPopup (bonus, onFinish);
                break;
            case GotBonus.Kind.Stone:
                CreateStoneBonusPopup (bonus, onFinish);
                break;
            case GotBonus.Kind.SkillHeart:
                CreateSkillHeartBonusPopup (bonus, onFinish);
                break;
            default:
                throw new InvalidEnumArgumentException ("unsupported bonus");
            }
        }

        private void CreateSkillOpenBonusPopup (GotBonus bonus, Action onFinish)
        {
            PopupWindowView popupWindow = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow ();

            // Set inside the content builder. Calling Render after Show needs that builder to have
            // run by then.
            LoveLevelResultController resultController = null;
            popupWindow.Initialize ("親愛度レベルアップ", (view) => {
                var popupWindowObj = Instantiate (this.loveLevelBonusPopupWindowPrefab);
                resultController = popupWindowObj.GetComponent<LoveLevelResultController> ();
                resultController.Initialize (beforeUserMonster, afterUserMonster, bonus);

                return popupWindowObj;
            });

            popupWindow.AddAction (new PopupWindowAction (PopupWindowActionType.OK, (controller, contentChild) => {
                controller.Dismiss ();
                onFinish ();
            }));

            // The first body button, meant to be the OK action added just above, stays disabled
            // until the result controller's Render finishes, so the popup cannot be closed
            // mid-animation.
            var okButton = popupWindow.bodyButtons[0].GetComponent<Button>();
            okButton.interactable = false;

            popupWindow.Show (true);
            resultController.Render (()=>{
                okButton.interactable = true;
            });
        }

        /// <summary>
        /// Same popup flow as the stone bonus, but with the skill heart prefab and controller.
        /// </summary>
        private void CreateSkillHeartBonusPopup (GotBonus bonus, Action onFinish)
        {
            PopupWindowView popupWindow = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow ();
            popupWindow.Initialize ("親愛度レベルアップ", (view) => {
                var popupWindowObj = Instantiate (this.skillHeartBonusPopupWindowPrefab);
                var resultController = popupWindowObj.GetComponent<SkillHeartBonusResultController> ();
                resultController.Initialize (beforeUserMonster, afterUserMonster, bonus);

                return popupWindowObj;
            });

            popupWindow.AddAction (new PopupWindowAction (PopupWindowActionType.OK, (controller, contentChild) => {
                controller.Dismiss ();
                onFinish ();
            }));

            popupWindow.Show (true);
        }

        /// <summary>
        /// Shows the stone bonus with the before and after monsters, then continues the bonus loop
        /// when OK is pressed.
        /// </summary>
        private void CreateStoneBonusPopup (GotBonus bonus, Action onFinish)
        {
            PopupWindowView popupWindow = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow ();
            popupWindow.Initialize ("親愛度レベルアップ", (view) => {
                var popupWindowObj = Instantiate (this.stoneBonusPopupWindowPrefab);
                var resultController = popupWindowObj.GetComponent<StoneBonusResultController> ();
                resultController.Initialize (beforeUserMonster, afterUserMonster, bonus);

                return popupWindowObj;
            });

            popupWindow.AddAction (new PopupWindowAction (PopupWindowActionType.OK, (controller, contentChild) => {
                controller.Dismiss ();
                onFinish ();
            }));

            popupWindow.Show (true);
        }

        // デート祖のモンスターの見た目 & セリフ

        private void DateResultScenarioTalk ()

        {
            // Cleared first so that a tap cannot leave the scene until the timer below sets it
            // again.
            dateResultScenarioTalkEnded = false;
         
            var alias = dateFinishResult.beforeUserMonster.monster.name;

            // The balloon gets the monster's image id and name plus the timeline, text and voice
            // from the scenario for the result grade.
            characterTalkBalloonController.DisplayOn(
                dateFinishResult.beforeUserMonster.monster.GetImageId(), 
                alias,
                dateResultTalk.timeLine,
                dateResultTalk.talk, 
                dateResultTalk.voice, 
                null
            );

            StartCoroutine(WaitForDateResultScenarioTalk());

        }

        /// <summary>
        /// A fixed two-second delay. The talk's real length is not checked.
        /// </summary>
        private IEnumerator WaitForDateResultScenarioTalk()
        {

            yield return new WaitForSeconds(2f);

            dateResultScenarioTalkEnded = true;
        }


        // Helper
        private WrappedUserMonster CreateWrappedUserMonster (UserMonster userMonster)
        {
            MonsterParameter monsterParameter = monsterParameterDao.FindBy (userMonster).GetOrException (null);

            return new WrappedUserMonster (userMonster, monsterParameter);
        }

        /// <summary>
        /// Level 5 or higher shows a fixed label instead of a number. For example, 3 gives "3", and
        /// 5 or 7 give the label.
        /// </summary>
        private string GetLoveLevelText (int level)
        {
            if (level >= 5) {
                return "俺の嫁";
            }
            return level.ToString ();
        }

        /// <summary>
        /// A maxed level always shows MAX, whatever the number is.
        /// </summary>
        private string GetLevelText (int level, bool isMax)
        {
            if (isMax) {
                return "MAX";
            }
            return level.ToString ();
        }

        /// <summary>
        /// Each mouse press either leaves for the date top scene, once both end flags are set, or
        /// skips the counters for the current phase.
        /// </summary>
        void OnGUI()
        {
            if (Event.current.type == EventType.MouseDown) {

                if ( isDateEnd && dateResultScenarioTalkEnded ) {
                    ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.DateTop);

                }

                else  {
                
                    // Skipping from an earlier phase also skips the later gauges, so one tap
                    // during gold ends all three counts. Later phases are not handled here,
                    // because their popups need their own OK presses.
                    switch (dateResultAnimationPhase) {

                        case DateResultAnimationPhase.GetGold:
                            goldCounterController.Skip ();
                            monsterExpGaugeController.Skip ();
                            monsterLoveExpGaugeController.Skip () ;

                            break;
                            
                        case DateResultAnimationPhase.GetExp:
                            monsterExpGaugeController.Skip ();
                            monsterLoveExpGaugeController.Skip () ;

                            break;
                            
                        case DateResultAnimationPhase.GetLoveExp:
                            monsterLoveExpGaugeController.Skip () ;

                            break;
                    }
                }
            }
        }
    }
}
