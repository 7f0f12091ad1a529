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
		Player player;

		void ResumeQuest(string helper = null)
		{
			Engine.LoadScene("Boot");
			RunUntilScene("Title");
			new AccountService(new AccountDao(), new TutorialReportStatusDao(), new BackupAccountDao(), new UserMissionConfigDao()).CreateAccount("tester", () => { }, e => { });
			Host.Settle();
			lock (GameServerState.Lock) {
				player = GameServerState.Players[new AccountDao().LoadOrException().id];
				player.TutorialStatus = 99;
				player.QuestTransaction = new QuestTransactionState { Id = GameServerState.NextId(), QuestId = 10011,
					UserMonsterIds = player.Monsters.Select(m => m.Id).ToList(), ExpiryTime = DateTime.Now.AddHours(1),
					HelperUserMonsterId = GameServerState.Players.Values.FirstOrDefault(p => p.Nickname == helper)?.LeaderUserMonsterId ?? 0 };
			}
			new QuestStartRequestDao().Save(new QuestStartRequest { questId = 10011 });
			Host.Execute("tap TitleController.OnMouseDown");
			Host.Execute("tap YesButton");
			RunUntilScene("Battle", 60);
			Host.Settle();
		}

		void WinQuest(string helper = null)
		{
			ResumeQuest(helper);
			Host.Execute("tap BattleSystemGameSpeedController.OnMouseDown");
			Host.Execute("tap BattleSystemGameAutoController.OnMouseDown");
			RunUntilScene("BattleResult", 600);
			Host.Settle();
		}

		void SetStones(int freeStone)
		{
			lock (GameServerState.Lock) player.FreeStone = freeStone;
			UserDataManager.Instance.CurrentUser.wallet.freeStone = freeStone;
		}

		[Fact]
		public void AutoBattleWinsAndTheFinishGrantsTheQuestRewards()
		{
			WinQuest();
			Assert.Null(player.QuestTransaction);
			Assert.Equal(1, player.ClearedQuests[10011]);
			Assert.Equal(10300, player.Gold);
			Assert.Equal(2, player.Monsters.Count);
			Assert.Equal(2, new UserMonsterDao().SelectMonsters().Count);
			Assert.Equal(2, new BattleUserConfigDao().FindBattleUserConfigAreaByAreaId(1).Get().gameSpeed);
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
			Assert.True(monster.Skills[0].CanUse());
			var other = enemies[1].GetMonster().CurrentLifePoint;
			enemies[0].OnTapAsSelectingSkillTarget();
			Assert.True(Engine.RunUntil(() => enemies[0].GetMonster().CurrentLifePoint < enemies[0].GetMonster().MaxLifePoint, 10), "the tapped enemy not hit");
			Assert.False(monster.Skills[0].CanUse());
			Assert.Equal(other, enemies[1].GetMonster().CurrentLifePoint);
		}

		[Fact]
		public void GiveUpAbandonsTheQuest()
		{
			ResumeQuest();
			Host.Execute("tap BattleSystemController.OnGamePause");
			Host.Execute("tap BattleSystemSettingOverlayController.OnAbandonConfirm");
			Host.Execute("tap BattleSystemSettingOverlayController.OnAbandonCommit");
			RunUntilScene("QuestTop", 60);
			Assert.Null(player.QuestTransaction);
			Assert.False(new QuestTransactionDao().Exists());
		}

		[Fact]
		public void DefeatOffersAContinueForStonesAndAShortfallOpensPayment()
		{
			ResumeQuest();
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
			Host.Execute("tap BattleResultController.OnTouchOneMoreButton");
			RunUntilScene("BattleStory", 60);
			Host.Execute("tap BattleStoryStageController.Skip");
			RunUntilScene("QuestPreparation", 60);
		}

		[Fact]
		public void TheResultLeadsToAnotherQuest()
		{
			WinQuest();
			new StoryReadDao().Save(10011, "QuestEnd"); // the end story already read
			Host.Execute("tap BattleResultController.OnTouchOtherQuestButton");
			RunUntilScene("QuestTop", 60);
		}

		[Fact]
		public void TheResultSendsAFriendRequestToTheHelper()
		{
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

		[Fact]
		public void ADefeatWithoutContinueEndsTheQuest()
		{
			ResumeQuest();
			UnityEngine.Object.FindObjectOfType<PlayerTeamController>().GetPlayerTeam().LifePoint = 1;
			Assert.True(Engine.RunUntil(() => Host.Show().Contains("コンティニュー"), 120), "no continue offer");
			Host.Execute("tap NoButton");
			Host.Execute("wait 5");
			Host.Execute("tap BattleGameOverWindowController.OnMouseDown");
			RunUntilScene("QuestTop", 60);
			Assert.Null(player.QuestTransaction);
			Assert.False(player.ClearedQuests.ContainsKey(10011));
		}

		[Fact]
		public void ResultStepsThroughThenTheUnreadEndStoryThenHome()
		{
			WinQuest();
			Host.Execute("tap BattleResultController.OnTap");
			Assert.True(Engine.RunUntil(() => Host.Show().Contains("monsterNameValue: ハーピー"), 30), "no treasure monster");
			Host.Execute("tap nextStepButtons0");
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
