/*
 * Animates an experience gauge from a monster's state before an exp gain to its state after it.
 * Initialize takes both snapshots, works out the gained exp and the fill rate within the starting
 * and ending levels, and passes these to the base ExpGaugeController. Progress then takes one of
 * two paths. Normally it drives the base gauge animation, updating the remaining and added exp and
 * raising a level-up callback for each level reached. If the monster was already at its last
 * level, a coroutine instead just counts the remaining exp down while the bar stays full.
 * Initialize must be called before Progress.
 */
using UnityEngine;
using System;
using System.Collections;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Common
{
    public class MonsterExpGaugeController : ExpGaugeController
    {
        /// <summary>
        /// Working snapshot that starts as the before-state and is rebuilt each time a level is
        /// reached during Progress.
        /// </summary>
        public WrappedUserMonster CurrentMonster { get; private set; }
        public long StartExp { get; private set; }
        public long GotExp { get; private set; }
        public long RestExp { get; private set; }
        public long AddedExp { get; private set; }
        public long CurrentExp { get; private set; }

        private WrappedUserMonster beforeMonster;
        private WrappedUserMonster afterMonster;

        public void Initialize(WrappedUserMonster beforeMonster, WrappedUserMonster afterMonster)
        {
            this.beforeMonster = beforeMonster;
            this.afterMonster = afterMonster;

            CurrentMonster = new WrappedUserMonster(this.beforeMonster.UserMonster, this.beforeMonster.MonsterParameter);
            // For example, before-exp 120 and after-exp 300 give GotExp 180, with RestExp starting
            // at 180 and AddedExp at 0.
            StartExp = beforeMonster.UserMonster.exp;
            GotExp = afterMonster.UserMonster.exp - CurrentMonster.UserMonster.exp;
            RestExp = GotExp;
            AddedExp = 0;
            CurrentExp = StartExp;

            var beforeRate = CalcRate(this.beforeMonster);
            var afterRate = CalcRate(this.afterMonster);
            var level = this.beforeMonster.GetCurrentLevel().level;
            var afterLevel = this.afterMonster.GetCurrentLevel().level;
            var maxLevel = this.beforeMonster.MonsterParameter.GetMaxLevel();

            // The last argument is true when the level after the gain equals the before monster's
            // maximum level.
            Initialize(beforeRate, afterRate, level, afterLevel, afterLevel == maxLevel);
        }

        /// <summary>
        /// Gives the fraction of the way from the current level's exp threshold to the next one.
        /// For example, thresholds 100 and 200 with exp 150 give 0.5. It returns 0 when there is no
        /// next level.
        /// </summary>
        private float CalcRate(WrappedUserMonster monster)
        {
            var nextLevel = monster.GetNextLevel();
            if (nextLevel.IsDefined())
            {
                var beforeLevel = monster.GetCurrentLevel();
                var afterLevel = nextLevel.Get();
                return ((float)(monster.UserMonster.exp - beforeLevel.exp) / (float)(afterLevel.exp - beforeLevel.exp));
            }
            return 0;
        }

        public void Progress(float levelUpSeconds,
                             Action<long> onProgress,
                             Action<WrappedUserMonster, bool> onLevelUp,
                             Action onFinish)
        {
            // The before-state decides the path: a monster already at its last level cannot level
            // up, so it gets only the count-down coroutine.
            if(!beforeMonster.GetNextLevel().IsDefined())
            {
                StartCoroutine(ProgressMaxLevel(levelUpSeconds, onProgress, onFinish));
            }
            else
            {
                Progress(levelUpSeconds, (rate) =>
                {
                    // Here rate is treated as the fraction of GotExp still to add. For example,
                    // GotExp 180 at rate 0.25 gives RestExp 45, AddedExp 135 and CurrentExp of
                    // StartExp plus 135.
                    RestExp = (long)(GotExp * rate);
                    AddedExp = GotExp - RestExp;
                    CurrentExp = StartExp + AddedExp;

                    onProgress(RestExp);
                }, (level) =>
                {
                    var parameter = beforeMonster.MonsterParameter;
                    // The callback runs only when the parameter defines that level. The snapshot
                    // is moved to that level's threshold exp and level and rewrapped so that
                    // GetNextLevel reflects the new level. isMax is true once no further level
                    // exists.
                    parameter.GetLevelByLevel(level).Each(monsterLevel =>
                    {
                        CurrentMonster.UserMonster.exp = monsterLevel.exp;
                        CurrentMonster.UserMonster.level = monsterLevel.level;
                        CurrentMonster = new WrappedUserMonster(CurrentMonster.UserMonster, CurrentMonster.MonsterParameter);
                        var isMax = !CurrentMonster.GetNextLevel().IsDefined();
                        onLevelUp(CurrentMonster, isMax);
                    });
                }, () =>
                {
                    onFinish();
                });
            }
        }

        private IEnumerator ProgressMaxLevel(float levelUpSeconds,
                                             Action<long> onProgress,
                                             Action onFinish)
        {
            // The bar is held full because the level cannot rise on this path.
            slider.value = 1;

            float totalAddedRate = 0;
            while (true)
            {
                // Each frame adds deltaTime over levelUpSeconds, so the count-down lasts roughly
                // levelUpSeconds. For example, 1 second at 60 fps adds about 1/60 per frame.
                var addRate = Time.deltaTime / levelUpSeconds;
                totalAddedRate += addRate;

                var totalAddedExp = (long)(GotExp * totalAddedRate);
                RestExp = GotExp - totalAddedExp;
                // The accumulated fraction can pass 1 on the last frame, so RestExp is clamped at
                // 0.
                if (RestExp < 0)
                {
                    RestExp = 0;
                }

                onProgress(RestExp);
                // The loop ends in the frame RestExp reaches 0. With GotExp of 0 this happens on
                // the first pass, and onFinish follows at once.
                if (RestExp == 0)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }
            onFinish();
        }
    }
}
