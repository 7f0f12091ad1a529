/*
 * Stores and fetches the monster list sort and filter settings, one record per detail kind,
 * through the DAO. Loading returns an option so callers can tell when no settings exist for a kind
 * yet.
 */
using System.Collections.Generic;
using Selririx.Moefan.Controllers.MonsterList.Filter;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models;

namespace Selririx.Moefan.Services
{

	/// <summary>
	/// ユーザごとのモンスター一覧ソート、フィルタ設定情報を取り扱います
	/// </summary>
	public class UserMonsterListSortFilterConfigService
	{

		private UserMonsterListSortFilterConfigDao userMonsterListSortFilterConfigDao;

		/// <summary>
		/// constructor
		/// </summary>
		public UserMonsterListSortFilterConfigService(UserMonsterListSortFilterConfigDao userMonsterListSortFilterConfigDao)
		{
			this.userMonsterListSortFilterConfigDao = userMonsterListSortFilterConfigDao;
		}


		


		/// <summary>
		/// モンスター一覧ソート、フィルタ設定情報を取得する
		/// </summary>
		/// <param name="detailKind">詳細種別</param>
		public Option<UserMonsterListSortFilterConfig> LoadConfig(UserMonsterListSortFilterConfig.DetailKind detailKind)
		{
			// The option is passed through from the DAO unchanged; this method applies no default.
			return this.userMonsterListSortFilterConfigDao.FindByDetailKind(detailKind);
		}

		/// <summary>
		/// ソート、フィルタ設定を保存する
		/// </summary>
		/// <param name="detailKind">詳細種別</param>
		/// <param name="sortKind">ソート種別</param>
		/// <param name="filterKinds">フィルタ種別</param>
		/// <param name="sortOrder">ソート順序種別</param>
		public void SaveConfig(
			UserMonsterListSortFilterConfig.DetailKind detailKind,
			MonsterListSortOptionController.Kind sortKind,
			List<MonsterListFilterOptionController.Kind> filterKinds,
			MonsterListComparator.Order sortOrder
		)
		{
			// A full record is built from all four values, so every save supplies the sort kind,
			// filter list and order together rather than changing just one of them.
			var userMonsterListSortFilterConfig = new UserMonsterListSortFilterConfig(
				detailKind,
				sortKind,
				filterKinds,
				sortOrder);
			this.userMonsterListSortFilterConfigDao.Update(userMonsterListSortFilterConfig);

		}

	}
}
