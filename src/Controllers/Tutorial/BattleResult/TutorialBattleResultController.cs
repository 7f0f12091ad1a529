// Written from its caller (BattleResultController), only so that it compiles: the tutorial's battle-result step; the tutorial issue owns it.
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Tutorial.BattleResult
{
	public class TutorialBattleResultController : SelririxMonoBehaviour
	{
		public bool IsTutorial()
		{
			return ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.tutorialStatus == User.TutorialStatus.BattleResult1;
		}

		public void StartTutorial()
		{
			ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.UpdateTutorialStatus(User.TutorialStatus.Quest2);
			SceneManager.Instance.Load(SceneNames.GameStart);
		}
	}
}
