/*
 * Binds a single BattleSession record to the BattleSession.dat store with no added queries.
 */
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using JsonFx.Json;

namespace Selririx.Moefan.Data.Dao
{
	public class BattleSessionDao :  DaoBase<BattleSession>
	{
		public BattleSessionDao()
			: base("BattleSession.dat") { }
	}
}
