/*
 * Saves and reads battle settings (game speed and auto-play) for each area through a DAO, and
 * decides whether a stored setting may be applied for a quest.
 */
using UnityEngine;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Controllers.Battle;

namespace Selririx.Moefan.Services {
	public class BattleUserConfigService {
		BattleUserConfigDao battleUserConfigDao;
		ClearedQuestDao clearedQuestDao;

		public BattleUserConfigService(BattleUserConfigDao battleUserConfigDao, ClearedQuestDao clearedQuestDao) {
			this.battleUserConfigDao = battleUserConfigDao;
			this.clearedQuestDao = clearedQuestDao;
		}

		public void SaveBattleUserConfigArea(long areaId, GameSpeed gameSpeed, bool isGameAuto) {
			var battleUserConfigArea = new BattleUserConfigArea();
			battleUserConfigArea.areaId = areaId;
			// The speed enum is stored as its int value, so reading it back needs a cast to
			// GameSpeed.
			battleUserConfigArea.gameSpeed = (int) gameSpeed;
			battleUserConfigArea.isGameAuto = isGameAuto;
			battleUserConfigDao.SetBattleUserConfigArea(battleUserConfigArea);
		}

		public bool CanUseBattleUserConfigArea(long areaId, long questId) {
			var option = battleUserConfigDao.FindBattleUserConfigAreaByAreaId(areaId);
			// Both conditions must hold: a stored setting for the area and a cleared quest. A
			// saved setting alone still gives false for an uncleared quest.
			return option.IsDefined() &&  clearedQuestDao.IsClearedByQuestId(questId);
		}

		public BattleUserConfigArea LoadBattleUserConfigArea(long areaId) {
			// This does the same lookup that CanUseBattleUserConfigArea checks for existence, but
			// it goes through GetOrException(null) and does not return a default when nothing is
			// stored.
			return battleUserConfigDao.FindBattleUserConfigAreaByAreaId(areaId).GetOrException(null);
		}

	}
}
