/*
 * Sort option that orders monsters by last dated time, newest first, puts never-dated monsters
 * after them, and breaks ties by got time, newest first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.MonsterList.Sort
{
	public class MonsterListLastDatedTimeSortController : MonsterListSortOptionController
	{

		private UserMonsterLocalInfoService userMonsterLocalInfoService;

		void Awake()
		{
			userMonsterLocalInfoService = new UserMonsterLocalInfoService();
		}

		public override Kind GetKind()
		{
			return Kind.LastDatedTime;
		}

		public override string GetName()
		{
			return "デートした日";
		}

		/// <summary>
		/// Relies on Awake having created the service before the first Sort.
		/// </summary>
		public override void Sort(List<WrappedUserMonster> userMonsters)
		{
			// Dates are read from the service once per monster before sorting, and only existing
			// dates are stored, so the comparator treats a missing key as never dated. The
			// dictionary and comparators are rebuilt on each call from the service's current data.
			var cache = new Dictionary<long, DateTime>();
			userMonsters.ForEach(userMonster =>
			{
				var id = userMonster.UserMonster.id;
				var lastDatedTimeOption = userMonsterLocalInfoService.GetLastDatedTime(id);
				if (lastDatedTimeOption.IsDefined())
				{
					cache.Add(id, lastDatedTimeOption.Get());
				}
			});

			List<MonsterListComparator> comparators = new List<MonsterListComparator>()
			{
				new LastDatedTimeComparator(MonsterListComparator.Order.Desc, cache),
				new GotTimeComparator(MonsterListComparator.Order.Desc)
			};

			SortByComparator(userMonsters, comparators);
		}
	}
}
