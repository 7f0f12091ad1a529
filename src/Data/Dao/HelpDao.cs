/*
 * Finds the first help entry in Help.dat whose category string equals the given one.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
	public class HelpDao : DaoListBase<Help> 
	{
		public HelpDao()
			: base("Help.dat") { }

		public Option<Help> FindByCategory(string category)
		{
			return Find(h => h.category == category);
		}
	}

}
