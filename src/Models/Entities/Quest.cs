/*
 * A quest definition: area, level, priority, name, quest point value, waves and missions.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class Quest : BaseEntity
    {
        public long id;
        public long areaId;
        public int level;
        public int priority;
        public string name;
        public int questPoint;
        public List<QuestWave> waves;
        public List<QuestMission> missions;
    }
}
