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
			Assert.True(Engine.RunUntil(() => Engine.CurrentScene != "Title", 60), "still on Title");
			Load("Gacha");
		}

		protected GachaDisplayGroupPanelController Panel(int i)
		{
			return Object.FindObjectsOfType<GachaDisplayGroupPanelController>()[i];
		}
	}
}
