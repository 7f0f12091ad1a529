/*
 * Holds quest helper entries as a file-backed list. Deleting rewrites the list without the
 * matching helpers, matched either by helper user or by that user's leader monster.
 */
namespace Selririx.Moefan.Data.Dao
{
	using System.Collections.Generic;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils;
	using Selririx.Moefan.Utils.Extensions;
	
	public class UserQuestHelperDao : DaoListBase<UserQuestHelper>
	{		
		public UserQuestHelperDao() : base("UserQuestHelper.dat")
		{
		}
		
		/// <summary>
		/// Removes every helper whose user has this id.
		/// </summary>
		public void DeleteByUserId(long userId)
		{
			List<UserQuestHelper> userQuestHelpers = SelectAll().FilterNot(v => v.user.id == userId);

			Save(userQuestHelpers);
		}

		/// <summary>
		/// Removes every helper whose user's leader monster has this id.
		/// </summary>
		public void DeleteByUserMonsterId(long userMonsterId)
		{
			List<UserQuestHelper> userQuestHelpers = SelectAll().FilterNot(v => v.user.leaderUserMonster.id == userMonsterId);
			
			Save(userQuestHelpers);
		}
	}
}
