/*
 * Plays quests in Battle and checks what a finish, a defeat, a give-up and the result screen
 * change, both on the server's Player record and in the client's DAOs and UserDataManager. Every
 * test runs ResumeQuest first: it creates the account, plants an open quest transaction on the
 * server player, stores the start request and accepts Title's resume offer. WinQuest then taps the
 * speed and auto buttons and waits for BattleResult. The player field and SetStones work only
 * after ResumeQuest has run.
 */
using System;
using System.Linq;
using GameServer;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// A player past the tutorial whose start of quest 10011 reached the server but not back (the start request still stored,
	// as QuestPreparation stores it before sending): Title offers to resume the quest and loads Battle.
	public class BattleTests : GameTest
	{
		/// <summary>
		/// The server record of the signed-in account, set by ResumeQuest and read by the
		/// assertions; it is null until then.
		/// </summary>
		Player player;

		/// <summary>
		/// With no helper nickname, FirstOrDefault gives null and HelperUserMonsterId falls back to
		/// 0. A given nickname lends that player's leader monster. setUp runs last inside the lock,
		/// so it can override any default, as the ルゥ test does with TutorialStatus.
		/// </summary>
		void ResumeQuest(string helper = null, long questId = 10011, Action<Player> setUp = null)
		{
			Engine.LoadScene("Boot");
			RunUntilScene("Title");
			new AccountService(new AccountDao(), new TutorialReportStatusDao(), new BackupAccountDao(), new UserMissionConfigDao()).CreateAccount("tester", () => { }, e => { });
			Host.Settle();
			// Server state is changed under GameServerState.Lock, the same lock SetStones takes.
			// The transaction lists the whole team and expires an hour from now.
			lock (GameServerState.Lock) {
				player = GameServerState.Players[new AccountDao().LoadOrException().id];
				player.TutorialStatus = 99;
				player.QuestTransaction = new QuestTransactionState { Id = GameServerState.NextId(), QuestId = questId,
					UserMonsterIds = player.Monsters.Select(m => m.Id).ToList(), ExpiryTime = DateTime.Now.AddHours(1),
					HelperUserMonsterId = GameServerState.Players.Values.FirstOrDefault(p => p.Nickname == helper)?.LeaderUserMonsterId ?? 0 };
				setUp?.Invoke(player);
			}
			new QuestStartRequestDao().Save(new QuestStartRequest { questId = questId });
			Host.Execute("tap TitleController.OnMouseDown");
			Host.Execute("tap YesButton");
			RunUntilScene("Battle", 60);
			Host.Settle();
		}

		void WinQuest(string helper = null, long questId = 10011, Action<Player> setUp = null)
		{
			ResumeQuest(helper, questId, setUp);
			// This single speed tap is why the finish test finds gameSpeed 2 stored for area 1.
			Host.Execute("tap BattleSystemGameSpeedController.OnMouseDown");
			Host.Execute("tap BattleSystemGameAutoController.OnMouseDown");
			RunUntilScene("BattleResult", 600);
			Host.Settle();
		}

		/// <summary>
		/// Sets the stones both on the server player and in the client's wallet, so the continue
		/// offer and the server agree. It must follow ResumeQuest, because player is null before
		/// it.
		/// </summary>
		void SetStones(int freeStone)
		{
			lock (GameServerState.Lock) player.FreeStone = freeStone;
			UserDataManager.Instance.CurrentUser.wallet.freeStone = freeStone;
		}

		[Fact]
		public void AutoBattleWinsAndTheFinishGrantsTheQuestRewards()
		{
			// A finish clears the transaction, counts one clear and adds the treasure monster,
			// giving two monsters on both server and client. The area key count becomes 1.
			WinQuest();
			Assert.Null(player.QuestTransaction);
			Assert.Equal(1, player.ClearedQuests[10011]);
			Assert.Equal(10300, player.Gold);
			Assert.Equal(2, player.Monsters.Count);
			Assert.Equal(2, new UserMonsterDao().SelectMonsters().Count);
			Assert.Equal(2, new BattleUserConfigDao().FindBattleUserConfigAreaByAreaId(1).Get().gameSpeed);
			Assert.Equal(1, new UserAreaKeyDao().SelectByKeyId(1).Get().count);
		}

		[Fact]
		public void ATappedMonsterFiresItsReadySkillAtTheEnemyTappedAsItsTarget()
		{
			ResumeQuest();
			var enemies = UnityEngine.Object.FindObjectsOfType<EnemyMonsterController>();
			// normal attacks go to the second enemy; the skill's target is the first
			Host.Execute("tap EnemyMonsterController.OnTap 2");
			var monster = UnityEngine.Object.FindObjectOfType<PlayerTeamController>().GetPlayerTeam().GetMonsters()[0];
			Assert.True(Engine.RunUntil(() => monster.Skills[0].CanUse(), 120), "skill never ready");
			Host.Execute("tap PlayerMonsterController.OnTap");
			Host.Execute("tap PlayerAllSkillController.OnSkill1");
			// Choosing the skill only arms it: the skill stays usable until a target is picked.
			Assert.True(monster.Skills[0].CanUse());
			var other = enemies[1].GetMonster().CurrentLifePoint;
			// The target is picked by calling OnTapAsSelectingSkillTarget directly. The other
			// enemy's life point, sampled just before, must not change, and the skill must now be
			// spent.
			enemies[0].OnTapAsSelectingSkillTarget();
			Assert.True(Engine.RunUntil(() => enemies[0].GetMonster().CurrentLifePoint < enemies[0].GetMonster().MaxLifePoint, 10), "the tapped enemy not hit");
			Assert.False(monster.Skills[0].CanUse());
			Assert.Equal(other, enemies[1].GetMonster().CurrentLifePoint);
		}

		[Fact]
		public void GiveUpAbandonsTheQuest()
		{
			ResumeQuest();
			// Pause, confirm and commit abandon the quest: QuestTop loads, and the transaction is
			// gone from both the server and QuestTransactionDao.
			Host.Execute("tap BattleSystemController.OnGamePause");
			Host.Execute("tap BattleSystemSettingOverlayController.OnAbandonConfirm");
			Host.Execute("tap BattleSystemSettingOverlayController.OnAbandonCommit");
			RunUntilScene("QuestTop", 60);
			Assert.Null(player.QuestTransaction);
			Assert.False(new QuestTransactionDao().Exists());
		}

		// the pause overlay, closed by its button or by the back key, takes its back-key actions with it
		[Fact]
		public void ClosingThePauseOverlayLeavesTheBackKeyStackAsItWas()
		{
			ResumeQuest();
			AndroidBackKeyManager.Instance.SetApplicationExitAction(); // as Home leaves it on the way to a quest
			// The baseline is taken after SetApplicationExitAction. Closing by button and closing
			// by the host's back command must each return the stack to it.
			var count = AndroidBackKeyManager.Instance.BackKeyActionCount;
			Host.Execute("tap BattleSystemController.OnGamePause");
			Host.Execute("tap BattleSystemSettingOverlayController.OnClose");
			Assert.Equal(count, AndroidBackKeyManager.Instance.BackKeyActionCount);
			Host.Execute("tap BattleSystemController.OnGamePause");
			Host.Execute("back");
			Assert.Equal(count, AndroidBackKeyManager.Instance.BackKeyActionCount);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<BattleSystemSettingOverlayController>());
		}

		[Fact]
		public void DefeatOffersAContinueForStonesAndAShortfallOpensPayment()
		{
			ResumeQuest();
			// A life point of 1 with no stones forces a defeat and a continue with a shortfall, so
			// Yes opens payment's age check. Five stones granted while payment is open let the
			// second Yes continue: the stones drop from 5 to 0, the team lives and the transaction
			// stays open.
			SetStones(0);
			var team = UnityEngine.Object.FindObjectOfType<PlayerTeamController>().GetPlayerTeam();
			team.LifePoint = 1;
			Assert.True(Engine.RunUntil(() => Host.Show().Contains("コンティニュー"), 120), "no continue offer");
			Host.Execute("tap YesButton");
			Assert.Contains("あなたの年齢確認", Host.Show());
			Host.Execute("tap PaymentAgeConfirmController.OnTap20toXX");
			SetStones(5);
			Host.Execute("tap PaymentWindowController.OnClose");
			Host.Execute("tap YesButton");
			Host.Settle();
			Assert.Equal(0, player.FreeStone);
			Assert.NotNull(player.QuestTransaction);
			Assert.True(team.IsAlive());
		}

		[Fact]
		public void TheResultOffersTheSameQuestAgainAfterTheEndStory()
		{
			WinQuest();
			// One more plays the quest's unread end story first, then goes to QuestPreparation.
			Host.Execute("tap BattleResultController.OnTouchOneMoreButton");
			RunUntilScene("BattleStory", 60);
			Host.Execute("tap BattleStoryStageController.Skip");
			RunUntilScene("QuestPreparation", 60);
		}

		[Fact]
		public void TheResultLeadsToAnotherQuest()
		{
			WinQuest();
			// Because QuestEnd is marked read, the other-quest button goes straight to QuestTop
			// with no story in between.
			new StoryReadDao().Save(10011, "QuestEnd"); // the end story already read
			Host.Execute("tap BattleResultController.OnTouchOtherQuestButton");
			RunUntilScene("QuestTop", 60);
		}

		[Fact]
		public void TheResultSendsAFriendRequestToTheHelper()
		{
			// The result steps past the treasure monster ハーピー to a friend request for the helper
			// ミア. Accepting it stores a server petition from this player to ミア.
			WinQuest("ミア");
			Host.Execute("tap BattleResultController.OnTap");
			Assert.True(Engine.RunUntil(() => Host.Show().Contains("monsterNameValue: ハーピー"), 30), "no treasure monster");
			Host.Execute("tap nextStepButtons0");
			Assert.True(Engine.RunUntil(() => Host.Show().Contains("ミア"), 60), "no friend request offered");
			Host.Execute("tap YesButton");
			Host.Settle();
			Assert.Contains("申請しました", Host.Show());
			Assert.Contains(GameServerState.Petitions, x => x.FromId == player.Id && GameServerState.Players[x.ToId].Nickname == "ミア");
		}

		// a helper not yet a friend brings giveGachaPointForOther (its cell's +5)
		[Fact]
		public void TheHelpersGachaPointsArriveAtTheFinish()
		{
			// The 5 points arrive both on the server player and in the client's user data.
			WinQuest("ミア");
			Assert.Equal(5, player.GachaPoint);
			Assert.Equal(5, UserDataManager.Instance.CurrentUser.gachaPoint);
		}

		// before the tutorial's end the helper is listed as a friend (its cell's +10, quest 2's helper step) and brings as much
		[Fact]
		public void TheTutorialsHelperBringsThePointsItsCellShowed()
		{
			WinQuest("ルゥ", 10011, p => p.TutorialStatus = (int)User.TutorialStatus.Battle3);
			Assert.Equal(10, player.GachaPoint);
		}

		// the third clear of 村はずれの沼 completes its mission クエストを3回クリア: the result shows it, its reward (5 stones) arrives
		[Fact]
		public void TheClearThatCompletesAQuestMissionShowsItAndGrantsItsReward()
		{
			// Quest 10012 has already been cleared twice, so this is the third clear. The 55
			// stones are the 5-stone reward on top of the new account's 50; the castle test's 60
			// (50 + 10) implies the same starting balance.
			WinQuest(null, 10012, p => p.ClearedQuests[10012] = 2);
			Assert.Equal(55, player.FreeStone);
			Assert.True(new QuestDao().FindById(10012).Get().missions[0].isCompleted);
			// Taps through the result at most 10 times until the mission header shows, so a
			// missing screen fails at the assert below instead of looping.
			for (int i = 0; i < 10 && !Host.Show().Contains("headerTitle: ミッション達成"); i++) {
				Host.Execute("tap BattleResultController.OnTap");
				Host.Execute("tap nextStepButtons0");
			}
			Assert.Contains("nameText: クエストを3回クリア", Host.Show());
		}

		// the first floor's normal quest ends the normal level's floors (the second already cleared): its treasure, 10 stones
		[Fact]
		public void ACastleFloorThatCompletesItsLevelGrantsTheTreasureAndLeadsBackToTheCastle()
		{
			// Both floors get a castle run with the whole team, and 900021 counts one clear, so
			// clearing 900011 finishes the level. Gold ends at 10500, 200 more than quest 10011
			// leaves, and the other-quest button leads to CastleQuestTop.
			WinQuest(null, 900011, p => {
				foreach (var q in new long[] { 900011, 900021 }) {
					p.CastleRuns[q] = (DateTime.Now, p.Monsters.Select(m => m.Id).ToList());
				}
				p.ClearedQuests[900021] = 1;
			});
			Assert.Equal(60, player.FreeStone);
			Assert.Equal(60, UserDataManager.Instance.CurrentUser.wallet.freeStone);
			Assert.Equal(10500, player.Gold);
			Host.Execute("tap BattleResultController.OnTouchOtherQuestButton");
			RunUntilScene("CastleQuestTop", 60);
		}

		// a new account's team can't win 嵐の岬: defeat offers the continue, and short of stones the payment window
		[Fact]
		public void AWeakTeamLosesTheStrongQuestAndIsOfferedTheContinue()
		{
			// The strong quest 30012, played on auto with no stones, is lost within 300. Yes then
			// opens the age check while the transaction stays open.
			ResumeQuest(null, 30012);
			SetStones(0);
			Host.Execute("tap BattleSystemGameSpeedController.OnMouseDown");
			Host.Execute("tap BattleSystemGameAutoController.OnMouseDown");
			Assert.True(Engine.RunUntil(() => Host.Show().Contains("コンティニュー"), 300), "no continue offer");
			Host.Execute("tap YesButton");
			Assert.Contains("あなたの年齢確認", Host.Show());
			Assert.NotNull(player.QuestTransaction);
		}

		[Fact]
		public void ADefeatWithoutContinueEndsTheQuest()
		{
			ResumeQuest();
			UnityEngine.Object.FindObjectOfType<PlayerTeamController>().GetPlayerTeam().LifePoint = 1;
			Assert.True(Engine.RunUntil(() => Host.Show().Contains("コンティニュー"), 120), "no continue offer");
			// Declining the continue and tapping the game-over window end the quest: the
			// transaction is cleared, and 10011 gets no clear count.
			Host.Execute("tap NoButton");
			Host.Execute("wait 5");
			Host.Execute("tap BattleGameOverWindowController.OnMouseDown");
			RunUntilScene("QuestTop", 60);
			Assert.Null(player.QuestTransaction);
			Assert.False(player.ClearedQuests.ContainsKey(10011));
		}

		// the result skipped before its experience step still shows the experience gained and the user's level
		[Fact]
		public void AResultSkippedBeforeTheExperienceStepShowsTheGainAndTheLevel()
		{
			ResumeQuest();
			// Experience is sampled before the win so the gain can be compared. The skipped screen
			// must still show the server's delta and the client's current level.
			var exp = player.Exp;
			Host.Execute("tap BattleSystemGameSpeedController.OnMouseDown");
			Host.Execute("tap BattleSystemGameAutoController.OnMouseDown");
			RunUntilScene("BattleResult", 600);
			var result = UnityEngine.Object.FindObjectOfType<Selririx.Moefan.Controllers.BattleResult.BattleUserResultController>();
			result.SkipAllAnimation();
			Host.Settle();
			Assert.Equal(player.Exp - exp, result.lootExpAmount.Num);
			Assert.Equal(UserDataManager.Instance.CurrentUser.currentLevel.level.ToString(), result.levelText.text);
		}

		[Fact]
		public void ResultStepsThroughThenTheUnreadEndStoryThenHome()
		{
			WinQuest();
			Host.Execute("tap BattleResultController.OnTap");
			Assert.True(Engine.RunUntil(() => Host.Show().Contains("monsterNameValue: ハーピー"), 30), "no treasure monster");
			Host.Execute("tap nextStepButtons0");
			// Five tap-and-wait rounds step through the result to the Lv.2 screen. The home button
			// then plays the unread end story before Home, with its title and two talks.
			for (int i = 0; i < 5; i++) {
				Host.Execute("tap BattleResultController.OnTap");
				Host.Execute("wait 3");
			}
			Assert.Contains("Lv.2", Host.Show());
			Host.Execute("tap BattleResultController.OnTouchHomeButton");
			RunUntilScene("BattleStory", 60);
			Assert.True(Engine.RunUntil(() => Host.Show().Contains("村はずれ"), 10), "no story title");
			Assert.True(Engine.RunUntil(() => Host.Show().Contains("やったね!"), 30), "no story talk");
			Host.Execute("tap StoryPlayerController.PressedNext");
			Assert.True(Engine.RunUntil(() => Host.Show().Contains("また行こうね。"), 10), "no next talk");
			Host.Execute("tap BattleStoryStageController.Skip");
			RunUntilScene("Home", 60);
		}
	}
}
