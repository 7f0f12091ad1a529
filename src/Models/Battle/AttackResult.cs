/*
 * Gathers the damage entries of one attack. The list given to the constructor is stored, not
 * copied, so later Add calls also change the caller's list. Add(AttackResult) appends another
 * result's entries in order.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle
{
	public class AttackResult
	{
		public AttackResult () : this (new List<DamageDetail> ()) {}
		public AttackResult (DamageDetail detail) : this (new List<DamageDetail> (){ detail }) {}
		
		public AttackResult (List<DamageDetail> DamageDetails)
		{
			this.DamageDetails = DamageDetails;
		}
		
		public List<DamageDetail> DamageDetails { get; private set; }
		
		public void Add (DamageDetail damageDetail)
		{
			DamageDetails.Add (damageDetail);
		}

		public void Add (AttackResult attackResult)
		{
			foreach (var p in attackResult.DamageDetails) {
				Add (p);
			}
		}
	}
}
