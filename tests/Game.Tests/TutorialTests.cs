using System.Linq;
using GameServer;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The tutorial chain. A limited-tap overlay passes its tap on to the button under it; no prefab wires those buttons
	// here, so a step taps the overlay and the button's handler (the handler first where the next step needs its result).
	public class TutorialTests : GameTest
	{
		Player Player;

		// An account at a tutorial step signs in through Title; GameStart asks about the background download (no).
		void SignIn(User.TutorialStatus step, System.Action<Player> setUp = null)
		{
			Load("Boot");
			RunUntilScene("Title");
			new AccountService(new AccountDao(), new TutorialReportStatusDao(), new BackupAccountDao(), new UserMissionConfigDao()).CreateAccount("tester", () => { }, e => { });
			Host.Settle();
			lock (GameServerState.Lock) {
				Player = GameServerState.Players.Values.OrderBy(p => p.Id).Last();
				Player.TutorialStatus = (int)step;
				setUp?.Invoke(Player);
			}
			Host.Execute("tap TitleController.OnMouseDown");
			RunUntilScene("GameStart", 60);
			Host.Execute("tap NoButton");
			Host.Settle();
		}

		static User.TutorialStatus Status()
		{
			return ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.tutorialStatus;
		}

		void Do(params string[] commands)
		{
			foreach (var c in commands) {
				Assert.Equal("", Host.Execute(c));
			}
			Host.Settle();
		}

		const string Next = "tap StoryPlayerController.PressedNext", Overlay = "tap LimitedTapOverlayController.OnTap";

		[Fact]
		public void ANewAccountPlaysTheOpeningStoryThenHeadsForTheFirstBattle()
		{
			SignIn(User.TutorialStatus.Story1);
			RunUntilScene("TutorialStory1");
			Assert.Contains("talk: ようこそ、魔界へ。", Host.Show());
			Do(Next);
			Assert.Contains("talk: 村はずれに魔物が出たようです。", Host.Show());
			Do(Next);
			RunUntilScene("Battle");
			Assert.Equal(User.TutorialStatus.Battle1, Status());
		}

		// GameStart sends the first battle to Battle with no quest chosen: it starts the tutorial area's quest itself.
		[Fact]
		public void TheFirstBattleStartsTheTutorialQuestThenItsResultLeadsToDateOne()
		{
			SignIn(User.TutorialStatus.Battle1);
			RunUntilScene("Battle");
			Host.Settle();
			Assert.Equal(1000011, Player.QuestTransaction.QuestId);
			Do("tap BattleSystemGameSpeedController.OnMouseDown", "tap BattleSystemGameAutoController.OnMouseDown");
			RunUntilScene("BattleResult", 600);
			for (int i = 0; i < 10 && Engine.CurrentScene == "BattleResult"; i++) {
				Do("tap BattleResultController.OnTap");
			}
			RunUntilScene("TutorialDate1");
			Assert.Equal(User.TutorialStatus.Date1, Status());
		}

		// the finish moves the server's step past the result: quit in Date 1, a relaunch resumes there, not at battle 1 again
		[Fact]
		public void ARelaunchAfterTheFirstBattleResumesAtDateOne()
		{
			SignIn(User.TutorialStatus.Battle1);
			RunUntilScene("Battle");
			Do("tap BattleSystemGameSpeedController.OnMouseDown", "tap BattleSystemGameAutoController.OnMouseDown");
			RunUntilScene("BattleResult", 600);
			Assert.Equal(User.TutorialStatus.Battle1, Status());
			Engine.Settle(30f, 0f);
			Engine.Reset();
			GameHost.Register();
			Load("Boot");
			RunUntilScene("Title");
			Host.Execute("tap TitleController.OnMouseDown");
			RunUntilScene("GameStart", 60);
			Do("tap NoButton");
			RunUntilScene("TutorialDate1");
			Assert.Equal(User.TutorialStatus.Date1, Status());
		}

		[Fact]
		public void DateOneStrokesTheGirlThenGoesHome()
		{
			SignIn(User.TutorialStatus.Date1);
			RunUntilScene("TutorialDate1");
			Assert.Contains("tellerName: 犬耳の女の子", Host.Show());
			Do(Next);
			for (int i = 0; i < 30 && Engine.CurrentScene == "TutorialDate1"; i++) {
				Do(Object.FindObjectOfType<DateOsawariTouchController>() != null ? "tap allSubTouchController" : Next);
			}
			RunUntilScene("Home");
			Assert.Equal(User.TutorialStatus.Home1, Status());
		}

		[Fact]
		public void HomeOneLeadsToTheFirstQuest()
		{
			SignIn(User.TutorialStatus.Home1);
			RunUntilScene("Home");
			Assert.Contains("talk: ここがホーム画面です。", Host.Show());
			Do(Next, "tap GlobalMenuController.OnQuestButtonDown", Overlay, Overlay, "tap SubCommandController.OnMainQuestButtonDown");
			RunUntilScene("QuestTop");
			Assert.Equal(User.TutorialStatus.Quest1, Status());
			Assert.Contains("talk: クエストではモン娘と一緒に戦います。", Host.Show());
		}

		[Fact]
		public void QuestOneStartsTheFirstQuestWithTheTeamThenHeadsForTheBattle()
		{
			SignIn(User.TutorialStatus.Quest1);
			RunUntilScene("QuestTop");
			Do(Next, "tap AreaCellController.OnTap", Overlay, Overlay);
			RunUntilScene("Battle");
			Assert.Equal(User.TutorialStatus.Battle2, Status());
			Assert.Equal(new[] { Player.Monsters[0].Id }, Player.QuestTransaction.UserMonsterIds);
			Assert.Equal(Player.Monsters[0].Id, new TeamOrgnaizationDao().FindByAreaIdAndLevel(1, 1).Get().details[0].userMonsterId);
		}

		[Fact]
		public void QuestTwoPicksTheQuestThenTheTeamTakesAHelperIntoTheBattle()
		{
			// a new account with no friends: the server lends its players to befriend for the tutorial
			SignIn(User.TutorialStatus.Quest2, p => {
				p.ClearedQuests[1000011] = 1;
				p.ClearedQuests[10011] = 1;
			});
			RunUntilScene("QuestTop");
			// the tutorial taps the first area itself (its button's handler: the area cell's)
			Do("tap AreaCellController.OnTap", Next, Overlay, "tap QuestCellController.OnTap");
			Assert.Equal(User.TutorialStatus.TeamOrganization1, Status());
			RunUntilScene("QuestPreparation");
			Assert.Contains("talk: クエストの前にチームを組みます。", Host.Show());
			Do(Next, Overlay, "tap QuestPreparationConfirmController.OnOsusumeExec", "tap OKButton", "tap QuestPreparationConfirmController.OnBattleExec");
			// the tap made the step Battle3; the quest start's answer then renews the user with the server's step, the third battle
			Assert.Equal(GameServerState.Players.Values.First(x => x.Nickname == "ルゥ").LeaderUserMonsterId, Player.QuestTransaction.HelperUserMonsterId);
			Assert.Equal(User.TutorialStatus.Battle3, Status());
			// the quest's opening story first where its scenario is downloaded
			Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "Battle" || Engine.CurrentScene == "BattleStory", 60));
		}

		[Fact]
		public void HomeTwoShowsTheOptionsThenTheGachaExplainsStonesAndLeadsToTheFreePick()
		{
			SignIn(User.TutorialStatus.Home2);
			RunUntilScene("Home");
			Assert.Contains("talk: おかえりなさい。", Host.Show());
			Do(Next, Overlay, Next, Next, Overlay, "tap GlobalMenuController.OnGachaButtonDown");
			Assert.Equal(User.TutorialStatus.Gacha1, Status());
			RunUntilScene("Gacha");
			Assert.Contains("talk: ガチャでは魔鉱石を使って仲間を呼べます。", Host.Show());
			// the magic stone comes up with the talk's tagged line; a tap on it closes the explanation
			Do(Next, Overlay);
			RunUntilScene("TutorialMonsterSelect1");
			Assert.Equal(User.TutorialStatus.MonsterSelect1, Status());
		}

		[Fact]
		public void PicksOneFreeMonsterThenGoesToTheMonsterList()
		{
			SignIn(User.TutorialStatus.MonsterSelect1);
			RunUntilScene("TutorialMonsterSelect1");
			Do(Next, "tap AlbumMonsterCellController.OnCellTap 2", "tap TutorialMonsterSelect1Controller.OnEnterButtonTap", "tap OKButton");
			Assert.Contains("monsterNameValue: ドライアド", Host.Show());
			Assert.Equal(new long[] { 1, 3 }, Player.Monsters.Select(m => m.MonsterId));
			Do("tap nextStepButtons0");
			Assert.Contains("talk: 新しい仲間が加わりました。", Host.Show());
			Do(Next, "wait 2", "tap GlobalMenuController.OnMonsterButtonDown", Overlay, Overlay, "tap SubCommandController.OnMonsterListButtonDown");
			Assert.Equal(User.TutorialStatus.MonsterList1, Status());
			RunUntilScene("MonsterList");
		}

		[Fact]
		public void ALongTapInTheFreePickShowsTheMonstersDetail()
		{
			SignIn(User.TutorialStatus.MonsterSelect1);
			RunUntilScene("TutorialMonsterSelect1");
			Do(Next, "tap AlbumMonsterCellController.OnCellLongTap 2");
			Assert.Contains("monsterNameValue: ドライアド", Host.Show());
			Do("tap UserMonsterDetailWindowController.OnCloseButton");
			Assert.DoesNotContain("monsterNameValue", Host.Show());
		}

		// By then the tutorial's battles have brought treasure monsters: the list waits for four.
		[Fact]
		public void TheMonsterListTutorialSetsTheNewestMonsterAsLeaderThenFinishesTheTutorial()
		{
			SignIn(User.TutorialStatus.MonsterList1, p => { p.AddMonster(2); p.AddMonster(2); p.AddMonster(3); });
			RunUntilScene("MonsterList");
			Do(Next, Overlay);
			var newest = Object.FindObjectsOfType<UserMonsterCellController>().Where(c => c.WrappedUserMonster != null).OrderBy(c => c.WrappedUserMonster.UserMonster.id).Last();
			newest.OnTap();
			Host.Settle();
			Assert.Contains("monsterNameValue: ドライアド", Host.Show());
			Do(Next, Overlay, "tap UserMonsterDetailWindowController.OnCloseButton", Next, Overlay, "tap MonsterCatalogController.OnChangeSelectLeaderMonsterMode", Overlay);
			newest.OnTap();
			Do(Overlay, "tap MonsterCatalogSelectLeaderController.OnSettingExec");
			Assert.Equal(Player.Monsters.Last().Id, Player.LeaderUserMonsterId);
			Assert.Contains("talk: これでチュートリアルはおしまいです。", Host.Show());
			Do(Next);
			RunUntilScene("Home");
			Assert.Equal(99, Player.TutorialStatus);
			Assert.Equal(User.TutorialStatus.Clear, Status());
		}
	}

	// A screen's first visit plays its sub-tutorial once.
	public class SubTutorialTests : SignedInTest
	{
		[Fact]
		public void TheFirstVisitToTheMissionsExplainsThemOnce()
		{
			SignIn();
			Host.Execute("tap GlobalMenuController.OnMissionButtonDown");
			RunUntilScene("Mission");
			Host.Settle();
			Assert.Contains("talk: ミッションを達成すると報酬がもらえます。", Host.Show());
			Host.Execute("tap StoryPlayerController.PressedNext");
			Host.Settle();
			Assert.True(new SubTutorialStatusDao().LoadOrNew().finishedMission);
			Load("Mission");
			Assert.DoesNotContain("ミッションを達成すると", Host.Show());
		}

		// The skill-heart explanation waits for the first skill heart owned (a quest's treasure).
		[Fact]
		public void TheDateScreenExplainsSkillHeartsOnceOneIsOwned()
		{
			SignIn(p => p.AddMonster(5));
			new SubTutorialStatusDao().Save(new SubTutorialStatus { finishedDate = true });
			Load("DateTop");
			Assert.Contains("talk: スキルハートでスキルを強くできます。", Host.Show());
		}
	}
}
