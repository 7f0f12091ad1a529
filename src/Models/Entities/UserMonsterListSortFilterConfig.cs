/*
 * Keeps a monster-list view's detail kind, sort kind, filter kinds and sort order as enum name
 * strings, which the constructor builds from the enums. Each Get method converts its string back
 * to the enum with Utils.Enum<T>.Parse.
 */
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Controllers.MonsterList.Filter;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
	public class UserMonsterListSortFilterConfig
	{
		public enum DetailKind
		{
			Default,
			Date,
			Enhancement,
			Evolution,
			Quest,
			Dining,
			Album,
		}

		public string detailKind;
		public string sortKind;
		public List<string> filterKinds;
		public string sortOrder;

		public UserMonsterListSortFilterConfig(
			UserMonsterListSortFilterConfig.DetailKind detailKind, 
			MonsterListSortOptionController.Kind sortKind, 
			List<MonsterListFilterOptionController.Kind> filterKinds, 
			MonsterListComparator.Order sortOrder
		)   {
			this.detailKind = detailKind.ToString();
			this.sortKind = sortKind.ToString();
			// Each filter kind becomes its name, in the same order, in a new list.
			this.filterKinds = filterKinds.Map(fk => fk.ToString());
			this.sortOrder = sortOrder.ToString();
		}

		public DetailKind GetDetailKind()
		{
			return Utils.Enum<DetailKind>.Parse(detailKind, true);
		}

		public MonsterListSortOptionController.Kind GetSortKind()
		{
			return Utils.Enum<MonsterListSortOptionController.Kind>.Parse(sortKind, true);
		}

		public List<MonsterListFilterOptionController.Kind> GetFilterKinds()
		{
			return filterKinds.Map(k => Utils.Enum<MonsterListFilterOptionController.Kind>.Parse(k, true));
		}

		public MonsterListComparator.Order GetSortOrder()
		{
			// Unlike the other fields, a missing sortOrder string is not parsed; it falls back to
			// Desc.
			return sortOrder != null ? Utils.Enum<MonsterListComparator.Order>.Parse(sortOrder, true) : MonsterListComparator.Order.Desc;
		}
	}
}
