/*
 * One finished flag per side tutorial; each is false until set.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class SubTutorialStatus
    {
        public bool finishedEnhancement;
        public bool finishedEvolution;
        public bool finishedDate;
        public bool finishedAlbum;
        public bool finishedSkillHeart;
        public bool finishedCastleQuestOpen;
        public bool finishedCooking;
        public bool finishedDining;
        public bool finishedMission;
    }
}
