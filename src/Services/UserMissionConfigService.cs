/*
 * Reads and writes the per-user mission settings kept in one UserMissionConfig record: the latest
 * mission list version, the selected tab loop kind, whether reward-received missions are shown,
 * and the last read and last server sync times. Every method starts from LoadOrNew, so it works
 * even before any record is stored. Setters load the whole record, change one field and save it
 * back. Getters never save, so reading does not persist a freshly created record.
 */
using System;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models;

namespace Selririx.Moefan.Services {
	/// <summary>
	/// ユーザごとのミッション設定情報を取り扱います
	/// </summary>
	public class UserMissionConfigService {

		private UserMissionConfigDao userMissionConfigDao;

		/// <summary>
		/// constructor
		/// </summary>
		public UserMissionConfigService(UserMissionConfigDao userMissionConfigDao)
		{
			this.userMissionConfigDao = userMissionConfigDao;
		}

		/// <summary>
		/// ミッション一覧の最終バージョンを取得する
		/// </summary>
		public long LoadLatestVersion()
		{
			UserMissionConfig userMissionConfig = this.userMissionConfigDao.LoadOrNew();
			return userMissionConfig.latestVersion;
		}

		/// <summary>
		/// ミッション一覧の最終バージョンを保存する
		/// </summary>
		public void SaveLatestVersion(long latestVersion)
		{
			// Loading the full record before the change lets the save carry the other settings
			// along unchanged.
			UserMissionConfig userMissionConfig = this.userMissionConfigDao.LoadOrNew();
			userMissionConfig.latestVersion = latestVersion;

			this.userMissionConfigDao.Save(userMissionConfig);
		}

		/// <summary>
		/// ミッションタブのループ種別を取得する
		/// 取得できなかったらデフォルト値を取得する
		/// </summary>
		/// <param name="defaultTabLoopKind">デフォルトのループ種別</param>
		public MissionSetLoop.MissionSetLoopKind LoadTabLoopKindOrDefault(
			MissionSetLoop.MissionSetLoopKind defaultTabLoopKind = MissionSetLoop.MissionSetLoopKind.Daily
		)
		{
			UserMissionConfig userMissionConfig = this.userMissionConfigDao.LoadOrNew();
			// Falls back to the given default, Daily unless the caller passes another, when the
			// record holds no loop kind.
			return userMissionConfig.GetMissionSetLoopKindOption().GetOrElse(defaultTabLoopKind);
		}

		/// <summary>
		/// ミッションタブのループ種別を保存する
		/// </summary>
		/// <param name="loopKind">ループ種別</param>
		public void SaveTabLoopKind(MissionSetLoop.MissionSetLoopKind loopKind)
		{
			UserMissionConfig userMissionConfig = this.userMissionConfigDao.LoadOrNew();
			userMissionConfig.SetMissionSetLoopKind(loopKind);

			this.userMissionConfigDao.Save(userMissionConfig);
		}

		
		/// <summary>
		/// 報酬受け取り済みミッションの表示フラグを取得する
		/// </summary>
		public bool LoadVisibleRewardReceivedMission()
		{
			UserMissionConfig userMissionConfig = this.userMissionConfigDao.LoadOrNew();
			return userMissionConfig.isVisibleRewardReceivedMission;
		}

		/// <summary>
		/// ミッション一覧の報酬受け取り済み表示フラグを保存する
		/// </summary>
		public void SaveVisibleRewardReceivedMission(bool visible)
		{
			UserMissionConfig userMissionConfig = this.userMissionConfigDao.LoadOrNew();
			userMissionConfig.isVisibleRewardReceivedMission = visible;

			this.userMissionConfigDao.Save(userMissionConfig);
		}

		/// <summary>
		/// 最終既読更新時刻を保存する
		/// </summary>
		public void SaveLastReadTime(DateTime time)
		{
			UserMissionConfig userMissionConfig = this.userMissionConfigDao.LoadOrNew();
			// Wrapped in Some so that LoadLastReadTimeOption reports a value once any time has
			// been saved.
			userMissionConfig.LastReadTime = new Some<DateTime>(time);
			this.userMissionConfigDao.Save(userMissionConfig);
		}

		/// <summary>
		/// 最終既読更新時刻を取得する
		/// データが取得できなければ None を返す
		/// </summary>
		public Option<DateTime> LoadLastReadTimeOption()
		{
			UserMissionConfig userMissionConfig = this.userMissionConfigDao.LoadOrNew();
			// Returns the stored option as is; it holds a value after SaveLastReadTime has run.
			return userMissionConfig.LastReadTime;
		}


		/// <summary>
		/// 最終サーバ同期時刻を取得する
		/// データが取得できなければ None を返す
		/// </summary>
		public Option<DateTime> LoadLastUpdatedTimeOption()
		{
			UserMissionConfig userMissionConfig = this.userMissionConfigDao.LoadOrNew();
			return userMissionConfig.LastUpdatedTime;
		}

		/// <summary>
		/// 最終サーバ同期時刻を保存する
		/// </summary>
		public void SaveLastUpdatedTime(DateTime time)
		{
			UserMissionConfig userMissionConfig = this.userMissionConfigDao.LoadOrNew();
			// Follows the same pattern as the read time, but uses a separate field so reading and
			// syncing are tracked independently.
			userMissionConfig.LastUpdatedTime = new Some<DateTime>(time);
			this.userMissionConfigDao.Save(userMissionConfig);
		}

	}
}
