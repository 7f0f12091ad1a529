/*
 * Drives one skill lamp in the battle UI: it shows the skill icon and dims or lights it, shows the
 * recast countdown, shows a lock image for locked skills, and spawns effects. Call Initialize
 * first. After that, UpdateRecast, TurnOn and TurnOff change the lamp's state, and the
 * ReplaceSkill coroutine swaps in a new skill with an animation. The charged flag is shared by
 * these methods and stops the charge animation from replaying while the recast stays at zero.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterSkillIndicatorLampController : SelririxMonoBehaviour
	{
		public BattleSkill Skill { get; private set; }

		public bool HasSkill
		{
			get
			{
				return Skill != null;
			}
		}

		public Material visualMaterial;
		public Image enableVisual;
		public CloneTweenPlayer visualCloneTweenPlayer;

		public GameObject skillChargeEffectPrefab;
		public GameObject changeSkillEffectPrefab;
		public GameObject changeRecastEffectPrefab;
		public Image lockImage;
		public Text recastText;

		private Color activeColor = new Color(1, 1, 1, 1);
		private Color nonActiveColor = new Color(0.2f, 0.2f, 0.2f, 1);
		private bool isMini;
		/// <summary>
		/// Set when the lamp has shown its ready state. It is cleared when the recast becomes
		/// nonzero, or when TurnOff runs for an unlocked skill.
		/// </summary>
		private bool charged;

		void Awake()
		{
			// Awake runs before Initialize, so Skill is null here. Only the colour is dimmed, and
			// the skill-dependent steps are skipped.
			TurnOff();
		}

		public void Initialize(BattleSkill skill, bool mini = true)
		{
			Skill = skill;
			isMini = mini;
			Sprite iconSprite = BattleResourceManager.Instance.LoadSkillIcon(skill.Skill, mini);
			enableVisual.sprite = iconSprite;
			if (visualMaterial != null)
			{
				// Each lamp gets its own copy of the shared material, so edits to one lamp's
				// material do not reach other lamps.
				enableVisual.material = new Material(visualMaterial);
			}
			if (recastText != null)
			{
				// An empty text means no countdown is shown, and UpdateRecastText relies on this
				// to skip parsing.
				recastText.text = string.Empty;
			}
		}

		/// <summary>
		/// Skill changes at once, but the icon only changes after about 0.55 seconds, once the swap
		/// effect has spawned. About two seconds later the lamp is dimmed if the new skill still
		/// has a recast. Otherwise it is marked charged, so UpdateRecast will not replay the charge
		/// effect.
		/// </summary>
		public IEnumerator ReplaceSkill(BattleSkill skill)
		{
			Skill = skill;
			var nextSprite = BattleResourceManager.Instance.LoadSkillIcon(skill.Skill, isMini);
			yield return new WaitForSeconds(0.5f);
			if (gameObject.activeInHierarchy && changeSkillEffectPrefab != null)
			{
				GameObject effect = Instantiate(changeSkillEffectPrefab) as GameObject;
				gameObject.AppendChild(effect);
			}
			yield return new WaitForSeconds(0.05f);
			if (recastText != null)
			{
				recastText.text = string.Empty;
			}
			enableVisual.color = activeColor;
			enableVisual.sprite = nextSprite;
			if (visualMaterial != null)
			{
				enableVisual.material = new Material(visualMaterial);
			}
			yield return new WaitForSeconds(1);
			visualCloneTweenPlayer.Play("Wait");
			yield return new WaitForSeconds(1);
			if (Skill.Recast != 0)
			{
				enableVisual.color = nonActiveColor;
			}
			else
			{
				charged = true;
			}
			UpdateRecastText();
		}

		/// <summary>
		/// Example: with Recast 2, the text reads "2", the lamp is dimmed and charged is cleared.
		/// When Recast later reaches 0, the text is cleared, the lamp lights, and the charge
		/// coroutine starts once. A missing or locked skill leaves everything unchanged.
		/// </summary>
		public void UpdateRecast()
		{
			if (HasSkill && Skill.Skill.IsUnlocked())
			{
				UpdateRecastText();
				if (Skill.Recast == 0)
				{
					enableVisual.color = activeColor;
					if (visualCloneTweenPlayer != null && !charged)
					{
						charged = true;
						// Coroutines cannot start on an inactive object. charged is still set, so
						// an inactive lamp skips the effect for this charge.
						if (gameObject.activeInHierarchy)
						{
							StartCoroutine(SkillActiveCoroutine());
						}
					}
				}
				else
				{
					enableVisual.color = nonActiveColor;
					charged = false;
				}
			}
		}

		/// <summary>
		/// Compares the number shown with the new recast. For example, text "3" with Recast 2 plays
		/// the recover effect and then shows "2". Going to 0 plays no effect and clears the text.
		/// </summary>
		private void UpdateRecastText()
		{
			if (recastText != null)
			{
				if (recastText.text != string.Empty)
				{
					var old = int.Parse(recastText.text);
					if (Skill.Recast != 0 && old != Skill.Recast && gameObject.activeInHierarchy)
					{
						StartCoroutine(SkillRecastRecoverEffect());
					}
				}
				if (Skill.Recast == 0)
				{
					recastText.text = string.Empty;
				}
				else
				{
					recastText.text = string.Format("{0}", Skill.Recast);
				}
			}
		}

		public void TurnOff()
		{
			enableVisual.color = nonActiveColor;
			if (HasSkill && Skill.Skill.IsUnlocked())
			{
				UpdateRecastText();
				charged = false;
			}
			SetLockImage();
		}

		/// <summary>
		/// The countdown text is cleared even when the skill is locked or missing.
		/// </summary>
		public void TurnOn()
		{
			if (HasSkill && Skill.Skill.IsUnlocked())
			{
				enableVisual.color = activeColor;
				charged = true;
			}
			else
			{
				enableVisual.color = nonActiveColor;
			}
			if (recastText != null)
			{
				recastText.text = string.Empty;
			}
			SetLockImage();
		}

		/// <summary>
		/// Plays the charge tween three times, 0.05 seconds apart, then the wait tween three times,
		/// one second apart.
		/// </summary>
		private IEnumerator SkillActiveCoroutine()
		{
			if (skillChargeEffectPrefab != null)
			{
				GameObject effect = Instantiate(skillChargeEffectPrefab) as GameObject;
				gameObject.AppendChild(effect);
			}
			yield return new WaitForSeconds(0.5f);
			visualCloneTweenPlayer.Play("Charge");
			yield return new WaitForSeconds(0.05f);
			visualCloneTweenPlayer.Play("Charge");
			yield return new WaitForSeconds(0.05f);
			visualCloneTweenPlayer.Play("Charge");
			yield return new WaitForSeconds(0.05f);
			visualCloneTweenPlayer.Play("Wait");
			yield return new WaitForSeconds(1);
			visualCloneTweenPlayer.Play("Wait");
			yield return new WaitForSeconds(1);
			visualCloneTweenPlayer.Play("Wait");
		}

		private IEnumerator SkillRecastRecoverEffect()
		{
			// Waits one frame before spawning the recast-change effect.
			yield return null;
			if (changeRecastEffectPrefab != null)
			{
				GameObject effect = Instantiate(changeRecastEffectPrefab) as GameObject;
				gameObject.AppendChild(effect);
			}
			yield return new WaitForSeconds(0.5f);
		}

		private void SetLockImage()
		{
			// With no skill or no lock image, the lock's visibility is left as it was.
			if (lockImage != null && Skill != null)
			{
				if (Skill.Skill.IsUnlocked())
				{
					lockImage.gameObject.SetActive(false);
				}
				else
				{
					lockImage.gameObject.SetActive(true);
				}
			}
		}
	}
}
