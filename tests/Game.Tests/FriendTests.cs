/*
 * Drives the Friend screen through the simulated game host and checks both what it shows and the
 * game server's in-memory friendships and petitions. Each test calls Open, which signs in to the
 * Gacha screen and then loads Friend. Open's optional set-up runs against the new player before
 * sign-in finishes. Answer taps a named button and settles the host before the next assertion. The
 * two seed players are looked up by nickname, so the tests need the server's seed data to hold at
 * least those two accounts.
 */
using System;
using System.Linq;
using GameServer;
using Selririx.Moefan.Controllers.CastleQuest;
using Selririx.Moefan.Controllers.Friend.Panels;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FriendTests : SignedInTest
	{
		/// <summary>
		/// Filled by Open from the server's seed players; they only hold values once Open's sign-in
		/// set-up has run.
		/// </summary>
		Player Mia, Ruu;

		// Mia (second user) can be befriended, Ruu (third) has petitioned the new account.
		void Open(Action<Player> setUp = null)
		{
			SignInToGacha(p => {
				// Ordering by Id fixes which seed goes into which field; with fewer than two
				// matching players the indexing below throws.
				var seeds = GameServerState.Players.Values.Where(x => x.Nickname == "ミア" || x.Nickname == "ルゥ").OrderBy(x => x.Id).ToList();
				Mia = seeds[0];
				Ruu = seeds[1];
				// Runs after both fields are filled, so a test's set-up lambda may refer to them.
				setUp?.Invoke(p);
			});
			Load("Friend");
		}

		void Answer(string button)
		{
			// Every tap is followed by Settle, so the next assertion or tap meets a settled host
			// rather than a half-finished tap.
			Host.Execute("tap " + button);
			Host.Settle();
		}

		[Fact]
		public void ListsFriendsAndRemovesOne()
		{
			Open(p => GameServerState.Friendships.Add(new Friendship { Id = GameServerState.NextId(), AId = p.Id, BId = Mia.Id, Time = DateTime.Now }));
			Answer("friendListTabButton");
			Assert.Contains("nameText: ミア", Host.Show());
			Answer("removeButton");
			Answer("YesButton");
			Assert.Contains("解除しました", Host.Show());
			// The friendship was stored with the player as AId, so none left with that AId shows
			// the removal reached the server, not just the list.
			Assert.DoesNotContain(GameServerState.Friendships, x => x.AId == Player.Id);
		}

		// a friend who finished the castle's floors is in its ranking: the friend's cell shows the castle badge
		[Fact]
		public void AFriendWhoCompletedTheCastleShowsItsBadge()
		{
			Open(p => {
				GameServerState.Friendships.Add(new Friendship { Id = GameServerState.NextId(), AId = p.Id, BId = Mia.Id, Time = DateTime.Now });
				// Both quests are marked cleared and given a run recorded now with the friend's
				// whole party, the state the badge assertion below depends on.
				foreach (var q in new long[] { 900011, 900021 }) {
					Mia.ClearedQuests[q] = 1;
					Mia.CastleRuns[q] = (DateTime.Now, Mia.Monsters.Select(m => m.Id).ToList());
				}
			});
			Answer("friendListTabButton");
			// Single also fails if the scene holds more than one badge, so this checks exactly one
			// badge exists and it is shown.
			Assert.True(UnityEngine.Object.FindObjectsOfType<CastleQuestBadgeController>().Single().badgeImage.enabled);
		}

		[Fact]
		public void AddsAFriendByIdAndRefusesAnUnknownId()
		{
			Open();
			Assert.Contains("aliasText: " + Player.AliasId, Host.Show());
			Host.Execute("tap copyButton");
			// No player is expected to have alias 999, so the send is refused with the not-found
			// message before any confirmation.
			Host.Execute("type aliasInputField 999");
			Answer("sendPetitionButton");
			Assert.Contains("ユーザーが見つかりませんでした。", Host.Show());
			Answer("OKButton");
			Host.Execute("type aliasInputField " + Mia.AliasId);
			Answer("sendPetitionButton");
			Answer("YesButton");
			Assert.Contains("申請を送りました", Host.Show());
			// The petition must exist on the server with this player as sender and the seed friend
			// as receiver.
			Assert.Contains(GameServerState.Petitions, x => x.FromId == Player.Id && x.ToId == Mia.Id);
		}

		[Fact]
		public void RefusesARequestToAFriendAndOnePastThePetitionLimit()
		{
			Open(p => GameServerState.Friendships.Add(new Friendship { Id = GameServerState.NextId(), AId = p.Id, BId = Ruu.Id, Time = DateTime.Now }));
			Host.Execute("type aliasInputField " + Ruu.AliasId);
			Answer("sendPetitionButton");
			Answer("YesButton");
			// The target is already a friend, so the refusal only comes after the Yes
			// confirmation.
			Assert.Contains("既にフレンドになっています。", Host.Show());
			Answer("OKButton");
			// The master value is saved here and written back in finally, so a failed step cannot
			// leave later tests with a zero limit.
			var max = Master.Data["maxPetitionCount"];
			Master.Data["maxPetitionCount"] = 0L; // the player's pending petitions (none) are at the limit
			try {
				Host.Execute("type aliasInputField " + Mia.AliasId);
				Answer("sendPetitionButton");
				Answer("YesButton");
			} finally {
				Master.Data["maxPetitionCount"] = max;
			}
			Assert.Contains("フレンド申請数が限界です。", Host.Show());
			// No petition from the player shows the over-limit request was refused on the server
			// too, not only on screen.
			Assert.DoesNotContain(GameServerState.Petitions, x => x.FromId == Player.Id);
		}

		[Fact]
		public void SendsARequestToARecommendedPlayer()
		{
			Open(p => Mia.LastAccess = DateTime.Now); // recommended: the players last online
			// First throws if no recommended cell carries that name; the other seed, whose last
			// access was not moved, must not be listed.
			var cell = UnityEngine.Object.FindObjectsOfType<RecommendFriendCellController>().First(c => c.nameText.text == "ミア");
			Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<RecommendFriendCellController>(), c => c.nameText.text == "ルゥ");
			// The button is invoked on the chosen cell, so the petition goes to that cell's
			// player.
			cell.sendPetitionButton.onClick.Invoke();
			Answer("YesButton");
			Assert.Contains(GameServerState.Petitions, x => x.FromId == Player.Id && x.ToId == Mia.Id);
		}

		[Fact]
		public void ApprovesOneReceivedRequestAndRefusesTheOthers()
		{
			// Adds a second received petition, a minute older, beside the one the seed data
			// already holds for a new account.
			Open(p => GameServerState.Petitions.Add(new Petition { Id = GameServerState.NextId(), FromId = Mia.Id, ToId = p.Id, Time = DateTime.Now.AddMinutes(-1) }));
			Answer("receivedPetitionListTabButton");
			Assert.Contains("nameText: ルゥ", Host.Show());
			// The first approve button is expected to be the other seed's petition, as the message
			// and the friendship check below confirm.
			Answer("apploveButton");
			Assert.Contains("ルゥさんとフレンドになりました", Host.Show());
			Assert.Contains(GameServerState.Friendships, x => x.AId == Player.Id && x.BId == Ruu.Id);
			Answer("OKButton");
			// Refusing all must clear the remaining petition on the server and remove its name
			// from the list.
			Answer("refuseAllButton");
			Answer("YesButton");
			Assert.DoesNotContain(GameServerState.Petitions, x => x.ToId == Player.Id);
			Assert.DoesNotContain("nameText: ミア", Host.Show());
		}

		[Fact]
		public void RefusesOneReceivedRequest()
		{
			Open();
			Answer("receivedPetitionListTabButton");
			Answer("refuseButton");
			Answer("YesButton");
			Assert.Contains("拒否しました", Host.Show());
			// The single seeded petition to the player must be gone on the server after the
			// refusal.
			Assert.DoesNotContain(GameServerState.Petitions, x => x.ToId == Player.Id);
		}

		[Fact]
		public void CancelsASentRequest()
		{
			Open(p => GameServerState.Petitions.Add(new Petition { Id = GameServerState.NextId(), FromId = p.Id, ToId = Mia.Id, Time = DateTime.Now }));
			Answer("sentPetitionListTabButton");
			Assert.Contains("nameText: ミア", Host.Show());
			Answer("cancelButton");
			Answer("YesButton");
			Assert.Contains("取り消しました", Host.Show());
			// The cancel must delete the sent petition on the server, not only hide its cell.
			Assert.DoesNotContain(GameServerState.Petitions, x => x.FromId == Player.Id);
		}

		[Fact]
		public void SwitchesTabsAndGoesBackHome()
		{
			Open();
			Assert.Contains("SubText: フレンド追加", Host.Show());
			Answer("sentPetitionListTabButton");
			Assert.Contains("SubText: 送信リスト", Host.Show());
			Answer("friendListTabButton");
			Assert.Contains("SubText: フレンドリスト", Host.Show());
			// Escape is held for a tenth of a simulated second and released, then the test waits
			// for the Home scene.
			Input.SetKey(KeyCode.Escape, true);
			Engine.Run(0.1f);
			Input.SetKey(KeyCode.Escape, false);
			RunUntilScene("Home");
		}
	}
}
