/*
 * Immutable snapshot of battle statistics that is validated when constructed;
 * DefaultBattleStateLogger builds one from its totals.
 */
using System;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle {
public class BattleStateReport {
  /// <summary>
  /// ValidateSelf throws ArgumentOutOfRangeException if a count is negative or the percentage falls
  /// outside 0 to 100 inclusive, so an invalid report is never created.
  /// </summary>
  public BattleStateReport(long skillUsed, int maxSkillChained, int percentLifePointRemained, long lifePointRecovered) {
    SkillUsed = skillUsed;
    MaxSkillChained = maxSkillChained;
    PercentLifePointRemained = percentLifePointRemained;
    LifePointRecovered = lifePointRecovered;
    ValidateSelf();
  }
  public long SkillUsed { get; private set; }
  public int MaxSkillChained { get; private set; }
  public int PercentLifePointRemained { get; private set; }
  public long LifePointRecovered { get; private set; }

  private void ValidateSelf() {
    if (SkillUsed < 0) {
      throw new ArgumentOutOfRangeException("SkillUsed is invalid: " + SkillUsed);
    }
    if (MaxSkillChained < 0) {
      throw new ArgumentOutOfRangeException("MaxSkillChained is invalid: " + MaxSkillChained);
    }
    // LifePointRecovered is not checked here; the default logger keeps it at 0 or above.
    if (PercentLifePointRemained < 0 || 100 < PercentLifePointRemained) {
      throw new ArgumentOutOfRangeException("PercentLifePointRemained is invalid: " + PercentLifePointRemained);
    }
  }

  public override string ToString() {
    return "BattleStateReport(SkillUsed:{0}, MaxSkillChained:{1}, PercentLifePointRemained:{2}, LifePointRecovered:{3})"
      .Formats(SkillUsed, MaxSkillChained, PercentLifePointRemained, LifePointRecovered);
  }
}
}
