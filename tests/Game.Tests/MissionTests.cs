/*
 * Drives the Mission screen through the test host and checks what it shows against the server-side
 * player record. Each test first runs Open, which signs in, has the global menu fetch the missions
 * and then taps its mission button. The tests then switch tabs, receive one reward or all of them,
 * or return Home. Cells() is the shared probe: it counts only active mission rows, so received
 * missions that the screen hides drop out of the count.
 */
using System.Linq;
using GameServer;
using Selririx.Moefan.Controllers.Mission;
using Selririx.Moefan.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MissionTests : SignedInTest
	{
		// A new account has cleared the daily login and monster missions, not the friend and quest ones. The global menu
		// fetches the missions as Home does after its greetings (HomeStageController.AfterAllDirection); then its mission button.
		void Open()
		{
			SignInToGacha();
			// The fetch comes before the tap, and Settle runs between them, so the mission screen
			// opens with the fetched data already in place.
			GlobalMenuManager.Instance.AnsyncUpdateMission();
			Host.Settle();
			Host.Execute("tap GlobalMenuController.OnMissionButtonDown");
			RunUntilScene("Mission");
			Host.Settle();
		}

		static MissionListCellController[] Cells()
		{
			// Rows that the screen has switched off stay in the hierarchy, so filtering on
			// activeInHierarchy makes the length equal the number of visible missions.
			return Object.FindObjectsOfType<MissionListCellController>().Where(c => c.gameObject.activeInHierarchy).ToArray();
		}

		[Fact]
		public void BrowsesTheTabsAndHidesReceivedMissions()
		{
			Open();
			Assert.Contains("missionNumText: 2/4", Host.Show());
			Host.Execute("tap weeklyTabButton");
			Assert.Contains("missionSetLoopKindDescriptionText: 毎週更新されるミッションです。", Host.Show());
			Assert.Equal("クエストを5回クリアする", Assert.Single(Cells()).MissionSetItem.mission.name);
			Host.Execute("tap dailyTabButton");
			Assert.Equal("ログインする", Cells()[0].MissionSetItem.mission.name);
			Cells()[0].ReceiveButton.onClick.Invoke();
			Host.Settle();
			Host.Execute("tap closeButton");
			Host.Settle();
			// The daily tab listed four missions; once the login mission's reward is received it
			// is hidden, leaving 3, and showing received missions brings it back to 4.
			Assert.Equal(3, Cells().Length);
			Host.Execute("tap viewRewardReceivedMissionButton");
			Assert.Equal(4, Cells().Length);
		}

		[Fact]
		public void ReceivesOneRewardIntoThePresentBox()
		{
			Open();
			Cells()[0].ReceiveButton.onClick.Invoke();
			Host.Settle();
			Assert.Contains("rewardText: ゴールド  x 1000", Host.Show());
			// The reward goes to the present box, not straight into the wallet; exactly one gold
			// present of 1000 and one received-mission record are expected.
			Assert.Single(Player.Presents, x => x.ItemKind == "Gold" && x.ItemCount == 1000);
			Assert.Single(Player.MissionsReceived);
		}

		[Fact]
		public void ReceivesAllRewardsOfTheTab()
		{
			Open();
			Host.Execute("tap receiveRewardAllButton");
			Host.Settle();
			Assert.Contains("rewardText: ガチャP  x 50", Host.Show());
			Assert.Equal(2, Player.MissionsReceived.Count);
			// The count leaves out the login bonus present, so only the two presents from this
			// tab's cleared missions are counted.
			Assert.Equal(2, Player.Presents.Count(x => x.Description != "ログインボーナス"));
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
