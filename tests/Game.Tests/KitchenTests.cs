using System.Linq;
using GameServer;
using Selririx.Moefan.Controllers.Dining;
using Selririx.Moefan.Controllers.Kitchen;
using Selririx.Moefan.Controllers.Tutorial.Kitchen;
using Selririx.Moefan.Data.Dao;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Kitchen (pots, recipes, skip, receive, release) and Dining (feed a dish to a monster), reached from Home's menu.
	public class KitchenTests : SignedInTest
	{
		void Open(string scene, System.Action<Player> setUp = null)
		{
			SignInToGacha(p => { p.Kitchen.AlreadyCooked = true; setUp?.Invoke(p); });
			var dao = new SubTutorialStatusDao();
			var status = dao.LoadOrNew();
			status.finishedDining = true;
			dao.Save(status);
			Load("Home");
			Host.Execute("tap SubCommandController.On" + scene + "ButtonDown");
			RunUntilScene(scene);
			Host.Settle();
		}

		static void Cook(Player p) { p.Kitchen.Spaces[0].RecipeId = 1; p.Kitchen.Spaces[0].End = 600; }




		[Fact]
		public void SkipsCookingWithStonesAndCollectsTheDishWithALevelUp()
		{
			Open("Kitchen", Cook);
			Host.Execute("tap KitchenSpaceController.OnTapButton");
			Host.Execute("tap CookingSkipConfirmWindowController.OnTapExec");
			Host.Settle();
			Assert.Equal(40, Player.FreeStone);
			Host.Execute("tap KitchenSpaceController.OnTapButton");
			Host.Execute("wait 5");
			Assert.Contains("厨房レベルが2になりました。", Host.Show());
			Assert.Equal(1, Player.Foods[2]);
			Assert.Equal(2, new UserKitchenDao().LoadOrException().level);
		}



	}
}
