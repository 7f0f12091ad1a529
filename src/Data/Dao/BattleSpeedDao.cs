/*
 * Copies the battle timing values from GlobalSetting into a BattleSpeed record and stores it in
 * BattleSpeed.dat.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using JsonFx.Json;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Data.Dao
{
	public class BattleSpeed
	{
		public float activeSpeed;
		public float chainTime;
		public float penartyTime;

		public BattleSpeed()
		{
		}
	}

	public class BattleSpeedDao : DaoBase<BattleSpeed>
	{
		public BattleSpeedDao()
			:base("BattleSpeed.dat"){}

		/// <summary>
		/// Never reads the stored file; each call builds the record from current GlobalSetting
		/// values and saves it before returning.
		/// </summary>
		public BattleSpeed Get() {
			var bs = new BattleSpeed ();
			bs.activeSpeed = GlobalSetting.ActiveGaugeMaxLength;
			bs.penartyTime = GlobalSetting.ActiveGaugePenartyTimeSec;
			bs.chainTime = GlobalSetting.ChainSkillTimeLimitSec;
			Save (bs);
			return bs;
		}
	}
}
