/*
 * Drives the SerialCode scene through the host after signing in, checking the listed campaigns, a
 * refused and an accepted code, a friend's invitation id, the back key and the scene's exit when
 * serial codes are turned off. Open signs in, loads the scene and picks a cell by its title text.
 * Submit types into that cell's field, clicks its button and settles the host, so each test reads
 * the outcome from Host.Show or the player's state afterwards.
 */
using System.Linq;
using GameServer;
using Selririx.Moefan.Controllers.SerialCode;
using Selririx.Moefan.Data.Dao;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SerialCodeTests : SignedInTest
	{
		SerialCodeCellController Open(string title = "友達招待")
		{
			SignInToGacha();
			Load("SerialCode");
			// First throws when no cell carries the given title, so a missing campaign fails the
			// test here.
			return Object.FindObjectsOfType<SerialCodeCellController>().First(c => c.titleText.text == title);
		}

		void Submit(SerialCodeCellController cell, string text)
		{
			cell.inputField.text = text;
			cell.submitButton.onClick.Invoke();
			// Settling lets the click's request and its popup finish before the caller reads the
			// screen.
			Host.Settle();
		}

		[Fact]
		public void ListsTheCampaigns()
		{
			Open();
			var show = Host.Show();
			Assert.Contains("titleText: 友達招待", show);
			Assert.Contains("titleText: リリース記念キャンペーン", show);
		}

		[Fact]
		public void RegistersTheValidCodeAndRefusesAWrongOne()
		{
			var cell = Open("リリース記念キャンペーン");
			Submit(cell, "WRONG");
			Assert.Contains("シリアルコードが正しくありません。", Host.Show());
			// Dismisses the error popup so the same cell can take the second submit.
			Host.Execute("tap OKButton");
			Submit(cell, "MOEFAN2026");
			Assert.Contains("報酬をGETしました。", Host.Show());
			// Single also proves the code paid out exactly once: one present of 10 Stone.
			Assert.Single(Player.Presents, x => x.ItemKind == "Stone" && x.ItemCount == 10);
		}

		[Fact]
		public void TheHostReachesTheSecondCellsFieldAndButton()
		{
			Open();
			// The trailing 2 picks the second of the same-named fields and buttons, so the code
			// goes into a cell other than the first one found.
			Host.Execute("type inputField 2 MOEFAN2026");
			Host.Execute("tap submitButton 2");
			Assert.Contains("報酬をGETしました。", Host.Execute("show"));
		}

		[Fact]
		public void RegistersAFriendsInvitationId()
		{
			var cell = Open();
			// The friend's AliasId from the server's player table is what the invitation cell
			// accepts as its code.
			Submit(cell, GameServerState.Players.Values.First(x => x.Nickname == "ミア").AliasId);
			Assert.Contains("報酬をGETしました。", Host.Show());
			Assert.True(Player.InvitationRegistered);
		}

		[Fact]
		public void ReturnsHomeWithTheBackKey()
		{
			Open();
			Input.SetKey(KeyCode.Escape, true);
			Engine.Run(0.1f);
			Input.SetKey(KeyCode.Escape, false);
			RunUntilScene("Home");
		}

		[Fact]
		public void IsClosedWhileSerialCodesAreOff()
		{
			SignInToGacha();
			var dao = new ConfigurationDao();
			var configuration = dao.LoadOrException();
			// serialCodeActive is switched off in the saved configuration before loading, so the
			// scene has to send the game back to Title.
			configuration.serialCodeActive = false;
			dao.Save(configuration);
			Load("SerialCode");
			RunUntilScene("Title");
		}
	}
}
