/*
 * Binds a single GameConfig record to the GameConfig.dat store.
 */
using Selririx.Moefan.Models;

namespace Selririx.Moefan.Data.Dao
{
	public class GameConfigDao : DaoBase<GameConfig>
	{
		public GameConfigDao()
			: base("GameConfig.dat") { }
	}
}
