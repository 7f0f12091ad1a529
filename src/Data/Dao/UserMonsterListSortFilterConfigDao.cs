/*
 * Saves per-screen sort and filter settings for monster lists as a file-backed list with at most
 * one intended entry per `DetailKind`. Reads fall back to an empty list when nothing has been
 * stored.
 */
namespace Selririx.Moefan.Data.Dao
{
	using System.Collections.Generic;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils;
	using Selririx.Moefan.Utils.Extensions;

	public class UserMonsterListSortFilterConfigDao : DaoListBase<UserMonsterListSortFilterConfig>
	{
		public UserMonsterListSortFilterConfigDao() : base("UserMonsterListSortFilterConfigDao.dat")
		{
		}

		public Option<UserMonsterListSortFilterConfig> FindByDetailKind(UserMonsterListSortFilterConfig.DetailKind detailKind)
		{
			List<UserMonsterListSortFilterConfig> configs = LoadOrNew();
			return configs.FindOption (v => v.GetDetailKind () == detailKind);
		}

		public List<UserMonsterListSortFilterConfig> LoadOrNew()
		{
			return Load().GetOrElse(new List<UserMonsterListSortFilterConfig>());
		}

		/// <summary>
		/// Removes every stored config of the same `DetailKind`, then appends the new one, so
		/// afterwards exactly one exists for that kind and it sits last in the list.
		/// </summary>
		public void Update (UserMonsterListSortFilterConfig config)
		{
			List<UserMonsterListSortFilterConfig> configs = LoadOrNew();
			List<UserMonsterListSortFilterConfig> tmp = configs.Filter(c => c.GetDetailKind() != config.GetDetailKind());
			tmp.Add(config);
			Save(tmp);
		}
	}
}
