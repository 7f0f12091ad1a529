/*
 * Per-area battle preferences; GetGameSpeed turns the stored integer into a GameSpeed by parsing
 * its decimal text, using GameSpeed.Normal when parsing yields no value.
 */
using System;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    public class BattleUserConfigArea
    {
        public long areaId;

        public int gameSpeed;

        public bool isGameAuto;

        public GameSpeed GetGameSpeed()
        {
			return GetGameSpeed(gameSpeed);
		}

        public static GameSpeed GetGameSpeed(int gameSpeed)
        {
			return Enum<GameSpeed>.ParseOption(gameSpeed.ToString(), true).GetOrElse(GameSpeed.Normal);
		}
    }
}
