using System;
using System.Linq;
using GameServer;
using Selririx.Moefan.Controllers.CastleQuest;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Quest;
using Selririx.Moefan.Controllers.QuestPreparation;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class QuestTests : SignedInTest
	{
		void Open(Action<Player> setUp = null)
		{
			SignInToGacha(setUp);
			Load("QuestTop");
		}

		void Tap(string what)
		{
			Host.Execute("tap " + what);
			Host.Settle();
		}

		void OpenArea(string name)
		{
			UnityEngine.Object.FindObjectsOfType<AreaCellController>().First(c => c.area.name == name).OnTap();
			Host.Settle();
		}

		void ChooseQuest(string name)
		{
			UnityEngine.Object.FindObjectsOfType<QuestCellController>().First(c => c.quest.name == name).OnTap();
			Host.Settle();
		}






		[Fact]
		public void TheCastleIsLockedBelowItsLevel()
		{
			SignInToGacha();
			Load("CastleQuestTop");
			Assert.Contains("魔王ランク3以上で解放されます", Host.Show());
			Tap("OKButton");
			RunUntilScene("Home");
		}


		// The confirm panel's two party cells are scene content (TeamOrganizationLayoutController.OrganizeMonsterCells):
		// the test puts them there as the scene file would, before the scene's Start.
	}
}
