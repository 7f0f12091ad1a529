/*
 * Persists the player's owned monsters as a cached list and splits them into two kinds by
 * `monster.CanStock()`: ordinary monsters and stock monsters. Ordinary monsters are one entry per
 * unit. A stock monster is one entry whose `stockCount` grows as more copies arrive. Queries go
 * through the base class's `Select`/`Find` over the whole list. Writes rebuild the full list and
 * hand it to `SaveToCache`.
 */
namespace Selririx.Moefan.Data.Dao
{
	using System.Collections.Generic;
	using Selririx.Framework;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils;
	using Selririx.Moefan.Utils.Extensions;
	
	public class UserMonsterDao : ApplicationCachedDaoListBase<UserMonster>
	{		
		public UserMonsterDao() : base("UserMonster.dat")
		{
		}

		public List<UserMonster> SelectMonsters ()
		{
			return Select(um => !um.monster.CanStock());
		}

		public List<UserMonster> SelectStockMonsters ()
		{
			return Select(um => um.monster.CanStock());
		}

		/// <summary>
		/// Merges incoming monsters into `currentUserMonsters` in place. A stockable monster whose
		/// `id` already exists has its `stockCount` added to that entry, so 2 held plus 3 arriving
		/// for id 5 gives one entry of 5. An unmatched stockable monster is added as a new entry. A
		/// non-stockable monster is always appended, even if its `id` is already present.
		/// </summary>
		public void AppendUserMonsterTo (List<UserMonster> appendUserMonsters, List<UserMonster> currentUserMonsters)
		{
			foreach (UserMonster userMonster in appendUserMonsters) {
				if (userMonster.monster.CanStock()) {
					Option<UserMonster> option = currentUserMonsters.FindOption(v => (v.id == userMonster.id));
					if (option.IsDefined()) {
						UserMonster _userMonster = option.Get();
						_userMonster.stockCount += userMonster.stockCount;
					} else {
						currentUserMonsters.Add(userMonster);
					}
				} else {
					currentUserMonsters.Add(userMonster);
				}
			}
		}

		public void AppendUserMonster (List<UserMonster> userMonsters)
		{
			// An empty batch returns here, so nothing is loaded or written.
			if (userMonsters.Count == 0) {
				return;
			}
			
			List<UserMonster> currentUserMonsters = SelectAll();
			this.AppendUserMonsterTo(userMonsters, currentUserMonsters);
			
			// Stores the whole merged list through `SaveToCache`, not `Save`.
			SaveToCache(currentUserMonsters);
		}

		public bool IsOwnedByMonsterId (long monsterId)
		{
			return FindByMonsterId(monsterId).IsDefined();
		}

		/// <summary>
		/// Adds up `GetCurrentCount()` over every entry of that monster, which covers stock counts.
		/// It returns 0 when none are owned.
		/// </summary>
		public long Count (long monsterId)
		{
			List<UserMonster> userMonsters = Select(um => (um.monster.id == monsterId));
			long result = 0;
			foreach (UserMonster userMonster in userMonsters) {
				result += userMonster.GetCurrentCount();
			}
			return result;
		}

		/// <summary>
		/// Counts like `Count` but skips protected entries and the given leader entry.
		/// </summary>
		public long CountNotProtectOrLeaderByMonsterId (long monsterId, long leaderUserMonsterId)
		{
			List<UserMonster> userMonsters = Select(um => (um.monster.id == monsterId && !um.protection && um.id != leaderUserMonsterId));
			long result = 0;
			foreach (UserMonster userMonster in userMonsters) {
				result += userMonster.GetCurrentCount();
			}
			return result;
		}

		public List<UserMonster> SelectNotProtectOrLeaderByMonsterId (long monsterId, long leaderUserMonsterId)
		{
			return Select(um => (um.monster.id == monsterId && !um.protection && um.id != leaderUserMonsterId));
		}
		
		public Option<UserMonster> FindById(long id)
		{
			return Find(um => um.id == id);
		}

		public Option<UserMonster> FindByMonsterId(long monsterId)
		{
			return Find(um => um.monster.id == monsterId);
		}

		/// <summary>
		/// Writes back every entry except those with this `id`. If nothing matches, the unchanged
		/// list is still stored.
		/// </summary>
		public void DeleteById(long id)
		{
			List<UserMonster> userMonsters = SelectAll().FilterNot(v => v.id == id);
			SaveToCache(userMonsters);
		}

		/// <summary>
		/// Swaps in `userMonster` at the entry with the same `id`. With no match, the list is
		/// stored unchanged and the monster is not added.
		/// </summary>
		public void Update(UserMonster userMonster)
		{
			List<UserMonster> userMonsters = SelectAll().Map(um => (um.id == userMonster.id) ? userMonster : um);
			SaveToCache(userMonsters);
		}
	}
}
