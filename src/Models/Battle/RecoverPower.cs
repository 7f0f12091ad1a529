/*
 * Collects recovery values in the order they were added. GetRecoverPower returns the inner list
 * itself, so any changes a caller makes are kept here.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle
{
	public class RecoverPower
	{
		private List<int> values;

		public RecoverPower()
		{
			values 	= new List<int>();
		}

		public RecoverPower(int v)
		{
			values	= new List<int>();
			Add(v);
		}

		public void Add (int d)
		{
			values.Add(d);
		}

		public List<int> GetRecoverPower()
		{
			return values;
		}
	}
}
