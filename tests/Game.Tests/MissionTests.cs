using System.Linq;
using GameServer;
using Selririx.Moefan.Controllers.Mission;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MissionTests : SignedInTest
	{
		// A new account has cleared the daily login and monster missions, not the friend and quest ones.
		void Open()
		{
			SignInToGacha();
			Load("Mission");
		}

		static MissionListCellController[] Cells()
		{
			return Object.FindObjectsOfType<MissionListCellController>().Where(c => c.gameObject.activeInHierarchy).ToArray();
		}




		[Fact]
		public void ReturnsHome()
		{
			Open();
			Host.Execute("tap returnButton");
			RunUntilScene("Home");
		}
	}
}
