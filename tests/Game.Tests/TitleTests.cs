/*
 * Walks the Boot and Title scenes through the host. It covers first-run account creation with its
 * nickname check and terms, a failing banner check, and the settings window's id display,
 * take-over, frame-rate reset, resource repair and inquiry mail. It also covers the back key after
 * a relaunch, replay of an unwatched date result, token refresh and the maintenance text. Most
 * tests start with Load("Boot") and RunUntilScene("Title"), and Settings adds a stored account
 * through AccountService and opens the configuration window. Tests that change shared
 * GameServerState or master data restore it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Services;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TitleTests : GameTest
	{
		[Fact]
		public void FirstRunRefusesAnEmptyNicknameThenCreatesTheAccountAndLeavesTitle()
		{
			Load("Boot");
			RunUntilScene("Title");
			Host.Execute("tap TitleController.OnMouseDown");
			Host.Execute("tap agreementToggle");
			Host.Execute("tap OKButton");
			// An empty nickname leaves an error text on screen and writes no Account.dat, so
			// validation runs before anything is stored.
			Assert.Matches("errorDescriptionText: .+", Host.Execute("show"));
			Assert.False(File.Exists(Path.Combine(DataDir, "DAT/Db/Account.dat")));

			Host.Execute("type nickname Alice");
			Host.Execute("tap OKButton");
			// Reaching ResourceDownload shows Title was left once the account existed.
			RunUntilScene("ResourceDownload");
			Assert.True(File.Exists(Path.Combine(DataDir, "DAT/Db/Account.dat")));
		}

		// a banner that fails its check ends the banner step, and Title still goes on
		[Fact]
		public void ABannerFailingItsCheckStillLeavesTitle()
		{
			// The first banner is edited in place in the master data, so its old hash is kept for
			// the finally block to restore for later tests.
			var banner = Master.Items("banners").First();
			var hash = banner["hash"];
			banner["hash"] = "0";
			try {
				Load("Boot");
				RunUntilScene("Title");
				Host.Execute("tap TitleController.OnMouseDown");
				Host.Execute("tap agreementToggle");
				Host.Execute("type nickname Alice");
				Host.Execute("tap OKButton");
				RunUntilScene("ResourceDownload");
			} finally {
				banner["hash"] = hash;
			}
		}

		[Fact]
		public void TheAccountCreationShowsTheTermsOfUse()
		{
			Load("Boot");
			RunUntilScene("Title");
			Host.Execute("tap TitleController.OnMouseDown");
			Host.Execute("tap PopupWindowAccountCreateView.OnAgreementButton");
			Assert.Contains("この規約をよくお読みください", Host.Execute("show"));
			// Closing the help window must return to the registration popup, checked by its header
			// title.
			Host.Execute("tap HelpWindowController.OnClose");
			Assert.Contains("headerTitle: ユーザー登録", Host.Execute("show"));
		}

		// A stored account on Title: its settings window.
		void Settings()
		{
			Load("Boot");
			RunUntilScene("Title");
			// Creates the stored account through AccountService directly, with callbacks that do
			// nothing on success or error.
			new AccountService(new AccountDao(), new TutorialReportStatusDao(), new BackupAccountDao(), new UserMissionConfigDao()).CreateAccount("Alice", () => { }, e => { });
			Host.Execute("tap TitleController.OnConfigurationButton");
		}

		[Fact]
		public void SettingsShowTheIdAndTakeOverAnotherAccountByIdAndPassword()
		{
			Settings();
			// The stored username is both the id the account window must show and the value later
			// compared to tell whether take-over replaced the account.
			var mine = new AccountDao().LoadOrException();
			Host.Execute("tap ConfigurationController.OnAccountConfirmButton");
			Assert.Contains("idText: " + mine.username, Host.Execute("show"));
			Host.Execute("tap OKButton");

			Player other;
			// Reads the server's player table under GameServerState.Lock to pick the seeded player
			// ミア as the account to take over.
			lock (GameServerState.Lock) {
				other = GameServerState.Players.Values.First(p => p.Nickname == "ミア");
			}
			Host.Execute("tap ConfigurationController.OnTakeOverButton");
			Host.Execute("type id " + other.Username);
			Host.Execute("type password wrong");
			Host.Execute("tap OKButton");
			Assert.Contains("データ引き継ぎエラー", Host.Execute("show"));
			// A wrong password must leave the local account unchanged.
			Assert.Equal(mine.username, new AccountDao().LoadOrException().username);

			// Dismisses the take-over error before retrying with the real password.
			Host.Execute("tap OKButton");
			Host.Execute("type password " + other.Password);
			Host.Execute("tap OKButton");
			Host.Settle();
			Assert.Equal(other.Username, new AccountDao().LoadOrException().username);
			// After a successful take-over the game has moved away from Title.
			Assert.NotEqual("Title", Engine.CurrentScene);
		}

		[Fact]
		public void SettingsResetTheFrameRateAndRepairTheResources()
		{
			Settings();
			Host.Execute("tap ConfigurationController.OnRepairFrameRateButton");
			Host.Execute("tap YesButton");
			// 2 is the FrameRatePattern the reset must leave in the current game config.
			Assert.Equal(2, Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GameConfigManager>.Instance.CurrentGameConfig.FrameRatePattern);

			Host.Execute("tap TitleController.OnConfigurationButton");
			Host.Execute("tap ConfigurationController.OnRepairButton");
			Host.Execute("tap YesButton");
			Host.Settle();
			Assert.Equal("Title", Engine.CurrentScene);
			// Repair brings the game back to Title with the stored resourceVersion reset to 0.
			Assert.Equal(0, new AccountDao().LoadOrException().resourceVersion);
		}

		[Fact]
		public void InquiryOpensTheMailerWithTheTakeOverId()
		{
			Settings();
			Host.Execute("tap ConfigurationController.OnInquiryButton");
			Host.Execute("tap InquiryWindowController.OpenMailer");
			// Application.LastOpenedURL holds the URL the mailer opened. The username is matched
			// after unescaping because the mailto text is URL-encoded.
			Assert.StartsWith("mailto:", Application.LastOpenedURL);
			Assert.Contains(new AccountDao().LoadOrException().username, Uri.UnescapeDataString(Application.LastOpenedURL));
		}

		// a relaunch with a stored account: nothing loads on its Title, so the back key asks before quitting
		[Fact]
		public void TheBackKeyOnARelaunchedTitleAsksToQuit()
		{
			Load("Boot");
			RunUntilScene("Title");
			new AccountService(new AccountDao(), new TutorialReportStatusDao(), new BackupAccountDao(), new UserMissionConfigDao()).CreateAccount("Alice", () => { }, e => { });
			// Settling lets account creation finish before Engine.Reset and GameHost.Register
			// start a fresh engine that boots with the account already on disk.
			Engine.Settle(30f, 0f);
			Engine.Reset();
			GameHost.Register();
			Load("Boot");
			RunUntilScene("Title");
			// The host's back command acts as the device back key.
			Host.Execute("back");
			Assert.Contains("アプリを終了しますか？", Host.Execute("show"));
		}

		// A date whose result was not watched (the app closed in the date) is replayed after the login.
		[Fact]
		public void AnUnwatchedDateResultIsReplayedAfterTheLogin()
		{
			Settings();
			Host.Execute("tap ConfigurationController.OnCloseButton");
			// Saving a DateFinishResult leaves a result that was never watched for the login to
			// find.
			new DateFinishResultDao().Save(new Selririx.Moefan.Models.Entities.DateFinishResult());
			lock (GameServerState.Lock) {
				// The server record is found by the locally stored username, so the change reaches
				// the account that logs in next.
				GameServerState.Players.Values.Single(p => p.Username == new AccountDao().LoadOrException().username).TutorialStatus = 99;
			}
			Host.Execute("tap TitleController.OnMouseDown");
			// Reaching DateTalk after the tap shows the saved result was replayed.
			RunUntilScene("DateTalk", 60);
		}

		// The request layer: a request with an expired access token refreshes it and is sent again; 503 shows the
		// maintenance text.
		[Fact]
		public void ExpiredTokenIsRefreshedAndMaintenanceIsShown()
		{
			// A one-second lifetime lets the 1.5 s sleep below expire the token the login
			// obtained.
			GameServerState.AccessTokenLifetime = TimeSpan.FromSeconds(1);
			try {
				Settings();
				Host.Execute("tap ConfigurationController.OnCloseButton");
				Host.Execute("tap TitleController.OnMouseDown");
				Host.Settle();
				var before = new AccountDao().LoadOrException();
				System.Threading.Thread.Sleep(1500);
				// Loading Friend sends a request with the expired token. A changed stored
				// accessToken with no error text shows it was refreshed and the request went
				// through.
				Load("Friend");
				var after = new AccountDao().LoadOrException();
				Assert.NotEqual(before.accessToken, after.accessToken);
				Assert.DoesNotContain("エラー", Host.Execute("show"));

				// With Maintenance set, tapping Title must show exactly this text.
				GameServerState.Maintenance = "ただいまメンテナンス中です";
				Load("Title");
				Host.Execute("tap TitleController.OnMouseDown");
				Assert.Contains("ただいまメンテナンス中です", Host.Execute("show"));
			} finally {
				// Restores the one-hour lifetime and clears maintenance even when an assertion
				// fails, since GameServerState is shared with the other tests.
				GameServerState.AccessTokenLifetime = TimeSpan.FromHours(1);
				GameServerState.Maintenance = null;
			}
		}
	}
}
