/*
 * Tracks the status effects on one battle participant and applies incoming damage to it. Every
 * status query goes through GetEnableExtraStatus, which first dispels expired entries, so reading
 * a status also prunes the shared extraStatusList. ReceiveAttack, ReceiveFixedAttack and
 * ReceiveRatioAttack each correct the defender's parameters with ApplyExtraStatus and compute a
 * damage figure. That figure then goes through ApplyInvincibleBarrier and finally DoReceiveDamage,
 * where an active barrier absorbs the hit or the subclass's ReceiveDamage takes it. Accept, Dispel
 * and DispelByType change the list, and Accept and Dispel return the affected objects.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using Selririx.Moefan.Models.Battle.Status;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle {
/// <summary>
/// Subclasses supply the parameters, life, team and the actual damage and recovery handling; this
/// base supplies the status and damage-calculation rules.
/// </summary>
public abstract class BattleObject : ExtraStatusAcceptable {
  /// <summary>
  /// May still hold expired entries until the next GetEnableExtraStatus call; entries that
  /// IsDuplicate matches are merged in Accept rather than stored twice.
  /// </summary>
  public List<ExistentExtraStatus> extraStatusList = new List<ExistentExtraStatus>();

  public abstract BattleMonsterParameter GetParameter();

  public abstract bool IsAlive();

  public abstract void ReceiveDamage(BattleObject attacker, int damage);

  public abstract RecoverResult ReceiveRecover(BattleObject target, RecoverPower recoverPower);

  public abstract RecoverRecastResult ReceiveRecoverRecast(BattleObject target, int recoverPower, Element element);

  public abstract Option<BattleObject> GetTeam();

  protected BattleObject() {
  }

  /// <summary>
  /// Returns an empty list when the status is resisted, otherwise a list holding only this object.
  /// A duplicate keeps the existing entry and raises its EffectCount to the larger value, and the
  /// incoming object is discarded: existing 2 with incoming 3 becomes 3, while incoming 1 leaves it
  /// at 2.
  /// </summary>
  public virtual List<ExtraStatusAcceptable> Accept(ExistentExtraStatus extraStatus) {
    if (CanResist(extraStatus)) {
      return new List<ExtraStatusAcceptable>();
    }
    var existentStatus = extraStatusList.FindOption(l => extraStatus.ExtraStatus.IsDuplicate(l.ExtraStatus));
    if (existentStatus.IsDefined()) {
      var existentEffectCount = existentStatus.Get().EffectCount;
      if (extraStatus.EffectCount > existentEffectCount) {
        existentStatus.Get().EffectCount = extraStatus.EffectCount;
      }
    } else {
      extraStatusList.Add(extraStatus);
    }

    var target = new List<ExtraStatusAcceptable>();
    target.Add(this);
    return target;
  }

  /// <summary>
  /// Matching uses exact runtime type: the incoming status's GetType must appear in the ResistType
  /// list of some enabled resist status, so a subclass of a listed type is not resisted.
  /// </summary>
  public bool CanResist(ExistentExtraStatus extraStatus) {
    var resistType = GetResistExtraStatus();
    return resistType.Exists(resist => {
      var resistStatus = resist as ResistExtraStatusBase;
      return resistStatus.ResistType().Exists(l => l == extraStatus.ExtraStatus.GetType());
    });
  }

  public virtual List<ExtraStatusAcceptable> Dispel(ExistentExtraStatus extraStatus) {
    extraStatusList.Remove(extraStatus);
    var target = new List<ExtraStatusAcceptable>();
    target.Add(this);
    return target;
  }
  /// <summary>
  /// Collects the matches first and then dispels each one, returning the removed entries; the
  /// result is an empty list when nothing matches.
  /// </summary>
  public virtual List<ExistentExtraStatus> DispelByType(Type t) {
    var extraStatuses = extraStatusList.Filter(e => e.ExtraStatus.GetType() == t);
    foreach (var extraStatus in extraStatuses) {
      Dispel(extraStatus);
    }
    return extraStatuses;
  }

  /// <summary>
  /// Has a side effect: disabled entries are removed through the virtual Dispel before the enabled
  /// ones are returned, so subclass overrides of Dispel also run during ordinary status queries.
  /// </summary>
  public virtual List<ExistentExtraStatus> GetEnableExtraStatus() {
    extraStatusList.Filter(x => !x.IsEnable()).ForEach(x => Dispel(x));
    return extraStatusList.Filter(x => x.IsEnable());
  }

  public virtual void ProgressExtraStatus() {
    // Barriers are skipped here, so their EffectCount changes only when DoReceiveDamage subtracts
    // absorbed damage.
    GetEnableExtraStatus().Filter(a => !(a.ExtraStatus is BarrierStatus)).ForEach(a => a.Progress());
  }

  public virtual bool CanAction() {
    // Silence is not checked, so a silenced object can still act.
    return IsAlive() && !(IsStun() || IsSleep() || IsBind());
  }

  public virtual bool IsStun() {
    return GetEnableExtraStatus().Find(e => e.ExtraStatus is StunStatus) != null;
  }

  public virtual bool IsSilence() {
    return GetEnableExtraStatus().Find(e => e.ExtraStatus is SilenceStatus) != null;
  }

  public virtual bool IsSleep() {
    return GetEnableExtraStatus().Find(e => e.ExtraStatus is SleepStatus) != null;
  }

  public virtual bool IsPoison() {
    return GetPoisonStatus().Count >= 1;
  }

  public virtual List<ExistentExtraStatus> GetPoisonStatus() {
    return GetEnableExtraStatus().Filter(e => e.ExtraStatus is PoisonStatus);
  }

  public virtual bool UseBarrier() {
    return GetBarrierStatus().IsDefined();
  }

  public virtual Option<ExistentExtraStatus> GetBarrierStatus() {
    return GetEnableExtraStatus().FindOption(e => e.ExtraStatus is BarrierStatus);
  }

  public virtual bool IsBind() {
    return GetEnableExtraStatus().Find(e => e.ExtraStatus is BindStatus) != null;
  }

  /// <summary>
  /// Reads the first enabled bind status; 0 means there is no bind.
  /// </summary>
  public virtual int GetBindTurn() {
    var bindMonster = GetEnableExtraStatus().Find(e => e.ExtraStatus is BindStatus);
    if (bindMonster != null) {
      return bindMonster.EffectCount;
    } else {
      return 0;
    }
  }

  public virtual List<ExistentExtraStatus> GetAddAbilityStatus() {
    return GetEnableExtraStatus().Filter(l => l.ExtraStatus is AddAbilityStatus);
  }

  public virtual Option<ReflectStatusBase> GetReflectExtraStatus(AttackType attackType) {
    // Normal attacks match ReflectAttackStatus and Magic attacks match
    // ReflectCurePowerAttackStatus; any other attack type never reflects.
    var reflect = GetEnableExtraStatus().FindOption(l =>
                                                    attackType == AttackType.Normal ? l.ExtraStatus is ReflectAttackStatus :
                                                    attackType == AttackType.Magic  ? l.ExtraStatus is ReflectCurePowerAttackStatus :
                                                    false);
    return reflect.Map(l => l.ExtraStatus as ReflectStatusBase);
  }

  public virtual List<ExtraStatus> GetResistExtraStatus() {
    return GetEnableExtraStatus().Filter(l => l.ExtraStatus is ResistExtraStatusBase).Select(l => l.ExtraStatus).ToList();
  }

  /// <summary>
  /// Starts from the base parameters with one attack, then folds in every enabled status in list
  /// order, each Apply receiving the previous result, so the order can matter when effects do not
  /// commute.
  /// </summary>
  public virtual MonsterParameterCorrection ApplyExtraStatus() {
    var correction = new MonsterParameterCorrection();
    correction.originalParameter = new MonsterOriginalParameter();
    correction.originalParameter.attackCount = 1;
    correction.originalParameter.attackPower = GetParameter().AttackPoint;
    correction.originalParameter.speed = GetParameter().ActiveSpeed;
    correction.originalParameter.curePower = GetParameter().CurePower;
    correction.originalParameter.element = GetParameter().Element;

    foreach (var extraStatus in GetEnableExtraStatus()) {
      correction = extraStatus.ExtraStatus.Apply(correction);
    }

    return correction;
  }

  public virtual bool HasCritical() {
    return true;
  }

  public virtual bool HasElementBonus() {
    return true;
  }

  public virtual string GetNormalAttackEffectPattern() {
    // Fills the element name, lower-cased, into the effect pattern.
    return "attack_effect_{0}".Formats(GetParameter().Element.ToString().ToLower());
  }

  /// <summary>
  /// Corrects the defender, then rolls the critical and element bonuses into a separate attack
  /// correction and converts the attack base. It then either returns a reflected result, or
  /// subtracts defense, applies element resists, clamps the value and runs the barrier filter
  /// before dealing damage.
  /// </summary>
  public virtual AttackResult ReceiveAttack(BattleObject attacker, AttackInfo attackInfo, AttackType attackType) {
    var defenseParameter = GetParameter();
    var clientElement = attackInfo.AttackElement;
    // Read before extra-status corrections are applied, so element bonuses use the defender's base
    // element.
    var defenseElement = defenseParameter.Element;

    var defenseExternalStatus = ApplyExtraStatus();

    defenseParameter = defenseExternalStatus.Apply(defenseParameter);

    var attackExternalStatus = new MonsterParameterCorrection();

    var isCritical = false;
    if (attacker.HasCritical()) {
      var enhancedCriticalDamage = attackInfo.CriticalDamageBonus + GlobalSetting.BattleCriticalEnhanced;
      var criticalRate = attackInfo.CriticalPossibilityBonus + GlobalSetting.BattleCriticalRate;
      var criticalLotteryService = new LotteryService();
      // The critical rate is the attack's bonus plus the global rate; on a win, the enhanced
      // critical bonus is added to attackPower.
      isCritical = criticalLotteryService.IsWin(criticalRate.Value);
      if (isCritical) {
        attackExternalStatus.attackPower += enhancedCriticalDamage;
      }
    }

    var isEnhanced = false;
    var isWeaken = false;
    if (attacker.HasElementBonus()) {
      // The enhanced and weakened checks run independently, so a pair matching both would receive
      // both adjustments.
      if (Elements.IsEnhanced(clientElement, defenseElement)) {
        Debug.Log("isEnhanced:::[" + clientElement + "] > [" + defenseElement + "]");
        attackExternalStatus.attackPower += GlobalSetting.BattleElementEnhanced;
        attackExternalStatus.attackPower += attackInfo.ElementWeakBonus;
        isEnhanced = true;
      }

      if (Elements.IsWeaken(clientElement, defenseElement)) {
        Debug.Log("isWeaken:::[" + clientElement + "] > [" + defenseElement + "]");
        attackExternalStatus.attackPower += GlobalSetting.BattleElementWeaken;
        isWeaken = true;
      }
    }
    Debug.Log("::::::::::ExternalStatus.attackPower : " + attackExternalStatus.attackPower.Value);

    var damage    = attackExternalStatus.attackPower.convert(attackInfo.AttackBase);
    var reflect = GetReflectExtraStatus(attackType);
    // A reflected hit returns early and skips defense, resists and barriers, and this object takes
    // no damage here; the result is flagged as reflected and carries the reflect amount, floored
    // at 0.
    if (reflect.IsDefined()) {
      var reflectDamage = Math.Max(reflect.Get().ReflectDamage(damage), 0L);
      Debug.Log(":::ReflectDamage:::" + reflectDamage);
      return new AttackResult(DamageDetail.Create(this, attackInfo.AttackBase, reflectDamage, reflectDamage, isEnhanced, isWeaken, isCritical, true));
    }
    var defense   = attackInfo.IsDefenseThrough ? 0 : defenseParameter.DefensePoint;
    var minDamage = 1;
    // Defense never drops damage below 1: damage 40 against defense 100 gives 1, and 120 against
    // defense 50 gives 70. Defense-through attacks ignore defense entirely.
    var finalDamage = (int)(UnityEngine.Mathf.Max(damage - defense, minDamage));

    Debug.Log(":::Damage:::" + finalDamage + ", Defense:::" + defense);

    // Every resist entry whose element equals the attack element scales the damage, so two
    // matching entries both apply.
    defenseParameter.Resist.ForEach(l => {
      if (l.Element == clientElement) {
        finalDamage = (int)(l.Rate.convert(finalDamage));
      }
    });

    // Clamps again because a resist rate can bring the damage to 0; only the barrier step that
    // follows may reduce a normal attack to 0.
    finalDamage = UnityEngine.Mathf.Max(finalDamage, minDamage);

    finalDamage = ApplyInvincibleBarrier(finalDamage, new Some<AttackType>(attackType));

    Debug.Log(":::Resist Element FinalDamage:::" + finalDamage + ", Defense:::" + defense);

    // roopDamage is the life actually lost, which is 0 when a barrier absorbed the hit.
    var roopDamage = DoReceiveDamage(attacker, finalDamage);

    return new AttackResult(DamageDetail.Create(this, attackInfo.AttackBase, finalDamage, roopDamage, isEnhanced, isWeaken, isCritical, false));
  }

  /// <summary>
  /// Without defense-through, defense is subtracted and the result floored at 0, so power 30
  /// against defense 50 deals 0 unless isEnsureLowerDamage raises it to 1. Critical, element and
  /// reflect logic do not apply here, and the damage also stands in as the attack base in the
  /// result.
  /// </summary>
  public virtual AttackResult ReceiveFixedAttack(BattleObject attacker, int power, bool isDefenseThrough, bool isEnsureLowerDamage = false) {
    var defenseParameter = GetParameter();
    var defenseExternalStatus = ApplyExtraStatus();
    defenseParameter = defenseExternalStatus.Apply(defenseParameter);

    var defense = isDefenseThrough ? 0 : defenseParameter.DefensePoint;
    var damage = power;
    if (!isDefenseThrough) {
      var minDamage = 0;
      damage = (int)UnityEngine.Mathf.Max(power - defense, minDamage);
    }

    if (isEnsureLowerDamage) {
      var minDamage = 1;
      damage = UnityEngine.Mathf.Max(damage, minDamage);
    }

    // With no attack type given, mighty barriers leave fixed damage unchanged.
    damage = ApplyInvincibleBarrier(damage, new None<AttackType>());

    var roopDamage = DoReceiveDamage(attacker, damage);

    return new AttackResult(DamageDetail.Create(this, damage, damage, roopDamage, false, false, false, false));
  }

  public virtual AttackResult ReceiveRatioAttack(BattleObject attacker, Rate rate, bool isDefenseThrough) {
    var defenseParameter      = GetParameter();
    var defenseExternalStatus = ApplyExtraStatus();
    defenseParameter = defenseExternalStatus.Apply(defenseParameter);
    // Damage is a share of the corrected LifePoint, and the fixed attack is forced to deal at
    // least 1 before barriers apply.
    var damage = rate.convert(defenseParameter.LifePoint);
    return ReceiveFixedAttack(attacker, damage, isDefenseThrough, isEnsureLowerDamage: true);
  }

  /// <summary>
  /// Each enabled MightyBarrier applies in turn when the attack type is known. A matching weak type
  /// subtracts the barrier's limit, floored at 0, so 500 against a limit of 300 gives 200; any
  /// other type is reduced to 0. Without an attack type, the damage passes through unchanged.
  /// </summary>
  private int ApplyInvincibleBarrier(int damage, Option<AttackType> attackType) {
    var finalDamage = damage;
    GetEnableExtraStatus().ForEach(a => {
      if (a.ExtraStatus is MightyBarrier) {
        var mightyBarrier = a.ExtraStatus as MightyBarrier;
        if (attackType.IsDefined()) {
          if (mightyBarrier.GetWeakAttackType() == attackType.Get()) {
            finalDamage = finalDamage - mightyBarrier.GetLimitOfInvincible();
            finalDamage = UnityEngine.Mathf.Max(finalDamage, 0);
          } else {
            finalDamage = 0;
          }
        }
      }
    });
    return finalDamage;
  }

  /// <summary>
  /// An active barrier absorbs the whole hit: its EffectCount is lowered by the damage, even below
  /// zero, and ReceiveDamage is not called. Otherwise the subclass takes the damage, and the same
  /// amount is returned.
  /// </summary>
  private int DoReceiveDamage(BattleObject attacker, int damage) {
    if (UseBarrier()) {
      var barrierSituation = GetBarrierStatus().Get();
      barrierSituation.EffectCount = barrierSituation.EffectCount - damage;
      return 0;
    } else {
      ReceiveDamage(attacker, damage);
      return damage;
    }
  }
}
}
