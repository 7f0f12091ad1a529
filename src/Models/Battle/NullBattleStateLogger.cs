/*
 * No-op logger: every call is ignored and the report is None, so callers can log without checking
 * whether statistics are kept.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle {
public class NullBattleStateLogger : BattleStateLogger {

  public void LogSkillUsed(long skillUsed) {
  }

  public void LogSkillChained(int skillChained) {
  }

  public void LogLifePointRemained(long lifePointRemained) {
  }

  public void LogLifePointRecovered(long lifePointRecovered) {
  }

  public Option<BattleStateReport> ToBattleStateReportOption() {
    return new None<BattleStateReport>();
  }
}
}
