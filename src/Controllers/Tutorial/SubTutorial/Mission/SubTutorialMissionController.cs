/*
 * Plays the mission sub-tutorial story, then saves the sub-tutorial status with finishedMission
 * set, then runs the caller's optional coroutine; when none is given, the base class substitutes
 * an empty step.
 */
using System;
using System.Collections;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Tutorial.SubTutorial.Mission {
    public class SubTutorialMissionController : SubTutorialSimpleController {
        public SubTutorialMissionController() {
        }

        public void StartSubTutorial(Func<IEnumerator> onFinishSubTutorial = null) {
            StartSubTutorial("SubTutorial/Mission/sub_tutorial_mission_01", s => {
                s.finishedMission = true;
                return s;
            }, onFinishSubTutorial);
        }
    }
}
