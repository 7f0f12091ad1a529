/*
 * A quest wave with a priority, a monster count and up to three monster slots.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
	public class QuestWave : BaseEntity
	{
		public int priority = 0;
		public int monsterCount = 0;
		public QuestMonster appearMonster1 = null;
		public QuestMonster appearMonster2 = null;
		public QuestMonster appearMonster3 = null;

		public List<QuestMonster> GetAppearMonsters()
		{
			// Collects only the non-null slots, in order 1 to 3, so an empty slot 1 with slots 2
			// and 3 set gives a two-item list; monsterCount is not read.
			var list = new List<QuestMonster>();
			if (this.appearMonster1 != null)
			{
				list.Add(this.appearMonster1);
			}
			if (this.appearMonster2 != null)
			{
				list.Add(this.appearMonster2);
			}
			if (this.appearMonster3 != null)
			{
				list.Add(this.appearMonster3);
			}
			return list;
		}
	}
}
