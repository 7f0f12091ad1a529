/*
 * Plain data holders for a battle in progress. A session gathers the wave and continue counters,
 * treasure tallies, the state log, per-enemy sessions, five player monster slots and the team
 * session. DefaultBattleStateLogger.ApplyBattleSession copies battleStateLog into itself so that
 * logging can resume.
 */
using System.Collections.Generic;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle {
public class BattleSession {
  public long questTransactionId;
  public int wave;
  public int continueCount;
  public int updateCount;
  public int normalTreasureCount;
  public int rareTreasureCount;
  public int superRareTreasureCount;
  public long normalTreasureFoodCount;
  public long rareTreasureFoodCount;
  public long superRareTreasureFoodCount;
  /// <summary>
  /// Holds the same totals that DefaultBattleStateLogger keeps; maxLifePoint and lifePointRemained
  /// feed its life percentage.
  /// </summary>
  public BattleStateLog battleStateLog;
  public List<BattleEnemyMonsterSession> battleEnemyMonsterSessions;
  /// <summary>
  /// The five player slots are separate fields rather than a list, so code working by slot must
  /// name each field.
  /// </summary>
  public BattlePlayerMonsterSession battlePlayerMonsterSession1;
  public BattlePlayerMonsterSession battlePlayerMonsterSession2;
  public BattlePlayerMonsterSession battlePlayerMonsterSession3;
  public BattlePlayerMonsterSession battlePlayerMonsterSession4;
  public BattlePlayerMonsterSession battlePlayerMonsterSession5;
  public BattlePlayerTeamSession battlePlayerTeamSession;
}

public class BattlePlayerTeamSession {
  public long lifePoint;
  public int currentChain;
  public float restChainTime;
  /// <summary>
  /// Status effects are stored as strings and numbers, one BattleExtraStatusSession per entry,
  /// rather than as live status objects.
  /// </summary>
  public List<BattleExtraStatusSession> extraStatus;
}

public class BattleStateLog {
  public long maxLifePoint;
  public long lifePointRemained;
  public long lifePointRecovered;
  public long skillUsed;
  public int maxSkillChained;
}

public class BattlePlayerMonsterSession {
  public float currentSpeed;
  public float restPenartyTime;
  public List<BattleExtraStatusSession> extraStatus;
  public long currentSkill1Id;
  public int skill1Recast;
  public int skill1ExecutedCount;
  public long currentSkill2Id;
  public int skill2Recast;
  public int skill2ExecutedCount;
  public long currentSkill3Id;
  public int skill3Recast;
  public int skill3ExecutedCount;
}

public class BattleEnemyMonsterSession {
  public long priority;
  public long lifePoint;
  public float currentSpeed;
  public List<BattleExtraStatusSession> extraStatus;
  public EnemyTactics enemyTactics;
  public bool finishFirstAttack;
  public List<EnemyTacticsSetHistory> enemyTacticsSetHistories;
}

public class BattleExtraStatusSession {
  public string ability;
  public string target;
  public int effectCount;
  public string element;
  public int duration;
  public long power;
  public string effectPattern;
  public bool isDefenseThrough;
  public int bonus;
  public long parentSkillId;
  public long parentSkillOwnerUserMonsterId;
  public long originalSkillParameterId;
}
}
