/*
 * Collects DamageDetail entries in the order added, alongside a single Element value.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle
{
	public class BattleDamage
	{
		private List<DamageDetail> values;

		public Element Element { get; set; }

		public BattleDamage()
		{
			this.values = new List<DamageDetail>();
		}

		public void Add(DamageDetail d)
		{
			this.values.Add(d);
		}

		public List<DamageDetail> GetDamage()
		{
			// Returns the internal list itself, so changes made by callers alter this object's
			// contents.
			return this.values;
		}
	}
}
