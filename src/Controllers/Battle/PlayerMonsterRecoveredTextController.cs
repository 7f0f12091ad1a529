/*
 * Plays a recovery number: the text is placed at its parent's position and floated up by one
 * thirtieth of its world height over changeSecond, and DoEffect yields until that time has passed.
 */
using System.Collections;
using Selririx.Framework;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterRecoveredTextController : SelririxMonoBehaviour
	{

		private UnityEngine.Vector3 originPosition;

		public IEnumerator DoEffect(int recoveredLifePoint, float changeSecond)
		{
			Text text = GetComponent<Text>();
			text.enabled = true;
			// Starting from the parent every time keeps repeated runs from stacking upward.
			transform.position = transform.parent.transform.position;
			UnityEngine.Vector2 size = GetWorldSize();
			float vy = size.y / 30f;

			// Move
			iTween.MoveAdd(this.gameObject, iTween.Hash(
					"y", vy,
					"includechildren", false,
					"time", changeSecond
					));

			text.text = string.Format("{0}", recoveredLifePoint);
			yield return new UnityEngine.WaitForSeconds(changeSecond);
		}
	}
}
