/*
 * Wraps the list of per-area battle settings for the user.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class BattleUserConfig
    {
        public List < BattleUserConfigArea > battleUserConfigAreas;
    }
}
