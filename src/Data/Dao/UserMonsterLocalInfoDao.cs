/*
 * Stores local-only extra data for each owned monster, keyed by `userMonsterId`. `Set` gives
 * upsert behaviour by choosing between `Replace` for an existing key and the base `Add` for a new
 * one.
 */
namespace Selririx.Moefan.Data.Dao
{
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils;
	using Selririx.Moefan.Utils.Extensions;
	using UnityEngine;

	public class UserMonsterLocalInfoDao : DaoListBase<UserMonsterLocalInfo>
	{		
		public UserMonsterLocalInfoDao() : base("UserMonsterLocalInfo.dat")
		{
		}
		
		public Option<UserMonsterLocalInfo> FindByUserMonsterId (long userMonsterId)
		{
			return Find (info => (
				info.userMonsterId == userMonsterId
			));
		}

		/// <summary>
		/// Only builds the object with its key set. Nothing is stored until `Set` or `Add` is
		/// called.
		/// </summary>
		public UserMonsterLocalInfo NewUserMonsterLocalInfo (long userMonsterId)
		{
			UserMonsterLocalInfo userMonsterLocalInfo = new UserMonsterLocalInfo ();
			userMonsterLocalInfo.userMonsterId = userMonsterId;
			return userMonsterLocalInfo;
		}

		public void Replace (UserMonsterLocalInfo userMonsterLocalInfo)
		{
			// The `ForEach` on the lookup runs only when an entry exists. A missing key therefore
			// writes nothing, and an existing one is swapped in place within a full-list `Save`.
			FindByUserMonsterId (userMonsterLocalInfo.userMonsterId).ForEach (_ => Save (SelectAll ().Map (orig => (orig.userMonsterId == userMonsterLocalInfo.userMonsterId) ? userMonsterLocalInfo : orig)));
		}

		public void Set (UserMonsterLocalInfo userMonsterLocalInfo)
		{
			Option<UserMonsterLocalInfo> userMonsterLocalInfoOption = FindByUserMonsterId(userMonsterLocalInfo.userMonsterId);
			if (userMonsterLocalInfoOption.IsDefined()) {
				Replace(userMonsterLocalInfo);
			} else {
				Add(userMonsterLocalInfo);
			}
		}
	}
}
