/*
 * Tracks which stories have been read, keyed by an id and a type string together, in one persisted
 * list.
 */
using Selririx.Moefan.Models.Entities;
using UniLinq;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
	public class StoryReadDao : DaoListBase<StoryRead>
	{	
		public StoryReadDao() : base("StoryRead.dat"){}
		
		public Option<StoryRead> FindByIdAndType(long id, string type)
		{
			return Find(sr => sr.id == id && sr.type == type);
		}

		public bool IsReadByIdAndType(long id, string type)
		{
			var storyRead = FindByIdAndType(id, type);
			return storyRead.IsDefined();
		}

		/// <summary>
		/// Any entry with the same id and type is removed before the new one is appended, so
		/// marking a story read twice leaves one entry. The same id under another type stays
		/// separate.
		/// </summary>
		public void Save(long id, string type)
		{
			var storyReads = SelectAll();
			var newStoryRead = new StoryRead() { id = id, type = type };
			var replacedStoryReads = storyReads
				.Filter(l => l.id != id || l.type != type);
			
			replacedStoryReads.Add(newStoryRead);
			Save(replacedStoryReads);
		}
	}
}
