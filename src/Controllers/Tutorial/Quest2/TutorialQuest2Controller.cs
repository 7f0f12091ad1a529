/*
 * Runs the second quest tutorial. It opens the tutorial area by invoking the area button's click
 * as soon as the button exists, plays a talk, then restricts taps to the quest button and sets the
 * tutorial status to TeamOrganization1 when that overlay closes. The steps run in order through
 * UniRx and stop when this component is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Quest;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using UniRx;

namespace Selririx.Moefan.Controllers.Tutorial.Quest2
{
    public class TutorialQuest2Controller : TutorialSimpleController
    {
        private QuestTopController questTopController;

        public void StartTutorial(QuestTopController questTopController)
        {
            this.questTopController = questTopController;
            this.questTopController.SetDisplayNaviko(false);

            Observable.FromCoroutine(StartTapAreaButton)
                .SelectMany(StartTalk("Quest2/tutorial_quest2_01"))
                .SelectMany(
                        StartLimitedTapLazily(
                            () => this.questTopController.GetTutorialQuest1QuestButton().gameObject,
                            () => this.questTopController.GetTutorialQuest1QuestButton(),
                            c =>
                            {
                                c.ShowArrowPosition = ArrowPosition.Bottom;
                                // The status update depends on the overlay's close event, not on
                                // the chain completing.
                                c.onClose += delegate ()
                                {
                                    ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.UpdateTutorialStatus(User.TutorialStatus.TeamOrganization1);
                                };
                            }
                        )
                    )
                .Subscribe()
                .AddTo(this);
        }

        /// <summary>
        /// Polls once per frame until the area button option is defined, then fires its onClick
        /// listeners directly without any user tap; it waits forever if the button never appears.
        /// </summary>
        IEnumerator StartTapAreaButton()
        {
            Option<Button> button;
            while (true)
            {
                button = this.questTopController.GetTutorialQuest2AreaButtonOption();
                if (button.IsDefined())
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            button.Get().onClick.Invoke();
        }
    }
}
