/*
 * Reads the MissionSetLoop.dat list, or returns a new empty list when nothing is stored; that
 * empty list is not saved.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Data.Dao
{
	public class MissionSetLoopDao : DaoListBase<MissionSetLoop>
	{
		public MissionSetLoopDao()
			: base("MissionSetLoop.dat")
		{
		}

		public List<MissionSetLoop> LoadOrNew()
		{
			return Load ().GetOrElse (new List<MissionSetLoop>());
		}
	}
}
