// Rewritten from its callers: how an attack hits, for reflects and invincible barriers.
namespace Selririx.Moefan.Models.Battle {
/// <summary>
/// Physics is the attack-power hit (normal attacks and attack skills), Magic the cure-power hit.
/// Normal names the same hit as Physics: ReflectAttackStatus reflects physical damage.
/// </summary>
public enum AttackType {
  Physics,
  Normal = Physics,
  Magic,
}
}
