/*
 * Drives the player side of a battle. Initialize pairs each child PlayerMonsterController with a
 * team member by position, hides the spare children, routes their skill-selection events back
 * here, and builds one ChainSkill that the team model and the skill controller share. The later
 * calls (ApplyBattleSession, OnContinue, OnFinishWave, ResetWave and the auto mode) all work over
 * the controller list built during setup, so Initialize must run before any of them. The
 * canSkillSelect flag decides whether taps on the overlay are passed on. The auto list holds one
 * entry for each monster controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Views;
using Selririx.Moefan.Views.Battle;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Services;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerTeamController : SelririxMonoBehaviour
	{
		public PlayerInformationsController playerInformationsController;
		public PlayerTeamLifePointController playerTeamLifePointController;
		public MonsterStatusIconsController monsterStatusIconsController;
		public PlayerAllSkillController playerAllSkillController;

		public GameObject playerSkillEffectBoard;
		public GameObject enemySkillEffectBoard;
		public GameObject playerTeamEffectPositionObject;

		/// <summary>
		/// These start as no-op delegates, so the private relays can invoke them with no null check
		/// unless a caller assigns null.
		/// </summary>
		public System.Action onSelectSkillBefore = () => {};
		public System.Action onSelectSkillAfter = () => {};

		// 以下Initializeで取得する
		private PlayerMonsterTeam playerTeam;

		private List<PlayerMonsterController> playerMonsterControllers;
		private PlayerTeamBattleEffectController playerTeamBattleEffectController;

		private ChainSkill chainSkill;

		private List<AutoPlayerMonsterContoller> autoPlayerMonsterControllers;
		private bool isAutoMode;

		public GameObject playerSkillSelectBlockObject;

		/// <summary>
		/// Initialize sets this to true and DisableSkillSelect clears it. While it is false,
		/// OnSelectSkillOverlayMonsterArea ignores selections.
		/// </summary>
		private bool canSkillSelect;

		public void Initialize(PlayerMonsterTeam playerTeam, EnemyTeamController enemyTeamController)
		{
			this.playerMonsterControllers = new List<PlayerMonsterController>();

			this.playerTeam = playerTeam;

			List<PlayerBattleMonster> playerMonsters = playerTeam.GetMonsters();

			// The index i picks the team member, so the order of the children decides which
			// monster each slot shows. Slots past the team size are deactivated and left out of
			// playerMonsterControllers, so every later loop touches only the used slots.
			ForAllChildsWithIndex(
				(o) => { return o.GetComponent<PlayerMonsterController>() != null; },
				(i, obj) => {
					PlayerMonsterController player = obj.GetComponent<PlayerMonsterController>();

					if (i < playerMonsters.Count)
					{
						PlayerBattleMonster playerMonster = playerMonsters[i]; // ここのところ合ってるのかいまいち自信がない

						player.Initialize(playerAllSkillController, playerMonster);
						player.onSelectSkillBefore += OnSelectSkillBefore;
						player.onSelectSkillAfter += OnSelectSkillAfter;
						player.onSelectSkillOverlayMonsterArea += OnSelectSkillOverlayMonsterArea;

						this.playerMonsterControllers.Add(player);
					}
					else
					{
						player.gameObject.SetActive(false);
					}
				}
			);

			playerTeamLifePointController.Initialize(playerTeam);
			monsterStatusIconsController.Initialize(() => { return this.playerTeam.GetEnableExtraStatus(); });

			playerTeamBattleEffectController = GetComponentOrAddComponent<PlayerTeamBattleEffectController>();
			playerTeamBattleEffectController.Initialize(monsterStatusIconsController, playerTeamLifePointController, playerTeamEffectPositionObject, playerTeam);

			// The team model and playerAllSkillController get the same ChainSkill instance, so
			// both see the same chain state. ResetWave resets this one instance between waves.
			chainSkill = new ChainSkill(this.playerTeam.GetChainTimeBonus());
			chainSkill.Reset();

			this.playerTeam.SetChainSkill(chainSkill);
			playerAllSkillController.SetChainSkill(chainSkill);
			playerAllSkillController.SetEnemyTeamController(enemyTeamController);

			// This runs after the controller list is filled, so each active monster gets exactly
			// one auto controller and the hidden slots get none.
			autoPlayerMonsterControllers = new List<AutoPlayerMonsterContoller>();
			playerMonsterControllers.ForEach((l) => {
				AutoPlayerMonsterContoller auto = new AutoPlayerMonsterContoller(l, this, enemyTeamController);
				this.autoPlayerMonsterControllers.Add(auto);
			});

			canSkillSelect = true;
		}

		public PlayerTeamBattleEffectController GetEffectController()
		{
			return playerTeamBattleEffectController;
		}

		// ここでバトルセッションの内容を反映する
		public void ApplyBattleSession(BattleSessionService battleSessionService)
		{
			// A list position picks the session field: index 0 takes battlePlayerMonsterSession1
			// and index 4 takes battlePlayerMonsterSession5. A controller past index 4 gets no
			// session. The life bar, icons and recast display are refreshed after every monster
			// has been applied.
			battleSessionService.ApplyPlayerTeamBattleSession((battleSession) => {
				playerMonsterControllers.ZipWithIndex().ForEach((l) => {
					PlayerMonsterController player = l.Item1;
					int index = l.Item2;

					if (index == 0) {
						player.ApplyBattleSession(battleSessionService, battleSession.battlePlayerMonsterSession1);
					} else if (index == 1) {
						player.ApplyBattleSession(battleSessionService, battleSession.battlePlayerMonsterSession2);
					} else if (index == 2) {
						player.ApplyBattleSession(battleSessionService, battleSession.battlePlayerMonsterSession3);
					} else if (index == 3) {
						player.ApplyBattleSession(battleSessionService, battleSession.battlePlayerMonsterSession4);
					} else if (index == 4) {
						player.ApplyBattleSession(battleSessionService, battleSession.battlePlayerMonsterSession5);
					}

				});

				playerTeamLifePointController.SetCurrentLifePoint(playerTeam.LifePoint);
				monsterStatusIconsController.RefreshIcons();
				playerMonsterControllers.ForEach((l) => { l.OnChangeRecast(); });
			});
		}

		/// <summary>
		/// Spreads the monsters down from the top of the camera view. For example, orthographicSize
		/// 5 gives cameraHeight 10. With a slot height of 2 and 5 monsters, the step is (10-2)/4 =
		/// 2, so the y values are 5, 3, 1, -1, -3. For a single monster the divisor is Max(1,0)=1.
		/// It reads element 0, so it needs at least one controller.
		/// </summary>
		private void FitPlayersPositionYToScreenHeight()
		{
			PlayerMonsterController monster = playerMonsterControllers[0];
			float playerAreaHeight = monster.rectTransform.sizeDelta.y * monster.transform.lossyScale.y;
			float cameraHeight = Camera.main.orthographicSize * 2;
			float distancePositionY = (cameraHeight - playerAreaHeight) / System.Math.Max(1, playerMonsterControllers.Count - 1);

			float y = cameraHeight / 2; // 一番上のモンスター

			playerMonsterControllers.ForEach((player) => {
				player.SetPositionY(y);
				y -= distancePositionY;
			});
		}


		public PlayerMonsterController GetPlayerMonsterController(BattleMonster playerMonster)
		{
			// Returns null when no controller holds a matching monster.
			return playerMonsterControllers.Find((c) => { return c.GetMonster() == playerMonster; });
		}

		public List<PlayerMonsterController> GetPlayerMonsterControllers()
		{
			return playerMonsterControllers;
		}

		/// <summary>
		/// The viewport point is turned into a screen point, and the first controller whose rect
		/// contains it is chosen. Nothing happens if no slot is hit or if skill selection is
		/// disabled. The caller's own slot gets OnTap only when callerCanTap is true, so by default
		/// a drag from one monster only taps another monster.
		/// </summary>
		public void OnSelectSkillOverlayMonsterArea(PlayerMonsterController caller, Vector3 viewportPointSelected, bool callerCanTap = false)
		{
			Vector3 screenPointSelected = Camera.main.ViewportToScreenPoint(viewportPointSelected);
			PlayerMonsterController controller = playerMonsterControllers.Find((c) => { return c.ContainsInRect(screenPointSelected); });

			if (controller == null)
			{
				return;
			}

			if (!canSkillSelect) { return; }

			if (callerCanTap || controller != caller)
			{
				controller.OnTap();
			}
		}

		public void CloseSkillOverlay()
		{
			playerMonsterControllers.ForEach((c) => { c.CloseSkillOverlay(); });
		}

		/// <summary>
		/// Clears the flag first, then closes every overlay and blocks mouse-down on each monster.
		/// EnableSkillSelect re-allows mouse-down but does not reopen any overlay.
		/// </summary>
		public void DisableSkillSelect()
		{
			canSkillSelect = false;
			CloseSkillOverlay();
			playerMonsterControllers.ForEach((l) => { l.ForbidMouseDown(); });
		}

		public void EnableSkillSelect()
		{
			canSkillSelect = true;
			playerMonsterControllers.ForEach((l) => { l.EnableMouseDown(); });
		}

		private void RefreshMonsterStatusIcons()
		{
			monsterStatusIconsController.RefreshIcons();
		}

		public void OnMayChangeStatus()
		{
			RefreshMonsterStatusIcons();
		}

		public PlayerTeamLifePointController GetPlayerTeamLifePointController() { return playerTeamLifePointController; }
		public PlayerInformationsController GetPlayerInformationsController() { return playerInformationsController; }

		public void OnGameOver()
		{
			// DO NOTHING
		}

		/// <summary>
		/// The life bar is re-initialized only after playerTeam.OnContinue, so it reads the
		/// LifePoint and MaxLifePoint that call leaves behind. The active-point indicators are then
		/// refreshed.
		/// </summary>
		public void OnContinue()
		{
			playerTeam.OnContinue();
			playerTeamLifePointController.Initialize(playerTeam);
			playerMonsterControllers.ForEach((m) => { m.playerMonsterSkillIndicatorController.OnChangeActivePoint(); });
		}

		/// <summary>
		/// Each bound monster's ShowBind starts as its own coroutine. None of them is waited for
		/// here.
		/// </summary>
		public void OnContinueAfter()
		{
			playerMonsterControllers.ForEach((m) => {
				if (m.GetMonster().IsBind()) {
					StartCoroutine(m.ShowBind());
				}
			});
		}

		public IEnumerator Appear()
		{
			gameObject.SetActive(true);

			yield return null;
		}

		public IEnumerator Disappear()
		{
			gameObject.SetActive(false);

			yield return null;
		}

		public void OnFinishWave()
		{
			playerMonsterControllers.ForEach((c) => {
				c.ChantOffSkillLamps();
			});
		}

		private void OnSelectSkillBefore()
		{
			onSelectSkillBefore();
		}

		private void OnSelectSkillAfter()
		{
			onSelectSkillAfter ();
		}

		public PlayerMonsterTeam GetPlayerTeam()
		{
			return playerTeam;
		}

		/// <summary>
		/// Passes the flag to every auto controller and shows playerSkillSelectBlockObject only
		/// while auto mode is on.
		/// </summary>
		public void OnChangeAutoMode(bool autoMode)
		{
			isAutoMode = autoMode;

			autoPlayerMonsterControllers.ForEach((l) => { l.SetAutoMode(isAutoMode); });

			if (isAutoMode)
			{
				playerSkillSelectBlockObject.SetActive(true);
			}
			else
			{
				playerSkillSelectBlockObject.SetActive(false);
			}
		}

		/// <summary>
		/// Only in auto mode. It tries the actions in a fixed priority: dispel debuff, heal, dispel
		/// buff, buff, debuff, add ability, attack, cure recast. Exists stops at the first
		/// controller that returns true, and || stops at the first category that succeeds, so each
		/// call ends after at most one successful Think and the later ones are never evaluated.
		/// </summary>
		public void Progress()
		{
			if (isAutoMode)
			{
				if (autoPlayerMonsterControllers.Exists((l) => { return l.ThinkDispelDebuff(); })
					|| autoPlayerMonsterControllers.Exists((l) => { return l.ThinkHeal(); })
					|| autoPlayerMonsterControllers.Exists((l) => { return l.ThinkDispelBuff(); })
					|| autoPlayerMonsterControllers.Exists((l) => { return l.ThinkBuff(); })
					|| autoPlayerMonsterControllers.Exists((l) => { return l.ThinkDebuff(); })
					|| autoPlayerMonsterControllers.Exists((l) => { return l.ThinkAddAbility(); })
					|| autoPlayerMonsterControllers.Exists((l) => { return l.ThinkAttack(); })
					|| autoPlayerMonsterControllers.Exists((l) => { return l.ThinkCureRecast(); })
				)
				{
					return;
				}
			}
		}

		public void ResetWave()
		{
			chainSkill.Reset();
		}

	}
}
