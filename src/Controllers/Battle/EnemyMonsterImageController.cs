// Written from its callers (EnemyMonsterController, EnemyBattleEffectController): the enemy's battle picture and its motions.
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	/// <summary>
	/// Holds an enemy's battle image and its motions. The coroutines wait the given seconds so
	/// callers can chain them.
	/// </summary>
	public class EnemyMonsterImageController : SelririxMonoBehaviour
	{
		public Image image;

		public void Initialize(EnemyBattleMonster monster)
		{
			// The sprite is read by the monster's battle image id, once per Initialize.
			image.sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleImage(monster.Param.Monster.GetBattleImageId());
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void Appear()
		{
			Show();
			// White restores full alpha after a death fade, so a reused slot becomes visible
			// again.
			image.color = Color.white;
		}

		public void DoEncountEffect(Action onFinish)
		{
			Appear();
			// The encounter effect is immediate, and onFinish is called in the same frame. A null
			// callback is allowed.
			if (onFinish != null) onFinish();
		}

		public IEnumerator DoAttackEffect(float second)
		{
			// The attack is shown as a vertical shake of 0.2 over the given time.
			iTween.ShakePosition(gameObject, iTween.Hash("amount", new Vector3(0, 0.2f, 0), "time", second));
			yield return new WaitForSeconds(second);
		}

		public IEnumerator ResetAttackEffect()
		{
			transform.localScale = Vector3.one;
			yield return null;
		}

		public IEnumerator DoDamagedEffect(float second, bool isCritical)
		{
			// The damage shake is horizontal: 0.3 on a critical hit, 0.1 otherwise.
			iTween.ShakePosition(gameObject, iTween.Hash("amount", new Vector3(isCritical ? 0.3f : 0.1f, 0, 0), "time", second));
			yield return new WaitForSeconds(second);
		}

		public IEnumerator DoStunEffect(float second)
		{
			// Stun has no motion and only waits.
			yield return new WaitForSeconds(second);
		}

		public IEnumerator DoDiedEffect(float second)
		{
			// The image fades alpha to 0 over the given time and is then hidden.
			iTween.ColorTo(gameObject, iTween.Hash("a", 0, "time", second));
			yield return new WaitForSeconds(second);
			Hide();
		}

		public void ResetDiedEffect()
		{
			// This restores only the color and does not Show the object. Appear does both.
			image.color = Color.white;
		}
	}
}
