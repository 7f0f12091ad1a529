// Rewritten from its callers: what fills an active gauge in MonsterActionManager and acts when it is full.
using System;

namespace Selririx.Moefan.Models.Battle {
/// <summary>
/// Implemented by BattleMonster, BattleSkill and ChainSkill. GetSpeed is the gauge gain per second;
/// the died listeners drop the object from the gauges.
/// </summary>
public interface ActionObject {
  long Id();

  float GetSpeed();

  BattleMonsterAction Action();

  ActionObjectType GetActionObjectType();

  bool IsQuick();

  ActionPriority GetActionPriority();

  void OnRestart(ActionProgressObject obj);

  void OnProgress(ActionProgressObject obj, float progressRate);

  void OnPenaltyChanged(bool penalized);

  void AddOnDiedListener(Action<ActionObject> diedListener);
}

/// <summary>
/// One gauge of an ActionObject (MonsterActionProgress).
/// </summary>
public interface ActionProgressObject {
}

public enum ActionObjectType {
  Player,
  Enemy,
  PlayerSkill,
  ChargeSkillTimeLimit,
}

/// <summary>
/// A larger value sorts first in MonsterActionManager.
/// </summary>
public enum ActionPriority {
  Normal,
  EnemyFirstAttack,
}
}
