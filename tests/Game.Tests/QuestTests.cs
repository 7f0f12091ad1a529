/*
 * Walks the quest and castle quest screens as a player would, starting from Home's sub-menu. Open
 * signs in with an optional server-side setUp, loads Home, taps the chosen sub-menu button and
 * waits for the target scene. Tap and the area and quest pickers each settle after acting, so the
 * next Show sees the result. The tests cover area and difficulty switching, quest point recovery,
 * helpers and party, the castle windows and the back key. They then check the server Player,
 * memory storage and local DAOs.
 */
using System;
using System.Linq;
using GameServer;
using Selririx.Moefan.Controllers.CastleQuest;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Controllers.Quest;
using Selririx.Moefan.Controllers.QuestPreparation;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.Swipe;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class QuestTests : SignedInTest
	{
		// from Home's quest sub-menu, as a player goes
		void Open(Action<Player> setUp = null, string button = "MainQuest", string scene = "QuestTop")
		{
			SignInToGacha(setUp);
			Load("Home");
			Tap("SubCommandController.On" + button + "ButtonDown");
			RunUntilScene(scene);
			Host.Settle();
		}

		void Tap(string what)
		{
			Host.Execute("tap " + what);
			Host.Settle();
		}

		void OpenArea(string name)
		{
			// First throws if no loaded area cell has that name, which fails the test at the
			// missing area.
			UnityEngine.Object.FindObjectsOfType<AreaCellController>().First(c => c.area.name == name).OnTap();
			Host.Settle();
		}

		void ChooseQuest(string name)
		{
			UnityEngine.Object.FindObjectsOfType<QuestCellController>().First(c => c.quest.name == name).OnTap();
			Host.Settle();
		}

		[Fact]
		public void SwitchesAreasPicksADifficultyAndChoosesAQuest()
		{
			Open();
			Assert.Contains("水辺の村", Host.Show());
			Tap("QuestTopController.OnSpecialAreaButton");
			Assert.Contains("常夏の島", Host.Show());
			Assert.DoesNotContain("水辺の村", Host.Show());
			Tap("QuestTopController.OnMainAreaButton");
			OpenArea("水辺の村");
			Assert.Contains("村はずれ", Host.Show());
			Tap("QuestTopController.OnHardQuestButton");
			Assert.Contains("村はずれの沼", Host.Show());
			Tap("QuestTopController.OnNormalQuestButton");
			ChooseQuest("村はずれ");
			RunUntilScene("QuestPreparation");
			// QuestPreparation takes the tapped quest from memory storage under SelectedQuest.
			Assert.Equal(10011, MemoryStorageManager.Instance.Load<Selririx.Moefan.Models.Entities.Quest>(MemoryStorageManager.StorageKey.SelectedQuest).Get().id);
		}

		// quest data synced on an earlier day, in the same clock hour, is fetched again
		[Fact]
		public void QuestDataSyncedADayAgoIsFetchedAgain()
		{
			Open();
			// Moving the stamp back exactly one day keeps the same clock hour, so only the change
			// of date can cause the fetch, after which today's date is stored.
			MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.QuestUpdated, DateTime.Now.AddDays(-1));
			Load("Home");
			Tap("SubCommandController.OnMainQuestButtonDown");
			RunUntilScene("QuestTop");
			Host.Settle();
			Assert.Equal(DateTime.Now.Date, MemoryStorageManager.Instance.Load<DateTime>(MemoryStorageManager.StorageKey.QuestUpdated).Get().Date);
		}

		[Fact]
		public void PressingAQuestShowsItsMissions()
		{
			Open();
			OpenArea("水辺の村");
			Tap("QuestTopController.OnHardQuestButton");
			var cell = UnityEngine.Object.FindObjectsOfType<QuestCellController>().First(c => c.quest.name == "村はずれの沼");
			// Holding a quest shows its missions with progress (0/3), and releasing it hides them
			// again.
			cell.OnPress();
			Host.Settle();
			Assert.Contains("クエストを3回クリア(0/3)", Host.Show());
			cell.OnPressExit();
			Host.Settle();
			Assert.DoesNotContain("クエストを3回クリア", Host.Show());
		}

		[Fact]
		public void AQuestWithMissionsShowsThemBeforeItsBattle()
		{
			Open();
			OpenArea("水辺の村");
			Tap("QuestTopController.OnHardQuestButton");
			ChooseQuest("村はずれの沼");
			RunUntilScene("QuestPreparation");
			Assert.Contains("description: クエストを3回クリア(0/3)", Host.Show());
			Tap("QuestPreparationConfirmController.OnOsusumeExec");
			Tap("OKButton");
			Tap("QuestPreparationConfirmController.OnBattleExec");
			RunUntilScene("Battle", 60);
		}

		[Fact]
		public void ReturnGoesFromTheQuestListToTheAreaListThenHome()
		{
			Open();
			OpenArea("水辺の村");
			Assert.Contains("村はずれ", Host.Show());
			// The first return leaves the quest list for the area list, where another area's name
			// shows; the second return goes Home.
			Tap("returnButton");
			Assert.Contains("月影の洞窟", Host.Show());
			Tap("returnButton");
			RunUntilScene("Home");
		}

		[Fact]
		public void UnlocksALockedAreaWithAKey()
		{
			Open();
			OpenArea("月影の洞窟");
			// Yes spends the key: AreaKeys[1] drops to 0, and AreaUnlocks[2] is set to a time in
			// the future.
			Tap("YesButton");
			Assert.Contains("洞窟の奥", Host.Show());
			Assert.Equal(0, Player.AreaKeys[1]);
			Assert.True(Player.AreaUnlocks[2] > DateTime.Now);
		}

		[Fact]
		public void RecoversQuestPointsWithStonesBeforeTheQuest()
		{
			// With 1 quest point and 7 stones, the recovery costs 5 stones, leaving 2, and refills
			// quest points to 20.
			Open(p => { p.QuestPoint = 1; p.FreeStone = 7; });
			OpenArea("水辺の村");
			ChooseQuest("村はずれ");
			Assert.Contains("必要魔鉱石：5", Host.Show());
			Tap("YesButton");
			Assert.Contains("回復しました", Host.Show());
			Assert.Equal(20, Player.QuestPoint);
			Assert.Equal(2, Player.FreeStone);
			Tap("OKButton");
			RunUntilScene("QuestPreparation");
		}

		[Fact]
		public void AStoneShortfallOffersThePaymentWindow()
		{
			// With 0 stones, the shortage prompt's Yes leads toward payment; quest points stay at
			// 1 and the scene stays QuestTop.
			Open(p => { p.QuestPoint = 1; p.FreeStone = 0; });
			OpenArea("水辺の村");
			ChooseQuest("村はずれ");
			Tap("YesButton");
			Assert.Contains("魔鉱石が足りません。", Host.Show());
			Tap("YesButton");
			Assert.Equal(1, Player.QuestPoint);
			Assert.Equal("QuestTop", Engine.CurrentScene);
		}

		// after a defeat the continue question holds the back key (QuestPreparation's return lies below) until a button
		// answers it: No, the game over, then back on QuestTop goes from the quest list to the areas
		[Fact]
		public void TheContinueQuestionHoldsTheBackKeyUntilAnswered()
		{
			Open();
			Tap("QuestTopController.OnSpecialAreaButton");
			OpenArea("常夏の島");
			ChooseQuest("嵐の岬");
			Tap("QuestPreparationConfirmController.OnOsusumeExec");
			Tap("OKButton");
			Tap("QuestPreparationConfirmController.OnBattleExec");
			// RunUntil polls until the continue offer shows or the limit of 300 runs out, and the
			// message names the failure.
			Assert.True(Engine.RunUntil(() => Host.Show().Contains("コンティニュー"), 300), "no continue offer");
			Host.Execute("back");
			Assert.Contains("コンティニュー", Host.Show());
			// The back key did not leave Battle, so it was held by the open question.
			Assert.Equal("Battle", Engine.CurrentScene);
			Tap("NoButton");
			Tap("BattleGameOverWindowController.OnMouseDown");
			RunUntilScene("QuestTop", 60);
			Host.Execute("back");
			Assert.Contains("subTitle: 魔界の選択", Host.Show());
		}

		[Fact]
		public void AFullMonsterBoxStopsTheQuest()
		{
			// A capacity of 1 makes the box full, so choosing a quest opens the over-stock window
			// and the scene does not change.
			Open(p => p.MaxMonsterStockCount = 1);
			OpenArea("水辺の村");
			ChooseQuest("村はずれ");
			Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<OverMaxMonsterStockWindowController>());
			Assert.Equal("QuestTop", Engine.CurrentScene);
		}

		[Fact]
		public void TheCastleIsLockedBelowItsLevel()
		{
			Open(null, "CastleQuest", "CastleQuestTop");
			// Without the extra exp the account is below the castle's rank, so a lock notice shows
			// and OK goes Home.
			Assert.Contains("魔王ランク3以上で解放されます", Host.Show());
			Tap("OKButton");
			RunUntilScene("Home");
		}

		[Fact]
		public void ShowsTheCastleItsTreasuresRankingAndARankedParty()
		{
			Open(p => {
				// 300 exp is the value these castle tests use to unlock the castle.
				p.Exp = 300;
				var mia = GameServerState.Players.Values.First(x => x.Nickname == "ミア");
				foreach (var q in new long[] { 900011, 900021 }) {
					// Giving another seeded player clears and castle runs on both quests puts that
					// player in the castle ranking.
					mia.ClearedQuests[q] = 1;
					mia.CastleRuns[q] = (DateTime.Now, mia.Monsters.Select(m => m.Id).ToList());
				}
			}, "CastleQuest", "CastleQuestTop");
			Assert.Contains("魔王城が解放されました。", Host.Show());
			Tap("OKButton");
			Tap("CastleQuestTopController.OnTapTreasureDetail");
			Assert.Contains("ハードを踏破", Host.Show());
			Tap("CastleQuestTreasureDetailWindowController.OnClose");
			Tap("CastleQuestTopController.OnTapRankingDetail");
			Assert.Contains("ミア", Host.Show());
			Tap("CastleQuestRankingDetailController.OnClick");
			Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<CastleQuestCompletedMemberWindowController>());
			Tap("CastleQuestCompletedMemberWindowController.OnOk");
			Tap("CastleQuestRankingDetailWindowController.OnClose");
			Tap("CastleQuestTopController.OnTapReturnButton");
			RunUntilScene("Home");
		}

		// the back key closes each castle window with its own back-key action only: the next back leaves the castle
		[Fact]
		public void TheBackKeyClosesTheCastleWindowsThenLeavesTheCastle()
		{
			Open(p => p.Exp = 300, "CastleQuest", "CastleQuestTop");
			Tap("OKButton");
			// Each window adds one back-key action and the back key removes it, so the count
			// returns to its start before the next window opens.
			var count = AndroidBackKeyManager.Instance.BackKeyActionCount;
			foreach (var window in new[] { "TreasureDetail", "RankingDetail", "DifficultySelect" }) {
				Tap("CastleQuestTopController.OnTap" + window);
				Assert.Equal(count + 1, AndroidBackKeyManager.Instance.BackKeyActionCount);
				Host.Execute("back");
				Assert.Equal(count, AndroidBackKeyManager.Instance.BackKeyActionCount);
			}
			Host.Execute("back");
			RunUntilScene("Home");
		}

		// the swiper lays out the floors (2F, 1F) around the one ready, 1F
		[Fact]
		public void TheCastleSwiperHoldsItsFloors()
		{
			Open(p => p.Exp = 300, "CastleQuest", "CastleQuestTop");
			// Waits before OK, then taps the ready floor's first quest, so the swiper has laid out
			// both floors before they are read.
			Host.Execute("wait 1");
			Tap("OKButton");
			// a tap on the ready floor's first quest: the swiper has laid out both floors by then, that one centred
			Tap("questButtonControllers0");
			var floors = UnityEngine.Object.FindObjectsOfType<CastleQuestPanelController>().Select(c => c.GetComponent<SwiperCell>().SmoothDiff);
			// SmoothDiff is 0 for the centred floor and 1 for the other, whatever order
			// FindObjectsOfType returns, which is why the values are sorted.
			Assert.Equal(new[] { 0f, 1f }, floors.OrderBy(d => d));
		}

		[Fact]
		public void PicksTheCastleDifficultyAndChallengesAFloor()
		{
			Open(p => p.Exp = 300, "CastleQuest", "CastleQuestTop");
			Tap("OKButton");
			Tap("CastleQuestTopController.OnTapDifficultySelect");
			Tap("CastleQuestDifficultySelectWindowController.OnTapHard");
			// the game keeps the normal panels (2F, 1F) and adds the hard ones after them, floors now reversed (1F, 2F):
			// the third button is the first floor's hard quest, the one ready
			Tap("CastleQuestButtonController.OnClick 3");
			// The confirm window shows the floor's cost of 8 before submitting.
			Assert.Contains("【消費魔力: 8】", Host.Show());
			Tap("CastleQuestExecuteConfirmWindowController.OnTapSubmit");
			RunUntilScene("QuestPreparation");
			// The selected quest has level 2 for hard, and a castle is also stored, so preparation
			// sees a castle quest and returns to CastleQuestTop.
			Assert.Equal(2, MemoryStorageManager.Instance.Load<Selririx.Moefan.Models.Entities.Quest>(MemoryStorageManager.StorageKey.SelectedQuest).Get().level);
			Assert.True(MemoryStorageManager.Instance.Load<Selririx.Moefan.Models.Entities.Castle>(MemoryStorageManager.StorageKey.SelectedCastleQuest).IsDefined());
			Tap("QuestPreparationController.OnReturnExec");
			RunUntilScene("CastleQuestTop");
		}

		[Fact]
		public void SortsTheHelpers()
		{
			Open(p => {
				foreach (var friend in GameServerState.Players.Values.Where(x => x.Nickname == "ミア" || x.Nickname == "ルゥ").ToList()) {
					// The friendships are added in setUp, before sign in, so the helper grid lists
					// both friends.
					GameServerState.Friendships.Add(new Friendship { Id = GameServerState.NextId(), AId = p.Id, BId = friend.Id, Time = DateTime.Now });
				}
			});
			OpenArea("水辺の村");
			ChooseQuest("村はずれ");
			RunUntilScene("QuestPreparation");
			var grid = UnityEngine.Object.FindObjectOfType<QuestPreparationHelperSelectController>().friendCharacterCellGrid.transform;
			// The lambda reads the grid's first cell on every call, so it sees the order after the
			// sort tap.
			Func<string> first = () => grid.GetChild(0).GetComponent<FriendGridController>().nameText.text;
			Assert.Equal("ルゥ", first());
			// by element: ミア's air monster before ルゥ's earth one
			Tap("MonsterListElementSortController.OnTap");
			Assert.Equal("ミア", first());
		}

		[Fact]
		public void ChoosesAHelperTakesTheRecommendedPartyAndStartsTheBattle()
		{
			Player mia = null;
			Open(p => {
				mia = GameServerState.Players.Values.First(x => x.Nickname == "ミア");
				GameServerState.Friendships.Add(new Friendship { Id = GameServerState.NextId(), AId = p.Id, BId = mia.Id, Time = DateTime.Now });
			});
			OpenArea("水辺の村");
			UnityEngine.Object.FindObjectsOfType<QuestCellController>().First(c => c.quest.name == "村はずれ").OnTap();
			RunUntilScene("QuestPreparation");
			Tap("FriendGridController.OnTap");
			Tap("QuestPreparationConfirmController.OnOsusumeExec");
			Tap("OKButton");
			Tap("QuestPreparationConfirmController.OnBattleExec");
			// the quest's opening story is unread: it plays first, then the battle
			RunUntilScene("BattleStory", 60);
			Tap("BattleStoryStageController.Skip");
			RunUntilScene("Battle", 60);
			// The transaction holds the starting monster as the party and the friend's leader as
			// the helper. Quest points fell to 15. The recommended party was saved locally for
			// area 1, level 1.
			Assert.Equal(new[] { Player.Monsters[0].Id }, Player.QuestTransaction.UserMonsterIds);
			Assert.Equal(mia.LeaderUserMonsterId, Player.QuestTransaction.HelperUserMonsterId);
			Assert.Equal(15, Player.QuestPoint);
			Assert.Equal(Player.Monsters[0].Id, new TeamOrgnaizationDao().FindByAreaIdAndLevel(1, 1).Get().details[0].userMonsterId);
		}

		[Fact]
		public void APlayerWithNoFriendsStartsTheQuestWithoutAHelper()
		{
			Open();
			OpenArea("水辺の村");
			ChooseQuest("村はずれ");
			RunUntilScene("QuestPreparation");
			// the only cell: "no helper"
			Tap("FriendGridController.OnTap");
			Assert.Contains("headerTitleText: クエスト確認", Host.Show());
			Tap("QuestPreparationConfirmController.OnOsusumeExec");
			Tap("OKButton");
			Tap("QuestPreparationConfirmController.OnBattleExec");
			RunUntilScene("BattleStory", 60);
			// With no friend chosen, the helper id sent with the quest is 0.
			Assert.Equal(0, Player.QuestTransaction.HelperUserMonsterId);
		}

		[Fact]
		public void EditsThePartyFromTheMemberList()
		{
			Open(p => {
				p.AddMonster(2);
				GameServerState.Friendships.Add(new Friendship { Id = GameServerState.NextId(), AId = p.Id, BId = GameServerState.Players.Values.First(x => x.Nickname == "ミア").Id, Time = DateTime.Now });
			});
			OpenArea("水辺の村");
			ChooseQuest("村はずれ");
			RunUntilScene("QuestPreparation");
			Tap("FriendGridController.OnTap");
			Tap("QuestPreparationConfirmController.OnMemberSelect");
			// Only active cells are searched, and the second monster is tapped to join the party
			// before commit.
			UnityEngine.Object.FindObjectsOfType<Selririx.Moefan.Controllers.Common.MonsterCell.UserMonsterCellController>().First(c => c.gameObject.activeInHierarchy && c.WrappedUserMonster.UserMonster.id == Player.Monsters[1].Id).OnTap();
			Tap("QuestPreparationConfirmController.OnMemberSelectCommit");
			Tap("QuestPreparationConfirmController.OnBattleExec");
			RunUntilScene("BattleStory", 60);
			Assert.Contains(Player.Monsters[1].Id, Player.QuestTransaction.UserMonsterIds);
		}

		[Fact]
		public void ASavedPartyWithoutDetailsStillBuildsThePreparation()
		{
			Open();
			// A party is saved for area 1, level 2 with null details, so the hard quest's
			// preparation must be built from a party that has no members.
			new TeamOrgnaizationDao().Save(1, 2, null);
			OpenArea("水辺の村");
			Tap("QuestTopController.OnHardQuestButton");
			ChooseQuest("村はずれの沼");
			RunUntilScene("QuestPreparation");
			Assert.Contains("description: クエストを3回クリア(0/3)", Host.Show());
		}
	}
}
