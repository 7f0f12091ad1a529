/*
 * The experience threshold for a monster level, as used by MonsterParameter.GetLevelByExp.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class MonsterLevel
    {
        public int level;
        public long exp;
    }
}
