/*
 * Holds per-area battle display settings inside one BattleUserConfig record, keyed by areaId.
 * Every operation loads through LoadOrNew, which falls back to an unsaved empty config when no
 * file exists. Set chooses between Add and Replace, and each of those checks for the area again
 * before saving.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Dao
{
	public class BattleUserConfigDao : DaoBase<BattleUserConfig>
	{
		public BattleUserConfigDao()
			: base("BattleUserConfig.dat") { }
		
		// バトル内表示設定を取得
		public Option<BattleUserConfigArea> FindBattleUserConfigAreaByAreaId(long areaId)
		{
			// Loads through LoadOrNew on each call, so the result reflects the last Save.
			var config = LoadOrNew();
			
			return config.battleUserConfigAreas.FindOption(battleUserConfigArea => battleUserConfigArea.areaId == areaId);
		}

		// バトル内表示設定を追加
		public void AddBattleUserConfigArea(BattleUserConfigArea battleUserConfigArea)
		{
			var battleUserConfigAreaOption = FindBattleUserConfigAreaByAreaId(battleUserConfigArea.areaId);
			
			// A second entry for the same areaId is never added; the call returns without saving.
			if (!battleUserConfigAreaOption.IsDefined()) {
				var config = LoadOrNew();
				config.battleUserConfigAreas.Add(battleUserConfigArea);
				
				Save(config);
			}
		}

		// バトル内表示設定の置き換え
		public void ReplaceBattleUserConfigArea(BattleUserConfigArea battleUserConfigArea)
		{
			var battleUserConfigAreaOption = FindBattleUserConfigAreaByAreaId(battleUserConfigArea.areaId);
			
			// 存在する場合は置き換え
			if (battleUserConfigAreaOption.IsDefined()) {
				var config = LoadOrNew();	// マージした上で置き換えるので一度取得
				
				// Every entry with the matching areaId is swapped for the new one, and the other
				// entries keep their order.
				config.battleUserConfigAreas = config.battleUserConfigAreas.Map(a => a.areaId == battleUserConfigArea.areaId ? battleUserConfigArea : a);
				
				Save (config);
			}
		}

		// バトル内表示設定をセット
		public void SetBattleUserConfigArea(BattleUserConfigArea battleUserConfigArea)
		{
			var battleUserConfigAreaOption = FindBattleUserConfigAreaByAreaId(battleUserConfigArea.areaId);
			if (battleUserConfigAreaOption.IsDefined ()) {
				// This path loads the config three times: here, in Replace's own check, and again
				// before saving.
				ReplaceBattleUserConfigArea (battleUserConfigArea);
			} else {
				AddBattleUserConfigArea (battleUserConfigArea);
			}
		}

		public BattleUserConfig LoadOrNew()
		{
			return Exists() ? LoadOrException() : NewBattleUserConfig();
		}

		/// <summary>
		/// The list starts empty rather than null, so Add and FindOption can run on it; the new
		/// config is not saved here.
		/// </summary>
		public BattleUserConfig NewBattleUserConfig()
		{
			var config = new BattleUserConfig();
			config.battleUserConfigAreas = new List<BattleUserConfigArea>();
			
			return config;
		}
	}
}
