/*
 * Plays the skill-heart sub-tutorial story and, after it ends, saves the stored sub-tutorial
 * status with finishedSkillHeart set to true.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Tutorial.SubTutorial.SkillHeart {
    public class SubTutorialSkillHeartController : SubTutorialSimpleController {
        public SubTutorialSkillHeartController() {
        }

        public void StartSubTutorial() {
            StartSubTutorial("SubTutorial/SkillHeart/sub_tutorial_skill_heart_01", s => {
                s.finishedSkillHeart = true;
                return s;
            });
        }
    }
}
