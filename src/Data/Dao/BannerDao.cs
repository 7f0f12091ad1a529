/*
 * Queries Banner.dat for a banner by id, or for banners open at a given time, optionally limited
 * to one category.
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
	public class BannerDao : DaoListBase<Banner>
	{
		public BannerDao()
			: base("Banner.dat") { }


		public Option<Banner> FindById(long id)
		{
			return Find(banner => banner.id == id);
		}

		public List<Banner> FindOpened(DateTime time)
		{
			return Select(banner => banner.IsOpened(time));
		}		
		
		public List<Banner> FindOpenedByCategory(DateTime time, Banner.Category category)
		{
			// A banner is included only if GetCategory matches and IsOpened holds for the given
			// time.
			return Select(banner => banner.GetCategory() == category && banner.IsOpened(time));
		}
	}
}
