// Written from its caller (BattleMonsterResultContoller): one party monster's label on the result screen, counting its experience and level up from before to after.
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.BattleResult
{
	/// <summary>
	/// Shows one party monster's name, level and experience, counting up from before the battle to
	/// after it. IsFinish tells the caller when the final values are in place.
	/// </summary>
	public class BattleMonsterResultLabelContoller : SelririxMonoBehaviour
	{
		public Text nameText;
		public Text levelText;
		public Text expText;
		public GameObject levelUpObject;
		public float countUpSecond = 1.5f;

		private WrappedUserMonster before;
		private WrappedUserMonster after;
		private Coroutine countUp;

		public bool IsFinish { get; private set; }

		public void Initialize(WrappedUserMonster before, WrappedUserMonster after)
		{
			this.before = before;
			this.after = after;
			nameText.text = after.UserMonster.monster.name;
			// The label starts at the pre-battle level and experience, and the name comes from the
			// after state.
			Show(before.UserMonster.level, before.UserMonster.exp);
			levelUpObject.SetActive(false);
		}

		public void Progress()
		{
			// The handle is kept so Skip can stop the count.
			countUp = StartCoroutine(CountUp());
		}

		public void Skip()
		{
			// Skip also works before Progress, since the handle is null then.
			if (countUp != null)
			{
				StopCoroutine(countUp);
			}
			Finish();
		}

		IEnumerator CountUp()
		{
			// The experience moves linearly from its old to its new value. From 100 to 400 at 0.75
			// of 1.5 seconds, it reads 250.
			long from = before.UserMonster.exp, to = after.UserMonster.exp;
			for (float t = 0; t < countUpSecond; t += Time.deltaTime)
			{
				// The level text keeps its old value while counting. Finish sets the new level.
				expText.text = ((long)Mathf.Lerp(from, to, t / countUpSecond)).ToString();
				yield return null;
			}
			Finish();
		}

		void Finish()
		{
			countUp = null;
			Show(after.UserMonster.level, after.UserMonster.exp);
			// The level-up mark shows only when the level actually rose.
			levelUpObject.SetActive(after.UserMonster.level > before.UserMonster.level);
			IsFinish = true;
		}

		void Show(int level, long exp)
		{
			levelText.text = "Lv." + level;
			expText.text = exp.ToString();
		}
	}
}
