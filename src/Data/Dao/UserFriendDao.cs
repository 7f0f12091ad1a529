/*
 * Stores the user's friends as a list. Friends are looked up by the nested user's id and deleted
 * by the entry's own id.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
	public class UserFriendDao : DaoListBase<UserFriend>
	{
		public UserFriendDao() : base("UserFriend.dat"){}
		
		
		public Option<UserFriend> FindByUserId(long userId)
		{
			return SelectAll().FindOption(userFriend => userFriend.user.id == userId);
		}

		public void DeleteById(long id)
		{
			Save(SelectAll().FilterNot(v => v.id == id));
		}
	}
}
