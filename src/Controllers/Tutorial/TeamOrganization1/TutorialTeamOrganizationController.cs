// Tutorial step TeamOrganization1 in QuestPreparation, written from QuestPreparationController's calls and the tutorial controllers beside it.
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.QuestPreparation;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using UniRx;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Tutorial.TeamOrganization1
{
    /// <summary>
    /// A talk, then the first helper is picked under a limited tap; starting the battle moves the step to Battle3
    /// (GameStart sends Battle3 without a stored transaction back to Quest2).
    /// </summary>
    public class TutorialTeamOrganizationController : TutorialSimpleController
    {
        QuestPreparationHelperSelectController helperSelect;

        public bool IsTutorial()
        {
            return ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.tutorialStatus == User.TutorialStatus.TeamOrganization1;
        }

        public void StartTutorial(QuestPreparationController questPreparationController)
        {
            helperSelect = questPreparationController.questPreparationHelperSelectController;
            var confirm = questPreparationController.questPreparationConfirmController;
            var onBattleExec = confirm.onBattleExec;
            confirm.onBattleExec = layout =>
            {
                ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.UpdateTutorialStatus(User.TutorialStatus.Battle3);
                onBattleExec(layout);
            };

            Observable.FromCoroutine(() => StartTalk("TeamOrganization1/tutorial_team_organization1_01"))
                .SelectMany(WaitUntilHelperCellAvailable)
                .SelectMany(StartLimitedTapLazily(() => helperSelect.GetFriendCharacterCells()[0].gameObject, () => null, c =>
                {
                    c.ShowBlackBoard = true;
                    c.ShowArrowPosition = ArrowPosition.Bottom;
                    c.CanInvokeOriginalButtonClick = false;
                    // The helper cell has no Button of its own: the pick is its OnTap.
                    c.onClose += () => helperSelect.GetFriendCharacterCells()[0].OnTap();
                }))
                .Subscribe()
                .AddTo(this);
        }

        IEnumerator WaitUntilHelperCellAvailable()
        {
            while (helperSelect.GetFriendCharacterCells() == null || helperSelect.GetFriendCharacterCells().Count == 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
