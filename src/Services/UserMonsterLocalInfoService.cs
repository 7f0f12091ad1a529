/*
 * Keeps one UserMonsterLocalInfo record per user monster id. Reading gives None both when there is
 * no record and when the record has no time. Writing creates the record if it is missing, stores
 * the time as a round-trip "o" formatted string and saves the record back through the DAO.
 */
using System;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Services
{
	/// <summary>
	/// ユーザモンスターごとの端末内情報（最終デート日時）を取り扱います
	/// </summary>
	public class UserMonsterLocalInfoService
	{
		private UserMonsterLocalInfoDao userMonsterLocalInfoDao = new UserMonsterLocalInfoDao();

		/// <summary>
		/// 最終デート日時を取得する
		/// </summary>
		public Option<DateTime> GetLastDatedTime(long userMonsterId)
		{
			return userMonsterLocalInfoDao.FindByUserMonsterId(userMonsterId).FlatMap(info => info.LastDatedTime);
		}

		/// <summary>
		/// 最終デート日時を保存する
		/// </summary>
		public void SetLastDatedTime(long userMonsterId, DateTime dateTime)
		{
			UserMonsterLocalInfo info = userMonsterLocalInfoDao.FindByUserMonsterId(userMonsterId).GetOrElse(() => userMonsterLocalInfoDao.NewUserMonsterLocalInfo(userMonsterId));
			info.lastDatedTime = dateTime.ToString("o");
			userMonsterLocalInfoDao.Set(info);
		}
	}
}
