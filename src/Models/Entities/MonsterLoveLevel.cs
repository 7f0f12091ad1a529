/*
 * A monster's love level, compared with static thresholds to decide which skills are locked and
 * whether level 5 is reached.
 */
namespace Selririx.Moefan.Models.Entities
{
    public partial class MonsterLoveLevel
    {
        public int level;
        public long exp;

        public static int Skill1UnlockLevel = 1;
        public static int Skill2UnlockLevel = 2;
        public static int Skill3UnlockLevel = 3;
        public static int LeaderSkillUnlockLevel = 4;
        public static int MyWife = 5;

        public bool IsSkill1Locked()
        {
            // For example, level 2 unlocks skills 1 and 2 but keeps skill 3 and the leader skill
            // locked; level 0 locks all four.
            return this.level < Skill1UnlockLevel;
        }

        public bool IsSkill2Locked()
        {
            return this.level < Skill2UnlockLevel;
        }

        public bool IsSkill3Locked()
        {
            return this.level < Skill3UnlockLevel;
        }

        public bool IsLeaderSkillLocked()
        {
            return this.level < LeaderSkillUnlockLevel;
        }

        public bool IsMyWife()
        {
            return level >= MyWife;
        }
    }
}
