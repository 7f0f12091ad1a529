// Rewritten from its callers: an extra status (buff, debuff, resist, barrier...), what can carry one,
// and a status in force on a battle object with its remaining count.
using Selririx.Moefan.Models.Battle.Ability;

namespace Selririx.Moefan.Models.Battle {
public interface ExtraStatus {
  MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection);

  ExtraStatusSetting Setting();

  bool IsDuplicate(ExtraStatus extraStatus);
}

/// <summary>
/// Marks what can receive extra statuses (BattleObject: monsters and teams).
/// </summary>
public interface ExtraStatusAcceptable {
}

/// <summary>
/// EffectCount is the number of own actions left (for a barrier: the damage it still absorbs); the
/// status is in force while it is above 0.
/// </summary>
public class ExistentExtraStatus {
  public AbilityParameter AbilityParameter { get; private set; }

  public ExtraStatus ExtraStatus { get; private set; }

  public int EffectCount { get; set; }

  public static ExistentExtraStatus Create(AbilityParameter abilityParameter, ExtraStatus extraStatus, int effectCount) {
    var result = new ExistentExtraStatus();
    result.AbilityParameter = abilityParameter;
    result.ExtraStatus = extraStatus;
    result.EffectCount = effectCount;
    return result;
  }

  public bool IsEnable() {
    return EffectCount > 0;
  }

  public void Progress() {
    EffectCount = EffectCount - 1;
  }
}
}
