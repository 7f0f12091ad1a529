/*
 * Stores scenario albums as a list. It overrides SelectAll so that every caller of this class
 * receives the albums sorted ascending by displayOrder.
 */
using System.Collections.Generic;
using UniLinq;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
	
	public class ScenarioAlbumDao : DaoListBase<ScenarioAlbum>
	{
		public ScenarioAlbumDao() : base("ScenarioAlbum.dat"){}

		public override List<ScenarioAlbum> SelectAll()
		{
			List<ScenarioAlbum> list = base.SelectAll();
			list.Sort((a,b) => a.displayOrder - b.displayOrder);
			return list;
		}
	}
}
