/*
 * Reduced player data. The raw rank and access time strings are turned into typed values on each
 * call, and the nickname is passed through User.TrimForNickname.
 */
using System;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
	/// <summary>
	/// サーバから単純化された状態で送られてくるプレーヤー
	/// </summary>
	public class SimpleUser : BaseEntity
	{
		public long id = 0L;
		public string aliasId = null;
		public string nickname = null;
		public int level = 0;
		public string lastAccessedTime = null;

		/// <summary>
		/// リーダーの手持ちモンスター
		/// </summary>
		public UserMonster leaderUserMonster = null;

		/// <summary>
		/// 現在のお城ランキング順位
		/// </summary>
		public string currentCastleCompletedRank = null;

		public User.CastleCompletedRank GetCastleCompletedRank()
		{
			// A null rank string means NotRanked; any other string goes to
			// Enum<User.CastleCompletedRank>.Parse.
			return this.currentCastleCompletedRank == null ? User.CastleCompletedRank.NotRanked : Enum<User.CastleCompletedRank>.Parse(this.currentCastleCompletedRank, true);
		}

		public DateTime LastAccessedTime
		{
			get
			{
				return Parse(this.lastAccessedTime);
			}
		}

		/// <summary>
		/// ニックネームからゴミ（脱獄ツール付属の拡張文字列など）を削除して返す
		/// </summary>
		/// <returns>本来のニックネーム</returns>
		public string GetNickname()
		{
			return User.TrimForNickname(this.nickname);
		}
	}
}
