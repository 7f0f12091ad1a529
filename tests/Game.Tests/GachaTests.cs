/*
 * Holds the shared sign-in base for screen tests and the Gacha screen's own tests. SignedInTest
 * creates an account through the game's account service at the title, then takes the newest server
 * player and marks it past the tutorial. Under the server's lock it lets a test change that
 * player, then taps through to Home and closes the arrival windows; SignInToGacha also loads the
 * Gacha scene. The gacha tests press draw buttons on the group panels, then check the spent
 * currency and new monsters both in the server's player record and in the client's local stores.
 * Tests that add master records remove them in finally so later tests see the master list
 * unchanged.
 */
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
		/// <summary>
		/// The server-side record of the account this test created; set in SignIn and read by every
		/// derived test.
		/// </summary>
		protected Player Player;

		protected void SignInToGacha(System.Action<Player> setUp = null)
		{
			SignIn(setUp);
			Load("Gacha");
		}

		// Through Title to Home.
		protected void SignIn(System.Action<Player> setUp = null)
		{
			Engine.LoadScene("Boot");
			RunUntilScene("Title");
			// The callbacks do nothing: success is judged by the new player that appears in the
			// server state after settling.
			new AccountService(new AccountDao(), new TutorialReportStatusDao(), new BackupAccountDao(), new UserMissionConfigDao()).CreateAccount("tester", () => { }, e => { });
			Host.Settle();
			lock (GameServerState.Lock) {
				// The newest account is taken to be the one with the highest Id.
				Player = GameServerState.Players.Values.OrderBy(p => p.Id).Last();
				Player.TutorialStatus = 99;
				// Set-up runs under the same lock and before the title tap, so the login that
				// follows loads the changed values.
				setUp?.Invoke(Player);
			}
			Host.Execute("tap TitleController.OnMouseDown");
			// The larger limit of 60 covers the whole login sequence from the title tap.
			RunUntilScene("Home", 60);
			// on arrival: the notice, then the login bonus
			Host.Execute("tap OverlayWebViewWindowController.OnClose");
			Host.Execute("tap LoginBonusController.OnCloseButton");
			Host.Settle();
		}

		protected GachaDisplayGroupPanelController Panel(int i)
		{
			// The index follows the order FindObjectsOfType returns; the tests treat 0 as the
			// normal group, 1 as the step-up group and 2 as the point draw.
			return Object.FindObjectsOfType<GachaDisplayGroupPanelController>()[i];
		}
	}

	public class GachaTests : SignedInTest
	{
		[Fact]
		public void BrowsesTheGachaGroups()
		{
			SignInToGacha();
			// Three groups are shown, and 50 free stones is the starting balance the draw tests
			// subtract from.
			Assert.Equal(3, Object.FindObjectsOfType<GachaDisplayGroupPanelController>().Length);
			Assert.Contains("ownedFreeStone: 50", Host.Show());
			// a swipe down moves the count area's mark to the second group
			var panels = Object.FindObjectOfType<GachaDisplayGroupPanelsController>();
			Host.Execute("tap VerticalSwiper.OnExecDown");
			Host.Settle();
			// Same compares references: the second mark must hold the very sprite used for the
			// current group.
			Assert.Same(panels.currentGachaSprite, panels.countAreaObject.transform.GetChild(1).GetComponent<UnityEngine.UI.Image>().overrideSprite);
		}

		[Fact]
		public void AGroupOfFourDrawsIsLeftOutAndTheOtherGroupsShow()
		{
			// Two copies of gacha 1's master record, with ids 90 and 91, join its group; the test
			// expects that group to drop out, leaving 2 of the 3 panels.
			var extra = new[] { 90L, 91L }.Select(id => (object)new Dictionary<string, object>(Master.Find("gachas", 1)) { ["id"] = id }).ToList();
			Master.List("gachas").AddRange(extra);
			try {
				SignInToGacha();
				Assert.Equal(2, Object.FindObjectsOfType<GachaDisplayGroupPanelController>().Length);
			} finally {
				// RemoveAll matches by reference against the added dictionaries, so only the
				// copies leave the shared master list, even when an assertion fails.
				Master.List("gachas").RemoveAll(extra.Contains);
			}
		}

		// the draw question, then the stone-shortage question, closed by the back key leave the groups swiping: after a swipe
		// and a press (IMGUI lays the groups out, the centred one last, on top) the left button asks for the next group
		[Fact]
		public void TheQuestionsClosedByTheBackKeyLeaveTheGroupsSwiping()
		{
			// Five stones are exactly the cost of one draw (50 becomes 45 in the single-draw
			// test), so the first press asks the draw question.
			SignInToGacha(p => p.FreeStone = 5);
			Host.Execute("tap execButtonLeft");
			foreach (var next in new[] { "headerTitle: ステップアップ召喚", "headerTitle: ポイント召喚" }) {
				// Each pass closes the open question with back, swipes to the next group and
				// presses, then expects the header to name that group.
				Host.Execute("back");
				Host.Execute("tap VerticalSwiper.OnExecDown");
				Host.Execute("tap ownedFreeStone");
				Host.Execute("tap execButtonLeft 3");
				Assert.Contains(next, Host.Show());
			}
		}

		[Fact]
		public void SingleDrawSpendsStonesAndShowsTheMonsterThroughDirectorAndResult()
		{
			SignInToGacha(p => p.Album.Clear()); // whatever is drawn is a first get
			Panel(0).execButtonLeft.onClick.Invoke();
			Assert.Contains("魔鉱石を使用してガチャを回しますか", Host.Show());
			Host.Execute("tap SummonButton");
			RunUntilScene("GachaDirector");
			Host.Execute("tap nextButton");
			RunUntilScene("GachaResult");
			Host.Settle();
			// the first-get direction shows the drawn monster; its next button goes on to the result
			var drawn = Player.Monsters.Last();
			Assert.Contains("monsterNameValue: " + Master.Find("monsters", drawn.MonsterId)["name"], Host.Show());
			Host.Execute("tap nextStepButtons0");
			// 50 - 5 = 45, in both the client's wallet and the server record; the one starting
			// monster plus the drawn one gives 2 on the server and in the local store.
			Assert.Equal(45, UserDataManager.Instance.CurrentUser.wallet.freeStone);
			Assert.Equal(45, Player.FreeStone);
			Assert.Equal(2, Player.Monsters.Count);
			Assert.Equal(2, new UserMonsterDao().SelectMonsters().Count);
			Host.Execute("tap nextButton");
			RunUntilScene("Gacha");
		}

		[Fact]
		public void MultiDrawBringsTenMonsters()
		{
			SignInToGacha();
			Panel(0).execButtonRight.onClick.Invoke();
			Host.Execute("tap SummonButton");
			RunUntilScene("GachaDirector");
			// A ten-draw from 50 stones leaves 5, so it costs 45; 1 starting monster + 10 drawn =
			// 11.
			Assert.Equal(11, Player.Monsters.Count);
			Assert.Equal(5, Player.FreeStone);
		}

		[Fact]
		public void StepUpShowsTheNextStepAfterADraw()
		{
			SignInToGacha();
			Panel(1).execButtonLeft.onClick.Invoke();
			Host.Execute("tap SummonButton");
			RunUntilScene("GachaDirector");
			Load("Gacha");
			Assert.Contains("execButtonTextForStepUp: ステップ2ガチャる", Host.Show());
		}

		[Fact]
		public void PaidStoneOnceDrawSpendsPaidStonesOnceADay()
		{
			SignInToGacha(p => { p.Stone = 10; });
			Panel(1).execButtonForPaidStone.onClick.Invoke();
			Host.Execute("tap SummonButton");
			RunUntilScene("GachaDirector");
			// The paid-stone draw takes 3 of the 10 paid stones and leaves the 50 free ones
			// untouched; after a reload its button is no longer interactable.
			Assert.Equal(7, Player.Stone);
			Assert.Equal(50, Player.FreeStone);
			Load("Gacha");
			Assert.False(Panel(1).execButtonForPaidStone.interactable);
		}

		[Fact]
		public void ANewMonsterOfAnAutoProtectedRarityComesProtected()
		{
			SignInToGacha(p => { p.Stone = 10; p.ProtectRarities = new[] { true, false, false }; });
			Panel(1).execButtonForPaidStone.onClick.Invoke(); // ドライアド, rarity 4
			Host.Execute("tap SummonButton");
			RunUntilScene("GachaDirector");
			// The protection flag must be set on the server record and in the client's local
			// monster store.
			Assert.True(Player.Monsters.Last().Protection);
			Assert.True(new UserMonsterDao().FindById(Player.Monsters.Last().Id).Get().protection);
		}

		[Fact]
		public void NotEnoughStonesIsRefusedAndOffersToBuy()
		{
			// 3 stones are short of the 5 a draw costs, so the buy question appears instead of the
			// draw question.
			SignInToGacha(p => { p.FreeStone = 3; });
			Panel(0).execButtonLeft.onClick.Invoke();
			Assert.Contains("魔鉱石を購入しますか?", Host.Show());
			Host.Execute("tap YesButton");
			Assert.Contains("あなたの年齢確認", Host.Show());
			// the server's own rule: a draw the player cannot pay is refused and costs nothing, whatever the client claims
			var http = new HttpClient();
			// Authenticates as this player with the access token the server issued at sign-in,
			// without going through the client.
			http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", GameServerState.AccessTokens.First(t => t.Value.player == Player.Id).Key);
			// The form claims 50 owned stones while the server holds 3 for this player.
			var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "method", "Stone" }, { "ownedAmount", "50" }, { "cost", "5" }, { "token", "t" } });
			// GAME_SERVER supplies the server's base address; a 400 with stones and monsters
			// unchanged shows nothing was spent or given.
			Assert.Equal(400, (int)http.PostAsync(Environment.GetEnvironmentVariable("GAME_SERVER") + "/gachas/1/draw", form).Result.StatusCode);
			Assert.Equal(3, Player.FreeStone);
			Assert.Equal(1, Player.Monsters.Count);
		}

		[Fact]
		public void PointDrawSpendsThePlayersGachaPoints()
		{
			SignInToGacha(p => p.GachaPoint = 150);
			Panel(2).execButtonLeft.onClick.Invoke();
			Host.Execute("tap SummonButton");
			RunUntilScene("GachaDirector");
			// 150 points minus the draw's 100 leaves 50, and one monster is added to the starting
			// one.
			Assert.Equal(50, Player.GachaPoint);
			Assert.Equal(2, Player.Monsters.Count);
		}

		[Fact]
		public void PointDrawChecksTheMonsterStockFirst()
		{
			// 100 points would pay for the draw, but a stock limit of 1 is already filled by the
			// starting monster, so nothing is added.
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
			// The line-up must list three monsters, and each cell must be active in the hierarchy,
			// not just created.
			Assert.Equal(3, Object.FindObjectOfType<GachaLineUpWindowController>().Cells.Count);
			Assert.All(Object.FindObjectOfType<GachaLineUpWindowController>().Cells, c => Assert.True(c.gameObject.activeInHierarchy));
			Host.Execute("tap GachaLineUpWindowController.OnClose");
		}

		[Fact]
		public void DetailAndRatesOpenInTheWebView()
		{
			SignInToGacha();
			Panel(0).OnTapDetailButton();
			Host.Settle();
			// pages on the game's host are fetched with the user's token and handed to the web view as HTML
			var notice = Object.FindObjectOfType<UniWebView>();
			// baseUrl keeps the page's address while htmlString holds the page fetched for the web
			// view.
			Assert.EndsWith("notices/gacha/normal", notice.baseUrl);
			Assert.Contains("ノーマル10連召喚", notice.htmlString);
			Host.Execute("tap OverlayWebViewWindowController.OnClose");
			Panel(0).OnTapGachaRateButton();
			Host.Settle();
			var rates = Object.FindObjectOfType<UniWebView>();
			Assert.Contains("gachas/normal/lineUpRates/", rates.baseUrl);
			// 33.33% is one third, in line with the three monsters in the normal line-up.
			Assert.Contains("スライム 33.33%", rates.htmlString);
		}
	}
}
