/*
 * Records a recast recovery amount and its monsters. Merge appends monsters whose Id() is not yet
 * present and checks against Targets as it grows, so repeats within one call are added once.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle
{
	public class RecoverRecastResult
	{
		public RecoverRecastResult (int recover, List<BattleMonster> targets)
		{
			this.Recover = recover;
			this.Targets = targets;
		}
		
		public int Recover { get; private set; }
		
		public List<BattleMonster> Targets { get; private set; }
		
		public void Merge (List<BattleMonster> targets)
		{
			targets.ForEach (l => { if (!Targets.Exists (ll => l.Id () == ll.Id ())) {
					Targets.Add (l);
				}
			});
		}
	}
}
