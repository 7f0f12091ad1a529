/*
 * Holds one attack's base value, element, defense-through flag and its critical and element-weak
 * bonus rates, all set once by the constructor.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle
{
	public class AttackInfo
	{
		public AttackInfo (long attack, Element element, bool isDefenseThrough, Rate criticalPossibilityBonus, Rate criticalDamageBonus, Rate elementWeakBonus)
		{
			AttackBase						= attack;
			AttackElement					= element;
			IsDefenseThrough				= isDefenseThrough;
			CriticalPossibilityBonus		= criticalPossibilityBonus;
			CriticalDamageBonus				= criticalDamageBonus;
			ElementWeakBonus				= elementWeakBonus;
		}
		
		/// <summary>
		/// The setters are private and the class never assigns them after construction, so other
		/// code can only read these values.
		/// </summary>
		public long AttackBase				{ get; private set; }
		public Element AttackElement		{ get; private set; }
		public bool IsDefenseThrough		{ get; private set; }
		public Rate CriticalPossibilityBonus{ get; private set; }
		public Rate CriticalDamageBonus		{ get; private set; }
		public Rate ElementWeakBonus		{ get; private set; }
	}
}
