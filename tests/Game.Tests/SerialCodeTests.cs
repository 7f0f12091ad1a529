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
			return Object.FindObjectsOfType<SerialCodeCellController>().First(c => c.titleText.text == title);
		}

		void Submit(SerialCodeCellController cell, string text)
		{
			cell.inputField.text = text;
			cell.submitButton.onClick.Invoke();
			Host.Settle();
		}



		[Fact]
		public void RegistersAFriendsInvitationId()
		{
			var cell = Open();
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
			configuration.serialCodeActive = false;
			dao.Save(configuration);
			Load("SerialCode");
			RunUntilScene("Title");
		}
	}
}
