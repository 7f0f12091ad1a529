// Written from its callers (PlayerMonsterController, PlayerTeamController, AutoPlayerMonsterContoller, BattleController): the skill panel opened by a tap on a player monster; a chosen skill is handed on to be fired.
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerAllSkillController : SelririxMonoBehaviour
	{
		public PlayerSkillCurrentMonsterController playerSkillCurrentMonsterController;
		public Text skillName1;
		public Text skillName2;
		public Text skillName3;

		public event Action<BattleSkill, PlayerBattleMonster, BattleMonster> onUseSkill = (s, m, t) => { };

		private PlayerMonsterController owner;
		private ChainSkill chainSkill;
		private EnemyTeamController enemyTeamController;
		private BattleSkill targetingSkill;

		public bool IsOpened { get; private set; }

		public void SetChainSkill(ChainSkill chainSkill)
		{
			this.chainSkill = chainSkill;
		}

		public void SetEnemyTeamController(EnemyTeamController enemyTeamController)
		{
			this.enemyTeamController = enemyTeamController;
		}

		public void Initialize(PlayerMonsterController owner)
		{
			// A second tap on the same monster closes its panel.
			if (IsOpened && IsOwnedBy(owner))
			{
				OnCancel();
				return;
			}
			if (IsOpened)
			{
				OnCancel();
			}
			this.owner = owner;
			var monster = owner.GetMonster();
			var sprites = monster.Skills.ConvertAll(s => BattleResourceManager.Instance.LoadSkillIcon(s.Skill, true));
			var colors = monster.Skills.ConvertAll(s => Color.white);
			playerSkillCurrentMonsterController.Initialize(new PlayerSkillCurrentMonster(owner.playerMonsterMugShotController.GetCurrentSprite(), BattleResourceManager.Instance.LoadElementIcon(monster.Param.Element, true), sprites, colors), monster);
			var names = new List<Text> { skillName1, skillName2, skillName3 };
			for (int i = 0; i < names.Count; i++)
			{
				names[i].text = i < monster.Skills.Count ? monster.Skills[i].Skill.name : "";
			}
			IsOpened = true;
			gameObject.SetActive(true);
		}

		public bool IsOwnedBy(PlayerMonsterController controller)
		{
			return owner == controller;
		}

		public void OnSkill1() { SelectSkill(0); }
		public void OnSkill2() { SelectSkill(1); }
		public void OnSkill3() { SelectSkill(2); }

		private void SelectSkill(int index)
		{
			if (!IsOpened || index >= owner.GetMonster().Skills.Count)
			{
				return;
			}
			var skill = owner.GetMonster().Skills[index];
			if (!skill.CanUse())
			{
				return;
			}
			// A skill aimed at one enemy waits for the enemy tapped as its target; each living enemy shows how the
			// skill's element meets it.
			if (skill.Skill.NeedTarget())
			{
				targetingSkill = skill;
				enemyTeamController.GetEnemyMonsterControllers().FindAll(c => c.GetMonster().IsAlive()).ForEach(c => c.ShowSkillTargetIcon(skill.Skill, owner.GetMonster()));
				return;
			}
			Fire(skill, null);
		}

		// Each enemy's onCommitSelectingSkillTarget (joined by BattleController): the tapped enemy is the waiting skill's target.
		public void OnCommitSelectingSkillTarget(BattleMonster target)
		{
			if (IsOpened && targetingSkill != null)
			{
				Fire(targetingSkill, target);
			}
		}

		private void Fire(BattleSkill skill, BattleMonster target)
		{
			var caller = owner;
			Close();
			UseSkill(skill, caller.GetMonster(), target);
			caller.OnSkillSelectAfter(true);
		}

		public void UseSkill(BattleSkill skill, PlayerBattleMonster monster, BattleMonster target)
		{
			skill.SetTarget(target);
			skill.SetChain(chainSkill);
			onUseSkill(skill, monster, target);
		}

		public void OnCancel()
		{
			var caller = owner;
			Close();
			caller.OnSkillSelectAfter(false);
		}

		private void Close()
		{
			IsOpened = false;
			owner = null;
			targetingSkill = null;
			enemyTeamController.GetEnemyMonsterControllers().ForEach(c => c.OnRemoveSkillTargetAfter());
			gameObject.SetActive(false);
		}
	}
}
