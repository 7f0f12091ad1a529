// The tutorial's battle-result step, written from its caller (BattleResultController) and GameStartController's routing.
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Tutorial.BattleResult
{
	/// <summary>
	/// At the result's last tap of a tutorial battle, moves the step on (Battle1 → Date1, Battle2/BattleResult1 → Quest2,
	/// Battle3 → Home2) and hands over to GameStart, which routes by the step.
	/// </summary>
	public class TutorialBattleResultController : TutorialSimpleController
	{
		public bool IsTutorial()
		{
			return NextStatus() != User.TutorialStatus.Clear;
		}

		public void StartTutorial()
		{
			GoEnd(NextStatus(), SceneNames.GameStart);
		}

		User.TutorialStatus NextStatus()
		{
			switch (ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.tutorialStatus)
			{
				case User.TutorialStatus.Battle1: return User.TutorialStatus.Date1;
				case User.TutorialStatus.Battle2:
				case User.TutorialStatus.BattleResult1: return User.TutorialStatus.Quest2;
				case User.TutorialStatus.Battle3: return User.TutorialStatus.Home2;
				default: return User.TutorialStatus.Clear;
			}
		}
	}
}
