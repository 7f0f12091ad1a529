/*
 * Quest point rate override with a user level cap and a time window; IsOpened counts OpenTime as
 * inside and CloseTime as outside.
 */
using System;

namespace Selririx.Moefan.Models.Entities
{
	public class QuestPointOverrides : BaseEntity
	{
		public long questPointRate = 0;
		public int maxUserLevel = 0;
		public string openTime = null;
		public string closeTime = null;

		public DateTime OpenTime
		{
			get { return Parse(this.openTime); }
		}

		public DateTime CloseTime
		{
			get { return Parse(this.closeTime); }
		}

		public bool IsOpened(DateTime now)
		{
			return this.OpenTime <= now && now < this.CloseTime;
		}
	}
}
