/*
 * Chains a sub-tutorial into one UniRx sequence: the story plays, the saved status is loaded,
 * changed by the caller's updater and saved, then an optional finishing coroutine runs. AddTo ties
 * the subscription to this component, so it is disposed along with it.
 */
using Selririx.Moefan.Controllers.Tutorial;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Dao;
using System;

namespace Selririx.Moefan.Controllers.Tutorial.SubTutorial {
    public class SubTutorialSimpleController : TutorialSimpleController {
        public SubTutorialSimpleController() {
        }

        protected void StartSubTutorial(string storyPath, Func<SubTutorialStatus, SubTutorialStatus> subTutorialStatusUpdater, Func<IEnumerator> onFinishSubTutorial = null, Func<Story, Story> storyFilter = null) {
            if (onFinishSubTutorial == null) {
                onFinishSubTutorial = DoNothing;
            }
            // Passing destroy: false together with the default willBeDestroyed keeps the story
            // player alive, only hiding it and fading out its UI.
            Observable.FromCoroutine(() => StartTalk(storyPath, storyFilter: storyFilter, destroy: false))
                .SelectMany(StartUpdateSubTutorialStatus(subTutorialStatusUpdater))
                .SelectMany(onFinishSubTutorial)
                .Subscribe()
                .AddTo(this);
        }

        IEnumerator StartUpdateSubTutorialStatus(Func<SubTutorialStatus, SubTutorialStatus> subTutorialStatusUpdater) {
            var subTutorialStatusDao = new SubTutorialStatusDao();
            var subTutorialStatus = subTutorialStatusDao.LoadOrNew();
            // Whatever the updater returns is what gets saved, so each updater must return the
            // status object it was given.
            subTutorialStatusDao.Save(subTutorialStatusUpdater(subTutorialStatus));
            yield return null;
        }

        IEnumerator DoNothing() {
            yield return null;
        }
    }
}
