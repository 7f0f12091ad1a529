/*
 * Shows an ability point total as text. It buffers one pending change and animates it into a
 * CounterController, whose onSetNum callback writes each value to the Text on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Controllers.Common;
using Selririx.Framework;


namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterAbilityPointController : SelririxMonoBehaviour
	{
		BattleMonster monster = null;
		Text text = null;
		CounterController abilityPointCounter = null;
		/// <summary>
		/// Change not yet sent to the counter; 0 means nothing is pending.
		/// </summary>
		long deltaAbilityPoint = 0;
		float commitAbilityPointTime = 0.1F;

		void Awake()
		{
			text = GetComponent<Text>();
			abilityPointCounter = GetComponent<CounterController>();
			// Awake needs a Text and a CounterController on this GameObject; every number the
			// counter sets is written to the text.
			abilityPointCounter.onSetNum += (num) => SetAbilityPoint(num);
		}

		public void Initialize(BattleMonster monster)
		{
			this.monster = monster;
		}

		public void CommitAbilityPoint()
		{
			// A pending 0 is skipped. Otherwise the counter animates the change over
			// commitAbilityPointTime (0.1s), and the buffer is cleared either way.
			if (deltaAbilityPoint != 0) {
				abilityPointCounter.AddNum(deltaAbilityPoint, commitAbilityPointTime);
			}

			deltaAbilityPoint = 0;
		}

		public void OnUpdateAbilityPoint(float deltaAbilityPoint)
		{
			// A new update first flushes the pending one, then stores the new delta truncated
			// toward zero. For example, 2.7 becomes 2 and -1.5 becomes -1, so only whole points
			// reach the counter.
			if (this.deltaAbilityPoint != 0) {
				CommitAbilityPoint();
			}
			this.deltaAbilityPoint = (long)deltaAbilityPoint;
		}

		void SetAbilityPoint(long abilityPoint)
		{
			text.text = abilityPoint.ToString();
		}

		public string GetTextString()
		{
			return string.Empty;
		}
	}
}
