/*
 * A mission list response holding mission set loops with their items.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class MissionListResult
    {
        public List<MissionSetLoop> missionSetLoops;
    }
}
