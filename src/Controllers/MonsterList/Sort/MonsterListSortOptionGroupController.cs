/*
 * Keeps a set of sort option controllers acting as a single choice, with one option at a time
 * current and showing its check mark. Awake subscribes to every option's tap and selects the first
 * option. A later tap on a different option moves the check mark and raises onSortOptionChange.
 * Selecting in code through SetCurrent or SetCurrentByIndex updates the marks without raising the
 * event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;
using UniRx;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class MonsterListSortOptionGroupController : SelririxMonoBehaviour
	{
		public MonsterListSortOptionController[] monsterListSortOptionControllers;
		private MonsterListSortOptionController current;
		/// <summary>
		/// No-op initial value so OnChange can raise the event with no subscribers.
		/// </summary>
		private Action<MonsterListSortOptionGroupController, MonsterListSortOptionController> onSortOptionChangeHandler = (g, o) => {};

		public event Action<MonsterListSortOptionGroupController, MonsterListSortOptionController> onSortOptionChange
		{
			add { onSortOptionChangeHandler += value; }
			remove { onSortOptionChangeHandler -= value; }
		}

		public void Awake()
		{
			foreach (MonsterListSortOptionController controller in monsterListSortOptionControllers)
			{
				controller.Off();
				controller.onTap += OnChange;
			}
			// Indexes the array directly, so an empty monsterListSortOptionControllers throws
			// here.
			SetCurrentByIndex(0);
		}

		public MonsterListSortOptionController GetCurrent()
		{
			return current;
		}

		public int GetCurrentAsIndex()
		{
			var current = GetCurrent();
			// Copies the array into a list to use ZipWithIndex and returns Item2 of the pair whose
			// Item1 is the current controller.
			return new List<MonsterListSortOptionController>(monsterListSortOptionControllers).ZipWithIndex().Find(t => t.Item1 == current).Item2;
		}

		public void SetCurrent(MonsterListSortOptionController monsterListSortOptionController)
		{
			// Every option is turned off first. If no controller has the requested Kind, none
			// stays checked and current keeps its previous value.
			new List<MonsterListSortOptionController>(this.monsterListSortOptionControllers).ForEach(c => { c.Off();});
			foreach (MonsterListSortOptionController controller in monsterListSortOptionControllers)
			{
				// Matches by Kind, not by reference, so the argument may be any controller of that
				// Kind; the first array entry with it becomes current.
				if (controller.GetKind() == monsterListSortOptionController.GetKind())
				{
					current = controller;
					current.On();
					break;
				}
			}
		}

		public void SetCurrentByIndex(int idx)
		{
			SetCurrent(monsterListSortOptionControllers[idx]);
		}

		public void OnChange(MonsterListSortOptionController controller)
		{
			// Tapping the option that is already current does nothing and raises no event.
			if (current == controller)
			{
				return;
			}

			current = controller;
			foreach (MonsterListSortOptionController c in monsterListSortOptionControllers)
			{
				if (c == current)
				{
					c.On();
				}
				else
				{
					c.Off();
				}
			}
			onSortOptionChangeHandler(this, current);
		}
	}
}
