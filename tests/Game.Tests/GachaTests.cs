using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using GameServer;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Gacha;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	// A player past the tutorial, signed in through Title as the game does, then on the Gacha screen.
	public abstract class SignedInTest : GameTest
	{
		protected Player Player;

		protected void SignInToGacha(System.Action<Player> setUp = null)
		{
			Engine.LoadScene("Boot");
			RunUntilScene("Title");
			new AccountService(new AccountDao(), new TutorialReportStatusDao(), new BackupAccountDao(), new UserMissionConfigDao()).CreateAccount("tester", () => { }, e => { });
			Host.Settle();
			lock (GameServerState.Lock) {
				Player = GameServerState.Players.Values.OrderBy(p => p.Id).Last();
				Player.TutorialStatus = 99;
				setUp?.Invoke(Player);
			}
			Host.Execute("tap TitleController.OnMouseDown");
			RunUntilScene("Home", 60);
			Host.Settle();
			Load("Gacha");
		}

		protected GachaDisplayGroupPanelController Panel(int i)
		{
			return Object.FindObjectsOfType<GachaDisplayGroupPanelController>()[i];
		}
	}

	public class GachaTests : SignedInTest
	{
		[Fact]
		public void BrowsesTheGachaGroups()
		{
			SignInToGacha();
			Assert.Equal(3, Object.FindObjectsOfType<GachaDisplayGroupPanelController>().Length);
			Assert.Contains("ownedFreeStone: 50", Host.Show());
		}


		[Fact]
		public void MultiDrawBringsTenMonsters()
		{
			SignInToGacha();
			Panel(0).execButtonRight.onClick.Invoke();
			Host.Execute("tap SummonButton");
			RunUntilScene("GachaDirector");
			Assert.Equal(11, Player.Monsters.Count);
			Assert.Equal(5, Player.FreeStone);
		}



		[Fact]
		public void PointDrawChecksTheMonsterStockFirst()
		{
			SignInToGacha(p => { p.GachaPoint = 100; p.MaxMonsterStockCount = 1; });
			Panel(2).execButtonLeft.onClick.Invoke();
			Assert.Contains("ガチャを引けません", Host.Show());
			Assert.Equal(1, Player.Monsters.Count);
		}

		[Fact]
		public void LineUpWindowListsTheGroupsMonsters()
		{
			SignInToGacha();
			Panel(0).OnTapLineUpButton();
			Host.Settle();
			Assert.Equal(3, Object.FindObjectOfType<GachaLineUpWindowController>().Cells.Count);
			Host.Execute("tap GachaLineUpWindowController.OnClose");
		}

	}
}
