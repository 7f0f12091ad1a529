/*
 * Takes a date from DateTop through DateTalk to DateResult, checking the screen text, the server
 * Player's date points and love, and the stored DateFinishResult. Top must run first: it signs in
 * with monster 2 added, marks the date sub-tutorial finished, opens DateTop from the global menu
 * and returns its stage controller, whose OnDateExec starts dates.
 */
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Data.Dao;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DateTests : SignedInTest
	{
		DateTopStageController Top()
		{
			SignInToGacha(p => p.AddMonster(2));
			var dao = new SubTutorialStatusDao();
			var status = dao.LoadOrNew();
			status.finishedDate = true;
			dao.Save(status);
			Host.Execute("tap GlobalMenuController.OnDateButtonDown");
			RunUntilScene("DateTop");
			Host.Settle();
			return UnityEngine.Object.FindObjectOfType<DateTopStageController>();
		}

		// Story lines wait for a tap; the touch scene ends once taps fill its love gauge.
		void PlayTalk()
		{
			// Taps at most 60 times while DateTalk lasts, choosing the touch area whenever a
			// DateOsawariTouchController exists, then waits for DateResult.
			for (int i = 0; i < 60 && Engine.CurrentScene == "DateTalk"; i++) {
				Host.Execute(UnityEngine.Object.FindObjectOfType<DateOsawariTouchController>() != null ? "tap allSubTouchController" : "tap StoryPlayerController.PressedNext");
			}
			RunUntilScene("DateResult");
			Host.Settle();
		}

		[Fact]
		public void ChoosesAMonsterToDate()
		{
			var top = Top();
			Assert.Contains("monsterName: スライム", Host.Show());
			// Tapping the second cell switches the shown monster to ハーピー.
			top.listController.Cells[1].OnTap();
			Assert.Contains("monsterName: ハーピー", Host.Show());
		}

		[Fact]
		public void StartingADateSpendsAPointAndStoresTheResult()
		{
			Top().OnDateExec();
			RunUntilScene("DateTalk");
			// By the time DateTalk is reached, the server has already spent a point, leaving 2,
			// and raised love. The stored result's love level matches the server's.
			Assert.Equal(2, Player.DatePoint);
			Assert.True(Player.Monsters[0].LoveExp >= 100);
			Assert.Equal(Player.Monsters[0].LoveLevel, new DateFinishResultDao().Load().Get().afterUserMonster.currentLoveLevel.level);
		}

		[Fact]
		public void NoDatePointLeftIsRefused()
		{
			var top = Top();
			// Date points are emptied on the server after DateTop opened; the refusal keeps
			// DateTop on screen and leaves love at 0.
			Player.DatePoint = 0;
			top.OnDateExec();
			Host.Settle();
			Assert.Contains("デートポイントが足りません。", Host.Show());
			Assert.Equal("DateTop", Engine.CurrentScene);
			Assert.Equal(0, Player.Monsters[0].LoveExp);
		}

		[Fact]
		public void WatchesTheDateAndTouchSceneWhereTapsAndSwipesRaiseLove()
		{
			Top().OnDateExec();
			RunUntilScene("DateTalk");
			// Up to 20 story taps are made until the touch scene appears.
			for (int i = 0; i < 20 && UnityEngine.Object.FindObjectOfType<DateOsawariTouchController>() == null; i++) {
				Host.Execute("tap StoryPlayerController.PressedNext");
			}
			var osawari = UnityEngine.Object.FindObjectOfType<DateOsawariController>();
			Host.Execute("tap faceSubTouchController");
			osawari.touchController.bustSubTouchController.OnDrag(null);
			// One face tap plus one bust drag bring the love gauge to 1.5.
			Assert.Equal(1.5f, osawari.loveGauge.value);
			PlayTalk();
		}

		// the date that passes love level 1 is the scenario level 1 date, the one ScenarioAlbum's 初めてのデート replays
		[Fact]
		public void ALevelUpDatePlaysTheDateTheAlbumReplays()
		{
			Top().OnDateExec();
			RunUntilScene("DateTalk");
			Assert.Equal(1, new DateFinishResultDao().Load().Get().playScenarioLevel);
			PlayTalk();
		}

		[Fact]
		public void ResultShowsTheNewLoveLevelAndATapReturnsToDateTop()
		{
			Top().OnDateExec();
			RunUntilScene("DateTalk");
			PlayTalk();
			Host.Execute("wait 10");
			var show = Host.Show();
			Assert.Contains("loveLevelText: " + Player.Monsters[0].LoveLevel, show);
			Assert.Contains("afterLoveLevel: " + Player.Monsters[0].LoveLevel, show);
			Host.Execute("tap OKButton");
			Host.Execute("tap loveLevelText");
			RunUntilScene("DateTop");
		}
	}
}
