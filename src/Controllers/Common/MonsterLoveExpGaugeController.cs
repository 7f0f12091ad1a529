/*
 * Drives an affection-exp gauge from a monster's state before and after gaining exp, on top of the
 * ExpGaugeController base. Initialize works out the exp gained and the fill rates at both ends,
 * then passes them to the base. Progress either hands the animation to the base or, if the monster
 * was already at max affection, runs its own countdown. RestExp is updated on every step and
 * passed out through onProgress.
 */
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common
{
  public class MonsterLoveExpGaugeController : ExpGaugeController
  {
    public long RestExp { get; private set; }

    private WrappedUserMonster beforeMonster;
    private WrappedUserMonster currentMonster;
    private WrappedUserMonster afterMonster;
    public long GotExp;

    //==================================================

    public void Initialize(WrappedUserMonster beforeMonster, WrappedUserMonster afterMonster)
    {
      this.beforeMonster = beforeMonster;
      this.afterMonster = afterMonster;
      // Builds a separate wrapper from the before-state's user monster and parameter, so later
      // reads go through this object.
      currentMonster = new WrappedUserMonster(this.beforeMonster.UserMonster, this.beforeMonster.MonsterParameter);

      // GotExp is the difference in loveExp. For example, 150 before and 420 after gives 270.
      GotExp = this.afterMonster.UserMonster.loveExp - currentMonster.UserMonster.loveExp;
      RestExp = GotExp;

      float fromRate = CalcRate(this.beforeMonster);
      float toRate = CalcRate(this.afterMonster);
      int fromLove = this.beforeMonster.UserMonster.currentLoveLevel.level;
      int toLove = this.afterMonster.UserMonster.currentLoveLevel.level;
      int maxLoveLevel = 5;

      // The final argument is true when the target affection level equals 5.
      base.Initialize(fromRate, toRate, fromLove, toLove, toLove == maxLoveLevel);
    }

    private float CalcRate(WrappedUserMonster monster)
    {
      var nextLoveLevelOption = monster.UserMonster.NextLoveLevel;

      if (nextLoveLevelOption.IsDefined())
      {
        MonsterLoveLevel currentLoveLevel = monster.UserMonster.currentLoveLevel;
        var nextLoveLevel = nextLoveLevelOption.Get();
        // Fill within the current level: loveExp 150 with thresholds 100 and 300 gives
        // (150-100)/(300-100) = 0.25. At max affection it returns 0.
        return (float)(monster.UserMonster.loveExp - currentLoveLevel.exp) / (float)(nextLoveLevel.exp - currentLoveLevel.exp);
      } else
      {
        return 0f;
      }
    }

    public void Progress(float levelUpSeconds, Action<long> onProgress, Action<int, bool> onLevelUp, Action onFinish)
    {
      // When the starting monster has no next affection level, the base gauge is skipped and the
      // time-based countdown runs instead.
      if (!beforeMonster.UserMonster.NextLoveLevel.IsDefined())
      {
        StartCoroutine(ProgressMaxLevel(levelUpSeconds, onProgress, onFinish));
        return;
      }

      // RestExp becomes GotExp times the value the base passes to the progress callback. onLevelUp
      // is flagged true when level 5 is reached.
      Progress(
        levelUpSeconds,
         (c) =>
         {
           RestExp = (long)(GotExp * c);
           onProgress(RestExp);
         },
        (l) => onLevelUp(l, l == 5),
        () => onFinish()
      );
    }

    private IEnumerator ProgressMaxLevel(float levelUpSeconds, Action<long> onProgress, Action onFinish)
    {
      slider.value = 1;

      float totalAddedRate = 0f;
      while (true)
      {
        // Each frame adds deltaTime/levelUpSeconds to the total. With GotExp 100 and 2 seconds,
        // RestExp is 50 after one second and is clamped to 0 once the total reaches 1, which ends
        // the loop. A GotExp of 0 finishes on the first frame.
        float addRate = Time.deltaTime / levelUpSeconds;
        totalAddedRate += addRate;

        long totalAddedExp = (long)(GotExp * totalAddedRate);
        RestExp = this.GotExp - totalAddedExp;
        if (RestExp < 0) RestExp = 0;

        onProgress(RestExp);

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
