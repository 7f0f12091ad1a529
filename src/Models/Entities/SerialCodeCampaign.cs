/*
 * Serial code campaign with an id, a title, and open and close time strings that are parsed on
 * each property read.
 */
using System;

namespace Selririx.Moefan.Models.Entities
{
	public class SerialCodeCampaign : BaseEntity
	{
		public long id = 0;
		public string title = null;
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
	}
}
