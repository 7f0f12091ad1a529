/*
 * Album detail payload carrying the chapter list.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
	public class ScenarioAlbumDetailResult : BaseEntity
	{
		public List<ScenarioAlbumChapter> chapters = null;
	}
}
