/*
 * Drives the player's part of the battle result screen. Initialize hands it the finish result, and
 * the caller then runs the exp, gold and treasure steps in turn. Each step reports completion
 * through its callback, so the steps can be chained. Exp and gold count up on counters while a
 * sound effect loops, and opening the treasures is handed to the treasures controller.
 * SkipAllAnimation raises forward flags on the two counters; the exp and gold steps check those
 * flags on entry and jump straight to the final values.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine.UI;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.BattleResult
{
    using Quest = Selririx.Moefan.Models.Entities.Quest;
    public class BattleUserResultController : SelririxMonoBehaviour
    {
        public TreasuresController treasuresController;
        public Text levelText;
        public CounterController lootExpAmount;
        public UserExpGaugeController userExpGuageController;
        public CounterController lootGoldAmount;
        public GameObject levelUpEffectPrefab;
        public Vector3 levelUpEffectPosition;
        public GameObject levelUpEffectContainerObject;
        public GameObject missionResultPopupWindowPrefab;

        private bool isFinishedShowing = false;
        private bool isLoadedHome = false;
        private float fadeGoingToHomeSecond = 1f;
        /// <summary>
        /// Passed to AddNum for the gold count-up. The exp updates pass 0 instead, because the
        /// gauge paces them.
        /// </summary>
        private float countUpTime = 1f;
        private QuestFinishResult finishResult;
        private Quest quest;
        private StoryReadDao storyReadDao;
        private ClearedQuestDao clearedQuestDao;
        private UserMonster targetUserMonster;
        private DateResultStageController.DateResultTalk dateResultTalk;

        public void Initialize(QuestFinishResult questFinishResult, Quest selectedQuest)
        {
            finishResult = questFinishResult;
            quest = selectedQuest;
            
            // Must run before any Render method, since they all read finishResult. The gauge is
            // built here from the before and after user snapshots, and the treasure cells from the
            // monsters obtained.
            userExpGuageController.Initialize(finishResult.beforeUser, finishResult.afterUser);
            treasuresController.Initialize(finishResult.treasureUserMonsters);
        }

        public void RenderExpAnimation(System.Action callback)
        {
            // If forwarding was already requested, the step ends at once. The exp counter and
            // level text are set to the final results.
            if(lootExpAmount.IsRequestedToForward)
            {
                lootExpAmount.SetNum(finishResult.afterUser.exp - finishResult.beforeUser.exp);
                SetLevel(finishResult.afterUser.currentLevel.level);
                callback();
                return;
            }

            var bgmClip = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.BattleResultCountUpExp);
            AudioManager.PlayForLoopSE(bgmClip);

            var currentLevel = finishResult.beforeUser.currentLevel.level;
            SetLevel(currentLevel);

            // Gained exp is the difference between the two snapshots. restExp tracks how much the
            // counter has not shown yet.
            var totalExp = finishResult.afterUser.exp - finishResult.beforeUser.exp;
            var restExp = totalExp;
            userExpGuageController.Progress(1f,
                (l) =>
                {
                    // The value passed in becomes the new remaining amount, so the counter grows
                    // by the drop since the last call. With 100 total, values 70 and then 20 add
                    // 30 and then 50, leaving 80 shown.
                    var updateAmount = restExp - l;
                    lootExpAmount.AddNum(updateAmount, 0f);
                    restExp -= updateAmount;
                },
                (l) =>
                {
                    var levelUpEffectObject = Instantiate(levelUpEffectPrefab, levelUpEffectPosition, transform.rotation) as GameObject;
                    levelUpEffectContainerObject.AppendChild(levelUpEffectObject);

                    // Each level-up event spawns one effect and raises the shown level by one,
                    // counting from the starting level.
                    ++currentLevel;
                    SetLevel(currentLevel);
                },
                () => {
                    // Sets the counter and level to the final values, whatever the update calls
                    // added up to.
                    lootExpAmount.SetNum(totalExp);

                    SetLevel(finishResult.afterUser.currentLevel.level);

                    AudioManager.StopLoopedSE();

                    callback();
                });
        }

        private void SetLevel(int level)
        {
            levelText.text = "{0}".Formats(level);
        }

        public void RenderGoldAnimation(System.Action callback)
        {
            // When no gold was gained there is no counter, sound or animation, and the chain
            // continues at once.
            if (finishResult.gotGold <= 0)
            {
                callback();
                return;
            }

            if (lootGoldAmount.IsRequestedToForward)
            {
                lootGoldAmount.SetNum(finishResult.gotGold);
                callback();
                return;
            }

            var bgmClip = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.BattleResultCountUpGold);
            AudioManager.PlayForLoopSE(bgmClip);

            // Subscribed before AddNum starts, so the end of the count stops the looping sound and
            // hands control on.
            lootGoldAmount.onAddNumAfter += (s, d, f) =>
            {
                AudioManager.StopLoopedSE();
                callback();
            };
            lootGoldAmount.AddNum(finishResult.gotGold, countUpTime);
        }

        public void RenderTreasureAnimation(System.Action callback)
        {
            // Subscribed before opening starts, so the callback runs once the last chest has
            // opened.
            treasuresController.onOpenTreasuresAfter += () =>
            {
                callback();
            };
            treasuresController.OpenTreasures();

        }

        public void SkipAllAnimation()
        {
            // Only the counters have flags. Treasure opening is not affected here.
            lootExpAmount.IsRequestedToForward = true;
            lootGoldAmount.IsRequestedToForward = true;
        }

	}

}
