/*
 * Describes a status change caused by an action: the acting monster, the affected objects, the
 * status applied and any statuses removed. The public IsResist overloads fetch the active statuses
 * of a player team, an enemy team or a monster, and all three share one private check.
 */
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle
{
	public class ExtraStatusChangeResult
	{
		public ExtraStatusChangeResult (BattleMonster client, List<ExtraStatusAcceptable> targets)
		{
			Client = client;
			Targets = targets;
		}
		
		public List<ExtraStatusAcceptable> Targets { get; private set; }
		
		public ExistentExtraStatus ExtraStatus { get; set; }
		
		public List<ExistentExtraStatus> RecoverExtraStatus { get; set; }

		public BattleMonster Client {get;set;}
		
		public bool IsResist (PlayerMonsterTeam team)
		{
			return IsResist (team, team.GetEnableExtraStatus ());	
		}
		
		public bool IsResist (EnemyMonsterTeam team)
		{
			return IsResist (team, team.GetEnableExtraStatus ());	
		}
		
		public bool IsResist (BattleMonster monster)
		{
			return IsResist (monster, monster.GetEnableExtraStatus ());	
		}
		
		
		/// <summary>
		/// Returns true only for a debuff status when Targets is non-null and IsEmpty holds for it.
		/// It is then true when obj can resist the status or when exs holds no status of the same
		/// runtime type. A missing status or a non-debuff gives false.
		/// </summary>
		private bool IsResist (BattleObject obj, List<ExistentExtraStatus> exs)
		{
			if (this.ExtraStatus != null && this.ExtraStatus.ExtraStatus != null) {
				var isDebuff = this.ExtraStatus.ExtraStatus.Setting ().IsDebuff;
				var isDebuffSkill = isDebuff && Targets != null && Targets.IsEmpty ();
				
				if (isDebuffSkill) {
					if (obj.CanResist (this.ExtraStatus)) {
						return true;
					} else {
						return !HasExtraStatus (exs);	
					}
				}
				return false;
			} else {
				return false;
			}
		}


		bool HasExtraStatus (List<ExistentExtraStatus> exs)
		{
			return exs.Exists (ex => ex.ExtraStatus.GetType () == this.ExtraStatus.ExtraStatus.GetType ());
		}
	}
}
