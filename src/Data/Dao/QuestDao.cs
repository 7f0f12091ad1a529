/*
 * Reads and replaces quest definitions held as one persisted list, looked up by id, by area, or by
 * area and level.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using UniLinq;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
	
	public class QuestDao : DaoListBase<Quest>
	{
		public QuestDao() : base("Quest.dat"){}
		
		public Option<Quest> FindById(long id)
		{
			return Find(quest => quest.id == id);
		}

		public List<Quest> FindByAreaId(long areaId)
		{
			return Select(quest => quest.areaId == areaId);
		}
		
		public List<Quest> FindByAreaIdAndLevel(long areaId, int level)
		{
			return Select(quest => quest.areaId == areaId && quest.level == level);
		}

		/// <summary>
		/// The whole list is rewritten, with the new quest in the old entry's position, only when a
		/// quest with that id exists. An unknown id leaves the file untouched.
		/// </summary>
		public void Replace(Quest quest)
		{
			Option<Quest> replaceTarget = FindById(quest.id);
			replaceTarget.ForEach(_ => Save(
				SelectAll().Map(orig => orig.id != quest.id ? orig : quest)));
		}
	}
}
