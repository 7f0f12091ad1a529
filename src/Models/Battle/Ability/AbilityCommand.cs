// Rewritten from its callers: the command behind one skill ability and the broad kind of an ability.
namespace Selririx.Moefan.Models.Battle.Ability
{
	/// <summary>
	/// Runs one ability of a skill on parameter.TargetObject; AbilityCommandCreator picks the
	/// implementation. A command may return null when it affected nothing.
	/// </summary>
	public interface AbilityCommand
	{
		ActionDetail Execute(BattleMonsterAction action, AbilityParameter parameter);
	}

	/// <summary>
	/// Broad kind of an ability (AbilityTypes.GetAbilityType); chain bonuses and dispels are keyed by it.
	/// </summary>
	public enum AbilityType
	{
		None,
		Attack,
		Heal,
		Buff,
		Debuff,
		DispelBuff,
		DispelDebuff,
		CureRecast,
	}
}
