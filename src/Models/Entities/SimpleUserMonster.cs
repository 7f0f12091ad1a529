namespace Selririx.Moefan.Models.Entities
{
	public class SimpleUserMonster : BaseEntity
	{
		public long id = 0;
		public long userId = 0;
		public int level = 0;
		public SimpleMonster monster = null;
	}
}
