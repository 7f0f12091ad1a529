/*
 * Holds recommended-friend users as a file-backed list and can drop a user from it by id.
 */
namespace Selririx.Moefan.Data.Dao
{
	using System.Collections.Generic;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils;
	using Selririx.Moefan.Utils.Extensions;
	
	public class UserRecommendFriendDao : DaoListBase<SimpleUser>
	{
		public UserRecommendFriendDao() : base("UserRecommendFriend.dat")
		{
		}
		
		/// <summary>
		/// Saves the list without any entry with this id. With no match, the same entries are
		/// rewritten.
		/// </summary>
		public void DeleteByUserId(long userId)
		{
			List<SimpleUser> userRecommendFriends = SelectAll().FilterNot(v => v.id == userId);
			
			Save(userRecommendFriends);
		}
	}
}
