/*
 * Scenario album chapter with its episodes.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
	public class ScenarioAlbumChapter : BaseEntity
	{
		public long id = 0;
		public long scenarioAlbumId = 0;
		public string title = null;
		public int displayOrder = 0;

		public List<ScenarioAlbumEpisode> episodes = null;

		public List<ScenarioAlbumEpisode> SortedEpisodes()
		{
			// Sorts the stored episodes in place by ascending displayOrder and returns that same
			// list; List.Sort does not keep episodes with equal orders in a stable order.
			this.episodes.Sort(
				delegate(ScenarioAlbumEpisode a, ScenarioAlbumEpisode b)
				{
					return a.displayOrder - b.displayOrder;
				}
			);

			return this.episodes;
		}
	}
}
