/*
 * Base for one selectable sort option in the monster list: it shows or hides its check mark,
 * forwards taps to subscribers, and supplies Sort, which subclasses implement by passing their
 * comparator chain to SortByComparator.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public abstract class MonsterListSortOptionController : SelririxMonoBehaviour
	{
		public enum Kind
		{
			Rarity, Level, Element, LoveLevel, GotTime, LastDatedTime, LifePoint, AttackPower, CurePower, Speed, TotalPlus, HavingFoodAbility
		}

		public GameObject checkMark;
		private bool on;
		/// <summary>
		/// Starts as a no-op delegate so OnTap can invoke it without a null check, even with no
		/// subscribers.
		/// </summary>
		private Action<MonsterListSortOptionController> onTapHandler = (c) => {};

		public event Action<MonsterListSortOptionController> onTap
		{
			add { onTapHandler += value; }
			remove { onTapHandler -= value; }
		}

		public void OnTap()
		{
			onTapHandler(this);
		}

		public void On()
		{
			on = true;
			if (checkMark != null)
			{
				checkMark.SetActive(true);
			}
		}

		public void Off()
		{
			on = false;
			if (checkMark != null)
			{
				checkMark.SetActive(false);
			}
		}

		public abstract Kind GetKind();

		public abstract string GetName();

		/// <summary>
		/// Leaves the list unchanged unless a subclass overrides it.
		/// </summary>
		public virtual void Sort(List<WrappedUserMonster> userMonsters)
		{

		}

		protected void SortByComparator(List<WrappedUserMonster> userMonsters, List<MonsterListComparator> monsterListComparators)
		{
			// For each pair, Find stops at the first comparator with a non-zero result, and that
			// comparator's Compare is then called a second time to get the value returned.
			userMonsters.Sort((a, b) =>
			{
				// 一個ずつ比較していき、
				// 同一です。と引数が返って来なくなるまで次のComparatorに進む
				// ただし使用するComparatorのリストの 終端 に到達したら、そのまま帰る
				var comparator = monsterListComparators.Find(l => { return l.Compare(a, b) != 0; });
				// Also reached when every comparator returns 0; the UserMonster.id difference then
				// gives such pairs a fixed order.
				if (comparator == null)
				{
					// comparators が空だとここに入る
					return (int) (a.UserMonster.id - b.UserMonster.id);
				}

				return comparator.Compare(a, b);
			});
		}
	}
}
