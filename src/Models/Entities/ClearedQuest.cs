/*
 * Records a quest id with how many times it was completed.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    public class ClearedQuest
    {
        public long id;
        public long completedCount;
    }
}
