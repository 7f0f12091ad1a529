// Rewritten from its callers: what DefaultBattleStateLogger and NullBattleStateLogger record of a battle.
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle {
public interface BattleStateLogger {
  void LogSkillUsed(long skillUsed);

  void LogSkillChained(int skillChained);

  void LogLifePointRemained(long lifePointRemained);

  void LogLifePointRecovered(long lifePointRecovered);

  Option<BattleStateReport> ToBattleStateReportOption();
}
}
