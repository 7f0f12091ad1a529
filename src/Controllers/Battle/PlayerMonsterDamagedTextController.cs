/*
 * Plays a damage number: the text rises by one thirtieth of its world height over upSecond, then
 * moves to targetPosition while shrinking to 0.3 scale over moveSecond, and a caller yielding on
 * DoEffect waits for both phases.
 */
using System.Collections;
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterDamagedTextController : SelririxMonoBehaviour
	{

		private Vector3 originPosition;
		private readonly Vector3 EffectMovedScale = Vector3.one * 0.3f;

		public IEnumerator DoEffect(long damage, float upSecond, float moveSecond, Vector3 targetPosition)
		{
			Text text = GetComponent<Text>();
			text.enabled = true;
			// Example: a world height of 60 gives a rise of 2 units.
			float vy = GetWorldSize().y / 30f;

			// Move
			iTween.MoveAdd(this.gameObject, iTween.Hash(
					"y", vy,
					"includechildren", false,
					"time", upSecond
					));

			// The number shown is the damage cast to int.
			text.text = string.Format("{0}", (int)damage);

			yield return new WaitForSeconds(upSecond);

			// Move
			iTween.MoveTo(this.gameObject, iTween.Hash(
					"position", targetPosition,
					"includechildren", false,
					"time", moveSecond,
					"easeType", iTween.EaseType.easeInSine
					));

			iTween.ScaleTo(this.gameObject, iTween.Hash(
					"scale", EffectMovedScale,
					"time", moveSecond,
					"easeType", iTween.EaseType.easeInSine
					));

			yield return new WaitForSeconds(moveSecond);
		}
	}
}
