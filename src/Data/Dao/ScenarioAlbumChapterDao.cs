/*
 * Stores scenario album chapters as one list. It returns an album's chapters in display order and
 * removes all chapters of an album at once.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using UniLinq;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
	
	public class ScenarioAlbumChapterDao : DaoListBase<ScenarioAlbumChapter>
	{
		public ScenarioAlbumChapterDao() : base("ScenarioAlbumChapter.dat"){}

		public List<ScenarioAlbumChapter> SelectByAlbumId(long albumId)
		{
			List<ScenarioAlbumChapter> list = SelectAll().Filter(chapter => chapter.scenarioAlbumId == albumId);
			// Sorts ascending by displayOrder: for orders 3 and 1 the comparison yields 2, so 1
			// comes first.
			list.Sort((a, b) => a.displayOrder - b.displayOrder);
			return list;
		}

		public void DeleteByAlbumId(long albumId)
		{
			var replacedList = SelectAll().FilterNot(chapter => chapter.scenarioAlbumId == albumId);
			Save(replacedList);
		}
	}
}
