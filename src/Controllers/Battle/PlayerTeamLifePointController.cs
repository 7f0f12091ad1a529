/*
 * Animates the team life bar, a MyLifePointBar on the same object, for damage, recovery and the
 * trailing damaged gauge. Initialize must run first because every effect reads slider and team.
 * Each effect spawns a text prefab under the grandparent transform and runs the bar animation
 * alongside it. It then waits, destroys the text and snaps the bar to a precomputed final value,
 * so the bar ends exact even if its animation drifts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Views;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerTeamLifePointController : SelririxMonoBehaviour
	{
		private PlayerMonsterTeam team;
		private MyLifePointBar slider;

		public GameObject damagedLifePointEffectPrefab;
		public GameObject recoveredLifePointEffectPrefab;

		Coroutine damagedCoroutine;
		Coroutine recoveredCoroutine;

		public float damagedEffectUpSecond = 0.4f;
		public float damagedEffectMoveSecond = 0.3f;
		public float damagedGaugeEffectSecond = 0.2f;
		public float recoveredEffectSecond = 1.0f;

		public Vector2 damagedLifePointEffectPositionAdjust = Vector2.zero;

		public void Initialize(PlayerMonsterTeam team)
		{
			this.slider = GetComponent<MyLifePointBar>();

			slider.Initialize(team.LifePoint, 0, team.MaxLifePoint);
			this.team = team;
		}

		/// <summary>
		/// Uses team.MaxLifePoint, so it needs Initialize to have stored team.
		/// </summary>
		public void SetCurrentLifePoint(long lifePoint)
		{
			slider.Initialize(lifePoint, 0, team.MaxLifePoint);
		}

		// 特殊能力はスルーする
		public IEnumerator DoDamagedEffect(long finalDamage, long lifeDamage)
		{
			// The end value is clamped at zero. For example, current 30 with lifeDamage 50 ends at
			// 0. finalDamage is only shown as text, while lifeDamage drives the bar, so the two
			// can differ.
			long finishedLifePoint = (long)Mathf.Max(slider.currentValue - lifeDamage, 0);
			// With the defaults, the total is 0.4+0.3 = 0.7 s, and the bar shakes for half of
			// that, 0.35 s.
			float allEffectSecond = damagedEffectUpSecond + damagedEffectMoveSecond;

			GameObject text = Instantiate(damagedLifePointEffectPrefab) as GameObject;
			text.transform.SetParent(transform.parent.parent, false);

			Vector3 pos = text.transform.localPosition;
			pos.x += damagedLifePointEffectPositionAdjust.x;
			pos.y += damagedLifePointEffectPositionAdjust.y;
			text.transform.localPosition = pos;

			iTween.ShakePosition(
				gameObject,
				iTween.Hash("amount", new Vector3(1, 0, 0), "includechildren", false, "time", allEffectSecond / 2)
			);

			// The target is the top edge of the bar in world units: the centre y plus half the
			// rect height times the world scale.
			Vector3 targetPosition = transform.position;
			targetPosition.y = targetPosition.y + rectTransform.sizeDelta.y / 2 * transform.lossyScale.y;

			StartCoroutine(text.GetComponent<PlayerMonsterDamagedTextController>().DoEffect(finalDamage, damagedEffectUpSecond, damagedEffectMoveSecond, targetPosition));

			// The text rises alone for damagedEffectUpSecond. Only then does the bar start
			// draining, over damagedEffectMoveSecond, after which the text is removed.
			yield return new WaitForSeconds(damagedEffectUpSecond);

			StartCoroutine(slider.DoDamagedEffect(lifeDamage, damagedEffectMoveSecond));

			yield return new WaitForSeconds(damagedEffectMoveSecond);

			Destroy(text);

			slider.SetValue(finishedLifePoint);
		}

		public IEnumerator DoRecoveredEffect(int recoveredLifePoint)
		{
			// The end value is clamped to the maximum. For example, current 90 plus 20 with a max
			// of 100 ends at 100.
			long finishedLifePoint = (long)Mathf.Min(slider.currentValue + recoveredLifePoint, team.MaxLifePoint);

			// This local const shadows the field of the same name, so this method always uses 0.5
			// s and ignores the serialized recoveredEffectSecond.
			const float recoveredEffectSecond = 0.5f;

			GameObject text = Instantiate(recoveredLifePointEffectPrefab) as GameObject;
			text.transform.SetParent(transform.parent.parent, false);

			StartCoroutine(text.GetComponent<PlayerMonsterRecoveredTextController>().DoEffect(recoveredLifePoint, recoveredEffectSecond));

			StartCoroutine(slider.DoRecoveredEffect(recoveredLifePoint, 0));

			yield return new WaitForSeconds(recoveredEffectSecond);

			Destroy(text);

			slider.SetValue(finishedLifePoint);
		}

		/// <summary>
		/// Waits damagedGaugeEffectSecond while the bar's damaged gauge catches up to the current
		/// value.
		/// </summary>
		public IEnumerator DoDamageEndedEffect()
		{
			float allEffectSecond = damagedGaugeEffectSecond;

			StartCoroutine(slider.FollowDamagedGauge(allEffectSecond));

			yield return new WaitForSeconds(allEffectSecond);
		}
	}
}
