/*
 * Stores received friend petitions as a list. Deleting one by id also pushes the remaining count
 * to the global menu manager instance.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
	public class UserFriendReceivedPetitionDao : DaoListBase<UserFriendReceivedPetition>
	{
		public UserFriendReceivedPetitionDao() : base("UserFriendReceivedPetition.dat"){}

		public void DeleteById(long id)
		{
			var userFriendReceivedPetitions = SelectAll().FilterNot(v => v.id == id);
			Save(userFriendReceivedPetitions);
			// The count comes from the list that was just saved, so the menu shows what is stored.
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetFriendReceivedPetitionCount(
				userFriendReceivedPetitions.Count);
		}
	}
}
