/*
 * Drives one player monster's battle panel. Initialize connects the model's progress, recast and
 * penalty events and the indicator's chant events to this controller, and sets up the effect
 * controller. OnTap hands the monster to the shared skill controller, and an executed skill then
 * blocks taps and keeps the chanting overlay up. ChangeActiveMode restores the active state only
 * when the monster is not penalized, not bound and not using a skill. While bound, a coroutine
 * checks the bind once a second, and ResetBindMode undoes the bind visuals when the bind ends or
 * its turn count reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterController : SelririxMonoBehaviour
	{
		public MonsterSkillEffectController playerSkillEffectController;
		public PlayerMonsterSkillIndicatorController playerMonsterSkillIndicatorController;
		public PlayerMonsterMugShotController playerMonsterMugShotController;
		public PlayerMonsterActiveGaugeController playerMonsterActiveGaugeController;
		public PlayerBattleEffectController playerBattleEffectController;
		public GameObject chainStartEffectPrefab;
		public GameObject chainCountEffectPrefab;
		public GameObject bindEffectPrefab;
		public Text bindTurnText;
		public Image activeBarImage;
		public Sprite bindActiveBarSprite;
		public Canvas overlayEffectCanvas;
		PlayerAllSkillController playerAllSkillController;
		public PlayerMonsterSkillChantingOverlayController playerMonsterSkillChantingOverlayController;
		public GameObject playerMonsterAttackPosePrefab;
		public Image elementFrame;
		public Image elementIcon;
		PlayerBattleMonster playerBattleMonster;
		GameObject bindEffectObject;
		Coroutine bindEffectCoroutine;
		/// <summary>
		/// Set when a selected skill is executed and cleared only when the penalty is lifted; while
		/// it is true, ChangeActiveMode leaves the overlay up and taps stay blocked.
		/// </summary>
		bool isSkillUsing;
		bool canMouseDown = true;
		public event Action onSelectSkillBefore = () => {};
		public event Action onSelectSkillAfter = () => {};
		public event Action<PlayerMonsterController, Vector3, bool> onSelectSkillOverlayMonsterArea = (me, viewportPointSelected, meCanTap) => {};

		public bool IsPenalized { get; private set; }

		public void Initialize(PlayerAllSkillController playerAllSkillController, PlayerBattleMonster playerBattleMonster)
		{
			this.playerAllSkillController = playerAllSkillController;
			this.playerBattleMonster = playerBattleMonster;
			Sprite icon = MonsterResourceManager.Instance.ReadBattleIconImage(this.playerBattleMonster.Param.Monster.GetBattleImageId());
			playerMonsterMugShotController.Initialize(this.playerBattleMonster, icon);
			playerMonsterSkillIndicatorController.Initialize(this.playerBattleMonster);
			playerMonsterSkillIndicatorController.onChantOff += HideSkillChantingOverlay;
			playerMonsterSkillIndicatorController.onChantOn += ShowSkillChantingOverlay;
			playerSkillEffectController.onDoCutInAfter += HideSkillChantingOverlayMessage;
			elementIcon.sprite = BattleResourceManager.Instance.LoadElementIcon (this.playerBattleMonster.Param.Element, true);
			elementFrame.sprite = BattleResourceManager.Instance.LoadElementFrame (this.playerBattleMonster.Param.Element);

			// Assigning these events drops every handler added before Initialize, so listeners
			// must subscribe after this call.
			onSelectSkillBefore = () => {};
			onSelectSkillAfter = () => {};
			this.playerBattleMonster.onProgressListener += OnProgress;
			this.playerBattleMonster.AllSkills.ForEach(s =>
			{
				s.onChangeRecast += OnChangeRecast;
			});
			this.playerBattleMonster.onPenaltyChangedListener += OnPenaltyChanged;
			// The inspector value of this field is replaced by what GetComponentOrAddComponent
			// returns for this object.
			playerBattleEffectController = GetComponentOrAddComponent<PlayerBattleEffectController>();
			playerBattleEffectController.Initialize(this.playerBattleMonster, this, playerMonsterMugShotController, playerMonsterSkillIndicatorController, playerSkillEffectController, playerMonsterAttackPosePrefab, chainStartEffectPrefab, chainCountEffectPrefab, overlayEffectCanvas);
		}

		public void ApplyBattleSession(BattleSessionService battleSessionService, BattlePlayerMonsterSession battlePlayerMonsterSession)
		{
			// The callback runs once the session is applied: it redraws the lamp icons for the
			// restored skills and restarts the bind display if the restored statuses include a
			// Bind ability.
			battleSessionService.ApplyPlayerMonsterBattleSession(GetMonster(), battlePlayerMonsterSession, () =>
			{
				// restore view of skill indicator lamp icons
				playerMonsterSkillIndicatorController.ReloadSkillIcons(GetMonster());

				// restore bind
				ExistentExtraStatus bindStatus = GetMonster().GetEnableExtraStatus().Find(l => l.AbilityParameter.Ability == SkillParameter.Ability.Bind);
				if (bindStatus != null)
				{
					StartCoroutine(ShowBind());
				}
			});
		}

		/// <summary>
		/// Subscribed to every skill's recast change in Initialize; it only refreshes the recast
		/// shown on the lamps and ignores its arguments.
		/// </summary>
		public void OnChangeRecast(UserSkill skill, int recast)
		{
			playerMonsterSkillIndicatorController.UpdateRecastLamps();
		}

		/// <summary>
		/// Re-checks whether the panel may leave non-active mode, then turns every lamp off and
		/// relights those whose skill is usable now.
		/// </summary>
		public void OnChangeRecast()
		{
			ChangeActiveMode();
			playerMonsterSkillIndicatorController.OnChangeActivePoint();
		}

		public void OnProgress(ActionProgressObject obj, float progressRate)
		{
			playerMonsterActiveGaugeController.ActiveGaugeValue = progressRate;
			// The progress event also refreshes the bind turn count, so the count updates even
			// when no bind coroutine is running.
			ChangeBindTurn();
		}

		public void OnPenaltyChanged(bool penalized)
		{
			IsPenalized = penalized;
			// Lifting the penalty also clears isSkillUsing; otherwise ChangeActiveMode would keep
			// returning early after a skill had been used.
			if (!penalized)
			{
				isSkillUsing = false;
				ChangeActiveMode();
			}
		}

		public void OnSkillSelectAfter(bool isSkillExec)
		{
			onSelectSkillAfter();
			// Only an executed skill shows the overlay and blocks taps; a cancelled selection just
			// raises onSelectSkillAfter.
			if (isSkillExec)
			{
				ShowSkillChantingOverlay();
				ForbidMouseDown();
				isSkillUsing = true;
			}
		}

		public void ShowSkillChantingOverlay()
		{
			playerMonsterSkillChantingOverlayController.SetSilhouetteBaseImage(playerMonsterMugShotController.GetCurrentSprite());
			playerMonsterSkillChantingOverlayController.Show();
			playerMonsterSkillIndicatorController.ShowSkillChantingOverlay();
		}

		public void ChangeActiveMode()
		{
			if (IsPenalized)
			{
				return;
			}

			if (playerBattleMonster.IsBind())
			{
				return;
			}

			if (isSkillUsing)
			{
				return;
			}

			playerMonsterSkillIndicatorController.HideSkillChantingOverlay();
			playerMonsterSkillChantingOverlayController.Hide();
			playerMonsterSkillChantingOverlayController.ResetSilhouetteBaseImage();
			EnableMouseDown();
		}

		public IEnumerator ChangeNonActiveMode()
		{
			playerMonsterSkillChantingOverlayController.SetSilhouetteBaseImage(playerMonsterMugShotController.GetCurrentSprite());
			playerMonsterSkillIndicatorController.ShowSkillChantingOverlay();
			playerMonsterSkillChantingOverlayController.Show();
			playerMonsterSkillChantingOverlayController.HideMessage();

			yield return null;
		}

		/// <summary>
		/// Starts the bind loop as its own coroutine and then steps ChangeNonActiveMode inline, so
		/// a caller yielding on ShowBind waits for the overlay switch, not for the bind to end.
		/// </summary>
		public IEnumerator ShowBind()
		{
			StartBindEffect();
			IEnumerator nonActiveMode = ChangeNonActiveMode();
			while (nonActiveMode.MoveNext())
			{
				yield return nonActiveMode.Current;
			}
		}

		private void StartBindEffect()
		{
			bindEffectCoroutine = StartCoroutine(ShowBindEffect());
		}

		private IEnumerator ShowBindEffect()
		{
			activeBarImage.overrideSprite = bindActiveBarSprite;
			while (GetMonster().IsBind() && GetMonster().IsAlive())
			{
				if (bindEffectObject == null)
				{
					bindEffectObject = InstantiateAsChild(bindEffectPrefab);
				}

				ChangeBindTurn();
				// The bind turn count is re-read once a second until the monster is unbound or
				// dead.
				yield return new WaitForSeconds(1.0f); 
			}
			ResetBindMode();
			bindEffectCoroutine = null;
		}

		private void ChangeBindTurn()
		{
			int turn = GetMonster().GetBindTurn();
			// Example: a turn count of 0 with the count visible resets the bind display, 0 with it
			// hidden does nothing, and 3 shows "3".
			if (turn == 0 && bindTurnText.gameObject.activeSelf)
			{
				// reset bind setting
				ResetBindMode();

				bindTurnText.gameObject.SetActive(false);
			}
			else if (turn > 0)
			{
				bindTurnText.gameObject.SetActive(true);
				bindTurnText.text = "{0}".Formats(GetMonster().GetBindTurn());
			}
		}

		private void ResetBindMode()
		{
			bool changed = false;
			if (bindEffectCoroutine != null)
			{
				changed = true;
				StopCoroutine(bindEffectCoroutine);
			}

			if (bindEffectObject != null)
			{
				changed = true;
				UnityEngine.Object.Destroy(bindEffectObject);
			}

			if (bindTurnText.gameObject.activeSelf)
			{
				changed = true;
				bindTurnText.gameObject.SetActive(false);
			}

			if (activeBarImage.overrideSprite != null)
			{
				changed = true;
				activeBarImage.overrideSprite = null;
			}

			// ChangeActiveMode runs only if a bind visual was actually removed, so a call with
			// nothing bound leaves the active state alone.
			if (changed)
			{
				ChangeActiveMode();
			}
		}

		public void HideSkillChantingOverlay()
		{
		}

		public void HideSkillChantingOverlayMessage()
		{
			playerMonsterSkillChantingOverlayController.HideMessage();
		}

		public void ForbidMouseDown()
		{
			canMouseDown = false;
		}

		public void EnableMouseDown()
		{
			canMouseDown = true;
		}

		/// <summary>
		/// A tap is dropped while input is blocked or the monster is penalized or silenced;
		/// otherwise it plays the tap sound, raises onSelectSkillBefore and passes this monster to
		/// the shared skill controller.
		/// </summary>
		public void OnTap()
		{
			if (!canMouseDown)
			{
				return;
			}

			if (IsPenalized)
			{
				return;
			}

			if (playerBattleMonster.IsSilence())
			{
				return;
			}

			var clip = AudioResourceManager.Instance.ReadSE(SEKey.BattlePlayerTap);
			AudioManager.PlayForSE(clip);
			onSelectSkillBefore();
			playerAllSkillController.Initialize(this);
		}

		public void CloseSkillOverlay()
		{
			// The shared overlay is cancelled only when it is open and owned by this monster, so
			// one monster cannot close another's skill list.
			if (playerAllSkillController.IsOpened && playerAllSkillController.IsOwnedBy(this))
			{
				playerAllSkillController.OnCancel();
			}
		}

		public void OnSelectSkillOverlayMonsterArea(Vector3 viewportPointSelected, bool callerCanTap = false)
		{
			onSelectSkillOverlayMonsterArea(this, viewportPointSelected, callerCanTap);
		}

		public bool ContainsInRect(Vector3 screenPoint)
		{
			return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPoint, Camera.main);
		}

		public void ChantOffSkillLamps()
		{
			playerMonsterSkillIndicatorController.ChantOffLamps();
		}

		public PlayerBattleMonster GetMonster()
		{
			return playerBattleMonster;
		}

		public PlayerBattleEffectController GetEffectController()
		{
			return playerBattleEffectController;
		}
	}
}
