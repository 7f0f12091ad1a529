/*
 * Stores sent friend petitions as a list. Deleting by id rewrites the list without every entry
 * that has that id.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
	public class UserFriendSentPetitionDao : DaoListBase<UserFriendSentPetition>
	{
		public UserFriendSentPetitionDao() : base("UserFriendSentPetition.dat"){}

		public void DeleteById(long id)
		{
			Save(SelectAll().FilterNot(v => v.id == id));
		}
	}
}
