/*
 * Lists the Deeplink entries in Deeplink.dat whose query string equals the given one exactly.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
	public class DeeplinkDao : DaoListBase<Deeplink>
	{
		public DeeplinkDao()
			: base("Deeplink.dat") { }

		public List<Deeplink> FindByQuery(string query)
		{
			return Select(l => l.query == query);
		}
	}
}
