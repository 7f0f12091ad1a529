/*
 * Keeps a row of skill lamps in step with one battle monster. Initialize gives the lamps the
 * monster's skills in order and lights those whose skill is usable now. The monster's
 * before-action event raises onChantOn when the acting skill belongs to a lamp. ReplaceSkill runs
 * one lamp's swap animation with the chanting overlay image turned off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterSkillIndicatorController : SelririxMonoBehaviour
	{
		public List<PlayerMonsterSkillIndicatorLampController> lamps;
		public Image chantingOverlay;
		BattleMonster playerMonster;

		public event Action onChantOff = () => {};
		public event Action onChantOn = () => {};

		void Awake()
		{
			TurnOffLamps();
		}

		public void Initialize(BattleMonster playerMonster)
		{
			this.playerMonster = playerMonster;
			this.playerMonster.onActionBeforeListener += OnPrepareAttack;
			ReloadSkillIcons(playerMonster);
			TurnOnLampsBeingAbleToUseSkill();
		}

		public void ReloadSkillIcons(BattleMonster playerMonster)
		{
			// Skills go to lamps in list order: with 4 lamps and 2 skills, lamps 0 and 1 get the
			// skills and lamps 2 and 3 are deactivated.
			int skillCounter = 0;
			foreach (PlayerMonsterSkillIndicatorLampController lamp in lamps)
			{
				if (playerMonster.Skills.Count > skillCounter)
				{
					lamp.Initialize(playerMonster.Skills[skillCounter++], true);
				}
				else
				{
					lamp.gameObject.SetActive(false);
				}
			}
		}

		public IEnumerator ReplaceSkill(BattleSkill before, BattleSkill after)
		{
			IEnumerator anim = null;
			foreach (var l in lamps)
			{
				// Only the first lamp whose skill id matches is replaced; with no match nothing
				// animates and the overlay stays as it was.
				if (l.HasSkill && l.Skill.Skill.id == before.Skill.id)
				{
					anim = l.ReplaceSkill(after);
					break;
				}
			}

			if (anim != null)
			{
				chantingOverlay.enabled = false;
				while (anim.MoveNext())
				{
					yield return anim.Current;
				}
				chantingOverlay.enabled = true;
			}
		}

		private void TurnOffLamps()
		{
			lamps.ForEach(lamp => lamp.TurnOff());
		}

		/// <summary>
		/// Each lamp that has a skill is lit or turned off according to CanSkillAttack; lamps
		/// without a skill are left as they are.
		/// </summary>
		private void TurnOnLampsBeingAbleToUseSkill()
		{
			GetLampsHavingSkill()
				.Filter(lamp => playerMonster.CanSkillAttack(lamp.Skill))
				.ForEach      (lamp => lamp.TurnOn())
				;
			GetLampsHavingSkill()
				.Filter(lamp => !playerMonster.CanSkillAttack(lamp.Skill))
				.ForEach      (lamp => lamp.TurnOff())
				;
		}

		private List<PlayerMonsterSkillIndicatorLampController> GetLampsHavingSkill()
		{
			return lamps.Filter(lamp => lamp.HasSkill);
		}

		public void UpdateRecastLamps()
		{
			GetLampsHavingSkill().ForEach(lamp => lamp.UpdateRecast());
		}

		public void OnChangeActivePoint()
		{
			// Turning every lamp off first also darkens the lamps without a skill, which the
			// relight pass skips.
			TurnOffLamps();
			TurnOnLampsBeingAbleToUseSkill();
		}

		public void ChantOffLamps()
		{
			onChantOff(); // dont mean. direct invoke
		}

		public void OnPrepareAttack(BattleMonsterAction action)
		{
			if (action.IsUseSkill())
			{
				ChantOnLamp(action.BattleSkill.Skill);
			}
		}

		private void ChantOnLamp(UserSkill skill)
		{
			PlayerMonsterSkillIndicatorLampController lamp = FindLamp(skill);
			// The lamp only confirms that the skill belongs to this monster's lamps; the event
			// fires without changing the lamp.
			if (lamp != null)
			{
				onChantOn();
			}
		}

		public void ChantOffLamp(UserSkill skill)
		{
			PlayerMonsterSkillIndicatorLampController lamp = FindLamp(skill);
			if (lamp != null)
			{
				onChantOff();
			}
		}

		private PlayerMonsterSkillIndicatorLampController FindLamp(UserSkill skill)
		{
			// The casts to object compare references, so only the same skill instance matches, not
			// an equal copy.
			return GetLampsHavingSkill().Find(lamp => (object)lamp.Skill.Skill == (object)skill);
		}

		public void ShowSkillChantingOverlay()
		{
			chantingOverlay.gameObject.SetActive(true);
		}

		public void HideSkillChantingOverlay()
		{
			chantingOverlay.gameObject.SetActive(false);
		}
	}
}
