/*
 * Keeps the current game settings in memory, loaded through GameConfigDao in Awake and held as an
 * Option. The setter methods write values into CurrentGameConfig and hand it to Renew. Renew saves
 * it and then reloads it, so the cached value is whatever the DAO reads back.
 */
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models;
using Selririx.Moefan.Utils;
using Selririx.Framework;

namespace Selririx.Moefan.Managers
{
	public class GameConfigManager : ApplicationSelririxMonoBehaviour<GameConfigManager>{

		private GameConfigDao gameConfigDao;
		private Option<GameConfig> gameConfig = new None<GameConfig>();
		private static object lockObject = new object();
		public GameConfig CurrentGameConfig {
			get {
				// When nothing is loaded, each access returns a new default GameConfig.
				return gameConfig.GetOrElse(new GameConfig());
			}
		}

		void Awake ()
		{
			gameConfigDao = new GameConfigDao ();
			gameConfig = gameConfigDao.Load ();
		}

		// 音量設定
		public void SaveVolume(float volumeBGM, float volumeSE, float volumeVoice)
		{
			var gameConfig = CurrentGameConfig;
			gameConfig.VolumeBGM = volumeBGM;
			gameConfig.VolumeSE = volumeSE;
			gameConfig.VolumeVoice = volumeVoice;
			Renew (gameConfig);
		}

		// フレームレート固定
		public void SaveFrameRatePattern(int frameRatePattern)
		{
			var gameConfig = CurrentGameConfig;
			gameConfig.FrameRatePattern = frameRatePattern;
			Renew (gameConfig);
		}

		public void Renew( GameConfig gameConfig )
		{
			// The lock is static, so saves run one at a time and each save is followed by its
			// reload before another save begins.
			lock (lockObject) {
				gameConfigDao.Save (gameConfig);
				this.gameConfig = gameConfigDao.Load ();
			}
		}
	}
}
