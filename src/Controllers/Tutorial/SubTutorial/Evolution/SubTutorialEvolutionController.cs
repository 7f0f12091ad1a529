/*
 * Plays the evolution sub-tutorial story through the shared base flow and, once it ends, saves the
 * stored sub-tutorial status with finishedEvolution set to true.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Tutorial.SubTutorial.Evolution {
    public class SubTutorialEvolutionController : SubTutorialSimpleController {
        public SubTutorialEvolutionController() {
        }

        public void StartSubTutorial() {
            StartSubTutorial("SubTutorial/Evolution/sub_tutorial_evolution_01", s => {
                s.finishedEvolution = true;
                return s;
            });
        }
    }
}
