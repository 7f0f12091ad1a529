/*
 * Plays the "MonsterSelect1/select_01" talk with the story skip button enabled first, and disposes
 * the run when this component is destroyed.
 */
using Selririx.Moefan.Controllers.Tutorial;
using System;
using UniRx;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Tutorial.MonsterSelect1
{
    public class TutorialMonsterSelect1JsonController : TutorialSimpleController
    {
        public TutorialMonsterSelect1JsonController()
        {
        }

        public void StartTutorial()
        {            
            Observable.FromCoroutine(() => { StoryPlayerSkipButtonActive = true; return StartTalk("MonsterSelect1/select_01"); })
              .Subscribe()
              .AddTo(this); // トグルがこいつが終わるまで残るように親をthisに指定
        }
    }
}
