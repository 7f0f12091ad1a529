/*
 * Records an amount recovered and the monsters that received it; both are set only by the
 * constructor.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle
{
	public class RecoverResult
	{
		public RecoverResult (int recover, List<BattleMonster> targets)
		{
			this.Recover = recover;
			this.Targets = targets;
		}
		
		public int Recover { get; private set; }
		
		public List<BattleMonster> Targets { get; private set; }
	}
}
