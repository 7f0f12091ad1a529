/*
 * Collects everything one monster's action produced. Create records the actor and the action,
 * copies the used skill only when the action uses one, and copies the additional-action flag.
 * ActionDetail entries are appended afterwards through the Add methods.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Models.Battle {
	public class ActionResult {
		public ActionResult ()
		{
			ActionDetails = new List<ActionDetail> ();
		}
		
		public BattleMonster ActionOwner { get; private set; }
		public BattleMonsterAction Action { get; private set;}

		public List<ActionDetail> ActionDetails { get; private set;}
		public UserSkill Skill { get; set; }
		public bool IsAdditional { get; set; }

		public void AddActionDetail (ActionDetail detail)
		{
			this.ActionDetails.Add (detail);
		}

		public void AddActionDetails (List<ActionDetail> details)
		{
			this.ActionDetails.AddRange (details);
		}

		public bool IsEmpty ()
		{
			// An action counts as empty when it has no owner or when the action itself reports
			// empty; because of short-circuiting, Action.IsEmpty is not called when ActionOwner is
			// null.
			return ActionOwner == null || Action.IsEmpty ();
		}

		public static ActionResult Create (BattleMonster actionOwner, BattleMonsterAction action)
		{
			var result = new ActionResult ();
			result.ActionOwner = actionOwner;
			result.Action = action;
			result.ActionDetails = new List<ActionDetail> ();
			if (action.IsUseSkill ()) {
				result.Skill = action.BattleSkill.Skill;
			}
			result.IsAdditional = action.IsAdditional;
			return result;
		}

		/// <summary>
		/// Builds the same object as Create; whether the result is empty is decided later by
		/// IsEmpty, not here.
		/// </summary>
		public static ActionResult CreateEmpty (BattleMonster actionOwner, BattleMonsterAction action)
		{
			return Create (actionOwner, action);
		}

	}
}
