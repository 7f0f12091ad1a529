/*
 * Accumulates battle statistics in memory and turns them into a BattleStateReport.
 * ApplyBattleSession restores the totals from a saved session so that logging continues after a
 * resume.
 */
using System;

using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle {
public class DefaultBattleStateLogger : BattleStateLogger {
  private long maxLifePoint;
  private long lifePointRemained;
  private long lifePointRecovered;
  private long skillUsed;
  private int maxSkillChained;

  public DefaultBattleStateLogger(long maxLifePoint) {
    this.maxLifePoint = maxLifePoint;
  }

  public long MaxLifePoint {
    get {
      return maxLifePoint;
    }
  }

  public long LifePointRemained {
    get {
      return lifePointRemained;
    }
  }

  public long LifePointRecovered {
    get {
      return lifePointRecovered;
    }
  }

  public long SkillUsed {
    get {
      return skillUsed;
    }
  }

  public int MaxSkillChained {
    get {
      return maxSkillChained;
    }
  }

  private int percentLifePoint {
    get {
      // Floors the remaining share to a whole percent, so 37 of 120 gives 30.83 and then 30. A
      // remaining value above the maximum gives more than 100, which makes the report constructor
      // throw.
      float tmp = (float)lifePointRemained / maxLifePoint * 100;
      return UnityEngine.Mathf.FloorToInt(tmp);
    }
  }

  public void ApplyBattleSession(BattleSession battleSession) {
    maxLifePoint = battleSession.battleStateLog.maxLifePoint;
    lifePointRemained = battleSession.battleStateLog.lifePointRemained;
    lifePointRecovered = battleSession.battleStateLog.lifePointRecovered;
    skillUsed = battleSession.battleStateLog.skillUsed;
    maxSkillChained = battleSession.battleStateLog.maxSkillChained;
  }

  public void LogSkillUsed(long skillUsed) {
    this.skillUsed += skillUsed;
  }

  public void LogSkillChained(int skillChained) {
    // Keeps the longest chain seen, not a sum.
    maxSkillChained = Math.Max(maxSkillChained, skillChained);
  }

  public void LogLifePointRemained(long lifePointRemained) {
    // Overwrites the stored value, unlike the skill and recovery totals, which accumulate.
    this.lifePointRemained = lifePointRemained;
  }

  public void LogLifePointRecovered(long lifePointRecovered) {
    this.lifePointRecovered += lifePointRecovered;

    // Negative amounts are accepted, but the running total never goes below 0.
    if (this.lifePointRecovered < 0) {
      this.lifePointRecovered = 0L;
    }
  }

  /// <summary>
  /// Always returns Some, but construction throws if the values fail BattleStateReport's checks.
  /// </summary>
  public Option<BattleStateReport> ToBattleStateReportOption() {
    var report = new BattleStateReport(skillUsed, maxSkillChained, percentLifePoint, lifePointRecovered);
    return new Some<BattleStateReport>(report);
  }
}
}
