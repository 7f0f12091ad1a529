/*
 * Scenario album header: id, title and display order.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class ScenarioAlbum : BaseEntity
	{
		public long id = 0;
		public string title = null;
		public int displayOrder = 0;
	}
}
