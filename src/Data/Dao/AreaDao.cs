/*
 * Looks up areas in Area.dat by id, by category, or by open state at a given time, and removes an
 * area by rewriting the list.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using JsonFx.Json;

namespace Selririx.Moefan.Data.Dao
{
	public class AreaDao : DaoListBase<Area>
	{
		public AreaDao()
			: base("Area.dat") { }

		public Option<Area> FindById(long id)
		{
			return Find(area => area.id == id);
		}
		
		public List<Area> FindByCategory(Area.Category category)
		{
			// Compares the stored category string with the enum name, unlike FindOpenedByCategory,
			// which uses GetCategory.
			return Select(area => area.category == category.ToString());
		}
		
		public List<Area> FindOpenedByCategory(DateTime time, Area.Category category)
		{
			return Select(area => area.GetCategory() == category && area.IsOpened(time));
		}

		public void DeleteById(long id)
		{
			// Drops every entry with this id; the list is saved even when nothing matched.
			var areas = SelectAll().FilterNot(area => area.id == id);
			Save(areas);
		}
	}
}
