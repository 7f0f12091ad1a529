/*
 * Checks the Home screen and the windows and scenes reached from it after a full sign-in. It
 * covers the arrival notice, the login bonus, the present box, menu navigation, options, the back
 * key, fades, quest-point recovery and banners. Most tests drive the game through the host's tap,
 * back and show commands. They then compare the server's player record with the client's managers
 * and local stores. The one test that turns off a shared master setting sets it back in finally.
 */
using System.Linq;
using GameServer;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.ProtectSetting;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class HomeTests : SignedInTest
	{
		// Arrival: the notice (read once it is closed), then the day's login bonus into the present box; a second visit the same
		// day shows neither.
		[Fact]
		public void ArrivalShowsTheNoticeOnceAndGivesTheDailyLoginBonus()
		{
			SignIn();
			// The notice counts as read because SignIn closed it; the bonus arrives as a single
			// gacha-point present and the counter shows 1.
			Assert.True(new NoticeReadService().IsRead());
			Assert.Equal("ガチャポイント", Player.Presents.Single().Name);
			Assert.Contains("presentCountText: 1", Host.Execute("show"));

			// Loading Home again the same day must open no notice window and must not add a second
			// bonus day.
			Load("Home");
			Assert.Empty(Object.FindObjectsOfType<Selririx.Moefan.Controllers.Common.Overlay.OverlayWebViewWindowController>());
			Assert.Equal(1, Player.LoginBonusDays);
		}

		[Fact]
		public void PresentBoxReceivesOneThenAllAndShowsTheHistory()
		{
			SignIn(p => p.Presents.Add(new PlayerPresent { Id = GameServerState.NextId(), ItemKind = "Stone", ItemCount = 3, Name = "魔鉱石" }));
			// Read before receiving, so the later check can add the bonus present's 100 points to
			// it.
			var points = Player.GachaPoint;
			Host.Execute("tap GlobalMenuController.ShowPresentBox");
			Assert.Contains("ガチャポイント", Host.Execute("show"));
			// receiveButton takes one present, leaving the other, hence Single.
			Host.Execute("tap receiveButton");
			Host.Settle();
			Assert.Single(Player.Presents);
			Host.Execute("tap PresentBoxController.AllReceive");
			Host.Execute("tap OKButton");
			Assert.Empty(Player.Presents);
			// Both received: the bonus adds 100 points, and the stone present adds 3 to the
			// starting 50 free stones, giving 53.
			Assert.Equal(points + 100, Player.GachaPoint);
			Assert.Equal(53, Player.FreeStone);
			Host.Execute("tap PresentBoxController.OnHistoryButton");
			Assert.Contains("魔鉱石", Host.Execute("show"));
			Host.Execute("tap PresentBoxController.OnCloseButton");
			// The counter's text is empty, not 0, once no present is left.
			Assert.Contains("presentCountText: \n", Host.Execute("show"));
		}

		[Fact]
		public void ClaimAllLeavesOutAStoredPresentThatHasExpired()
		{
			SignIn();
			// The expired present, dated one day back, is written only into the client's local
			// store, not into the server record.
			var presents = new UserPresentDao().SelectAll();
			presents.Add(new Selririx.Moefan.Models.Entities.UserPresent { id = GameServerState.NextId(), itemKind = "Stone", itemCount = 1, name = "期限切れ",
				expiryTime = System.DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss") });
			new UserPresentDao().Save(presents);
			Host.Execute("tap GlobalMenuController.ShowPresentBox");
			Host.Execute("tap PresentBoxController.AllReceive");
			Host.Execute("tap OKButton");
			Assert.Empty(Player.Presents);
			// Claiming all must leave it out without an error that takes the game away from Home.
			Assert.Equal("Home", Engine.CurrentScene);
		}

		[Fact]
		public void MenuEntriesGoToTheirScenes()
		{
			SignIn();
			// Each tuple gives the global menu handler, the sub-menu entry to tap (null where the
			// menu button goes straight to its scene) and the scene to reach; the run ends at
			// Title.
			foreach (var (menu, entry, scene) in new[] {
				("OnQuestButtonDown", "SubCommandController.OnMainQuestButtonDown", "QuestTop"),
				("OnMonsterButtonDown", "SubCommandController.OnEnhancementButtonDown", "EnhancementMonster"),
				("OnRestaurantButtonDown", "SubCommandController.OnKitchenButtonDown", "Kitchen"),
				("OnDateButtonDown", null, "DateTop"),
				("OnHomeButtonDown", null, "Home"),
				("OnTitleDown", null, "Title") }) {
				Host.Execute("tap GlobalMenuController." + menu);
				if (entry != null) {
					Host.Execute("tap " + entry);
				}
				RunUntilScene(scene);
				// Settling after each arrival lets the scene finish loading before the next menu
				// tap.
				Host.Settle();
			}
		}

		[Fact]
		public void RestaurantIsNotReadyWhileTheKitchenIsClosed()
		{
			// The configuration is a shared master dictionary; finally sets it back to true so a
			// failing assertion does not leave the kitchen closed for later tests.
			var conf = (System.Collections.Generic.Dictionary<string, object>)Master.Data["configuration"];
			conf["openedKitchen"] = false;
			try {
				SignIn();
				Host.Execute("tap GlobalMenuController.OnRestaurantButtonDown");
				Assert.Contains("準備中", Host.Execute("show"));
			} finally {
				conf["openedKitchen"] = true;
			}
		}

		// a window closed by leaving its scene takes its back-key action with it
		[Fact]
		public void ThePresentBoxLeftForGachaLeavesNoBackKeyActionAndBackReturnsHome()
		{
			SignIn();
			// Count taken before the present box adds its action; an equal count after switching
			// scene shows the box's action left with it.
			var count = AndroidBackKeyManager.Instance.BackKeyActionCount;
			Host.Execute("tap GlobalMenuController.ShowPresentBox");
			Host.Execute("tap GlobalMenuController.OnGachaButtonDown");
			Assert.Equal(count, AndroidBackKeyManager.Instance.BackKeyActionCount);
			RunUntilScene("Gacha");
			// With no stale action left, the back key on Gacha returns Home.
			Host.Execute("back");
			RunUntilScene("Home");
		}

		[Fact]
		public void OptionsOpenTheCreditsAndSaveTheProtectSettingOnTheServer()
		{
			SignIn();
			Host.Execute("tap OptionController.OnTap");
			Host.Execute("tap GameConfigController.OnCreditButton");
			Assert.Single(Object.FindObjectsOfType<Selririx.Moefan.Controllers.Credit.CreditWindowController>());
			Host.Execute("tap CreditWindowController.OnClose");
			Host.Execute("tap GameConfigController.OnProtectSettingButton");
			Host.Settle();
			// Turns on the rarity-4 toggle; OK must store all three flags as true on the server.
			Object.FindObjectOfType<ProtectSettingWindowController>().rare4ToggleController.toggle.isOn = true;
			Host.Execute("tap ProtectSettingWindowController.OnOk");
			Host.Settle();
			Assert.Equal(new[] { true, true, true }, Player.ProtectRarities);
		}

		// a shown web view takes the back key, as the device's native view does: the notice closes with its one action
		[Fact]
		public void BackClosesTheNoticeAndTheNextBackAsksToQuit()
		{
			SignIn();
			Host.Execute("tap GlobalMenuController.OnNoticeButtonDown");
			// The first back closes the notice web view; the second opens the quit question.
			Host.Execute("back");
			Host.Execute("back");
			var screen = Host.Execute("show");
			Assert.DoesNotContain("webview:", screen);
			Assert.Contains("アプリを終了しますか？", screen);
		}

		// the help, the inquiry and then the option window close by the back key, each with its own action only
		[Fact]
		public void BackClosesTheHelpTheInquiryAndTheOptionsOneAtATime()
		{
			SignIn();
			Host.Execute("tap OptionController.OnTap");
			Host.Execute("tap GameConfigController.OnHelpButton");
			// One back closes help, one closes the inquiry, one the option window, and the fourth
			// asks to quit.
			Host.Execute("back");
			Host.Execute("tap GameConfigController.OnInquiryButton");
			Host.Execute("back");
			Host.Execute("back");
			Host.Execute("back");
			Assert.Empty(Object.FindObjectsOfType<Selririx.Moefan.Controllers.GameConfig.GameConfigController>());
			Assert.Contains("アプリを終了しますか？", Host.Execute("show"));
		}

		// a fade-out with no time covers the screen at once, calls back, and a fade-in still running does not uncover it
		[Fact]
		public void AnInstantFadeOutCallsBackAndKeepsTheScreenCovered()
		{
			SignIn();
			var done = false;
			// A 1-second fade-in starts, then an instant fade-out; after 2 seconds, longer than
			// the fade-in, the screen must still be covered.
			GlobalMenuManager.Instance.FadeIn(1f);
			GlobalMenuManager.Instance.FadeOut(0f, Color.black, () => done = true);
			Engine.Run(2f);
			Assert.True(done);
			Assert.True(Object.FindObjectOfType<GlobalFadeController>().GetComponent<UnityEngine.UI.Image>().enabled);
		}

		// Yes on the quit question ends the app: the host runs no later command
		[Fact]
		public void YesOnTheQuitQuestionEndsTheApp()
		{
			SignIn();
			Host.Execute("back");
			Host.Execute("tap YesButton");
			// Once the app has ended this tap has no effect, so the scene stays Home.
			Host.Execute("tap GlobalMenuController.OnGachaButtonDown");
			Host.Settle();
			Assert.Equal("Home", Engine.CurrentScene);
		}

		// one point each oneQuestPointRecoverySeconds (300) on the server's clock, which the test moves before the sign-in
		[Fact]
		public void SpentQuestPointsComeBackWithTime()
		{
			SignIn(p => { p.QuestPoint = 10; GameServerState.ClockOffset += System.TimeSpan.FromSeconds(650); });
			// 650 seconds at 300 per point gives 2 points (600 s), so 10 + 2 = 12, with 50 s
			// toward the next and 250 s left; time passing during sign-in can lower that, hence
			// 200 to 250.
			Assert.Equal(12, Player.QuestPoint);
			Assert.Equal(12, UserDataManager.Instance.CurrentUser.questPoint);
			Assert.InRange(UserDataManager.Instance.NextQuestPointRecoverySeconds.Get(), 200, 250);
		}

		[Fact]
		public void TheLeaderTalksWhenTouched()
		{
			SignIn();
			Host.Execute("tap allTouchController");
			Engine.Run(1);
			// After one second of engine time the leader's reply shows on screen.
			Assert.Contains("なあに？", Host.Show());
		}

		[Fact]
		public void TheNoticesLinkLeadsToTheStoryAlbum()
		{
			SignIn();
			Host.Execute("tap GlobalMenuController.OnNoticeButtonDown");
			Assert.Contains("link: uniwebview://scene?name=ScenarioAlbum\n", Host.Execute("show"));
			// The link command returns an empty string, and following the link loads the story
			// album scene.
			Assert.Equal("", Host.Execute("link uniwebview://scene?name=ScenarioAlbum"));
			RunUntilScene("ScenarioAlbum");
		}

		[Fact]
		public void TappingTheHomeBannerGoesWhereItSays()
		{
			SignIn();
			Host.Execute("tap BodyController.OnTapBanner");
			RunUntilScene("QuestTop");
		}

		// a finger moves a pixel between press and release: still a tap on the banner
		[Fact]
		public void ABannerTapWithAOnePixelJitterGoesWhereItSays()
		{
			SignIn();
			var banners = Object.FindObjectOfType<BannerSelectController>();
			// Press at (100, 200) and release at (101, 200): a one-pixel move that must still
			// count as a tap.
			banners.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(100, 200) });
			banners.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(101, 200) });
			RunUntilScene("QuestTop");
		}
	}
}
