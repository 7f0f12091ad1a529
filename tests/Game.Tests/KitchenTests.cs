/*
 * Drives the Kitchen and Dining scenes from Home and checks pot, food and monster state on the
 * server and in the client's local stores. Open signs in with the cooking tutorial marked done and
 * marks the dining tutorial finished in the local sub-tutorial store. It then reloads Home and
 * taps the sub-command handler named after the scene. Cook is a set-up that gives the first pot
 * recipe 1, due ten minutes after the server's clock. PlayCookingTutorial calls Open with the
 * tutorial turned back on and taps through each of its steps.
 */
using System.Linq;
using GameServer;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Dining;
using Selririx.Moefan.Controllers.Dining.MealDirection;
using Selririx.Moefan.Controllers.Kitchen;
using Selririx.Moefan.Controllers.Tutorial.Kitchen;
using Selririx.Moefan.Data.Dao;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Kitchen (pots, recipes, skip, receive, release) and Dining (feed a dish to a monster), reached from Home's menu.
	public class KitchenTests : SignedInTest
	{
		void Open(string scene, System.Action<Player> setUp = null)
		{
			// The caller's set-up runs after AlreadyCooked is set, so it can turn the cooking
			// tutorial back on.
			SignInToGacha(p => { p.Kitchen.AlreadyCooked = true; setUp?.Invoke(p); });
			var dao = new SubTutorialStatusDao();
			var status = dao.LoadOrNew();
			status.finishedDining = true;
			// Saved before Home is loaded, so the Dining scene finds the finished flag.
			dao.Save(status);
			Load("Home");
			// The handler name is built from the scene name, so only scenes with an
			// On<scene>ButtonDown handler can be opened this way.
			Host.Execute("tap SubCommandController.On" + scene + "ButtonDown");
			RunUntilScene(scene);
			Host.Settle();
		}

		/// <summary>
		/// End is based on the server's Now, so moving the server's ClockOffset also moves the pot
		/// toward done.
		/// </summary>
		static void Cook(Player p) { p.Kitchen.Spaces[0].RecipeId = 1; p.Kitchen.Spaces[0].End = GameServerState.Now.AddMinutes(10); }

		[Fact]
		public void StartsCookingARecipeInAnEmptyPot()
		{
			Open("Kitchen");
			Host.Execute("tap KitchenSpaceController.OnTapButton");
			Host.Execute("tap KitchenCookingRecipeCellController.OnTap");
			Host.Execute("tap KitchenCookingStartConfirmWindowController.OnExecButton");
			Host.Settle();
			Assert.Equal(1, Player.Kitchen.Spaces[0].RecipeId);
			Assert.Equal(2, Player.Foods[1]);
			// The pot must hold recipe 1 both on the server and in the client's kitchen store.
			Assert.Equal(1, new UserKitchenDao().LoadOrException().spaces[0].cookingRecipeId);
		}

		void PlayCookingTutorial()
		{
			Open("Kitchen", p => p.Kitchen.AlreadyCooked = false);
			// A false AlreadyCooked must start the explanation tutorial on arrival.
			Assert.True(Object.FindObjectOfType<TutorialCookingController>().IsExplainTutorialStarted);
			// each step: the guide's talk, then the highlighted button (the overlay's tap and the handler that button runs)
			foreach (var handler in new[] { "KitchenSpaceController.OnTapButton", "KitchenCookingRecipeCellController.OnTap",
				"KitchenCookingStartConfirmWindowController.OnExecButton", "KitchenSpaceController.OnTapButton" }) {
				Host.Execute("tap StoryPlayerController.PressedNext");
				Host.Execute("tap LimitedTapOverlayController.OnTap");
				Host.Execute("tap " + handler);
			}
			// Waits 5 seconds for the last step's result to appear.
			Host.Execute("wait 5");
		}

		[Fact]
		public void CookingTutorialCooksAndReceivesTheTutorialRecipeOnAFirstVisit()
		{
			PlayCookingTutorial();
			Assert.Contains("厨房レベルが2になりました。", Host.Show());
			Host.Execute("tap StoryPlayerController.PressedNext");
			Host.Settle();
			// The tutorial's last talk must save the finished flag to the local store.
			Assert.True(new SubTutorialStatusDao().LoadOrNew().finishedCooking);
		}

		// the tutorial's dish stays on the device; after its last talk the kitchen goes on with the server's
		[Fact]
		public void AfterTheCookingTutorialARecipeCooksOnTheServer()
		{
			PlayCookingTutorial();
			Host.Execute("tap OKButton");
			Host.Execute("tap StoryPlayerController.PressedNext");
			Host.Execute("tap KitchenSpaceController.OnTapButton");
			Host.Execute("tap KitchenCookingRecipeCellController.OnTap");
			Host.Execute("tap KitchenCookingStartConfirmWindowController.OnExecButton");
			Host.Settle();
			Assert.Equal(1, Player.Kitchen.Spaces[0].RecipeId);
			// The recipe cooks on the server, while the local level stays 1, not the 2 the
			// tutorial announced.
			Assert.Equal(1, new UserKitchenDao().LoadOrException().level);
		}

		[Fact]
		public void BrowsesRecipesByRankTab()
		{
			Open("Kitchen");
			Host.Execute("tap KitchenStageController.OnTapRecipesButton");
			// The default tab lists one recipe; the rank 3 tab leaves no cell active.
			Assert.Single(Object.FindObjectsOfType<KitchenCookingRecipeCellController>());
			Host.Execute("tap KitchenTopRecipesController.OnTapRank3Tab");
			Host.Settle();
			Assert.Empty(Object.FindObjectsOfType<KitchenCookingRecipeCellController>().Where(c => c.gameObject.activeInHierarchy));
		}

		[Fact]
		public void SkipsCookingWithStonesAndCollectsTheDishWithALevelUp()
		{
			Open("Kitchen", Cook);
			Host.Execute("tap KitchenSpaceController.OnTapButton");
			Host.Execute("tap CookingSkipConfirmWindowController.OnTapExec");
			Host.Settle();
			// 50 - 10 = 40 when all ten minutes are still to run; 49 when only one started minute
			// remains.
			Assert.InRange(Player.FreeStone, 40, 49); // a stone a started minute left; sign-in takes a load-dependent part of the 10
			Host.Execute("tap KitchenSpaceController.OnTapButton");
			// Taking the finished dish raises the kitchen to level 2 and stores one of food 2.
			Host.Execute("wait 5");
			Assert.Contains("厨房レベルが2になりました。", Host.Show());
			Assert.Equal(1, Player.Foods[2]);
			Assert.Equal(2, new UserKitchenDao().LoadOrException().level);
		}

		// the server counts on its own clock, the same across runs: the game's simulated seconds move no pot, the server's do
		[Fact]
		public void RemainingTimeRunsOnTheServersClock()
		{
			Open("Kitchen", Cook);
			// 620 simulated seconds exceed the 10-minute cook, yet the server's remaining time
			// stays between 500 and 600.
			Host.Execute("wait 620");
			Host.Execute("tap KitchenSpaceController.OnTapButton");
			Assert.InRange(new UserKitchenDao().LoadOrException().spaces[0].cookingEndRemainingSeconds, 500, 600);
			Host.Execute("tap CookingSkipConfirmWindowController.OnCloseButton");
			// 11 minutes on the server's clock pass the 10-minute end, so the pot reads 0
			// remaining and the next tap takes the dish.
			lock (GameServerState.Lock) GameServerState.ClockOffset += System.TimeSpan.FromMinutes(11);
			Host.Execute("tap KitchenSpaceController.OnTapButton");
			Host.Settle();
			Assert.Equal(0, new UserKitchenDao().LoadOrException().spaces[0].cookingEndRemainingSeconds);
			Host.Execute("tap KitchenSpaceController.OnTapButton");
			Host.Settle();
			Assert.Equal(1, Player.Foods[2]);
		}

		[Fact]
		public void UnlocksAPotWithStonesOrOpensThePaymentWindowWhenShort()
		{
			// 25 stones: unlocking pot 2 costs 10, leaving 15, too few for pot 3, whose exec then
			// opens the purchase age check.
			Open("Kitchen", p => p.FreeStone = 25);
			Host.Execute("tap KitchenSpaceController.OnTapButton 2");
			Host.Execute("tap KitchenSpaceExtendConfirmWindowController.OnTapExec");
			Host.Settle();
			Assert.Equal(2, Player.Kitchen.Spaces.Count);
			Assert.Equal(15, Player.FreeStone);
			Host.Execute("tap KitchenSpaceController.OnTapButton 3");
			Assert.Contains("魔鉱石が足りません", Host.Show());
			Host.Execute("tap KitchenSpaceExtendConfirmWindowController.OnTapExec");
			Assert.Contains("あなたの年齢確認", Host.Show());
		}

		[Fact]
		public void FeedsADishToAMonster()
		{
			// One of food 2; feeding it must empty it and put ability 1 in the first slot on the
			// server and in the local store.
			Open("Dining", p => p.Foods[2] = 1);
			Host.Execute("tap UserMonsterCellController.OnTap");
			Object.FindObjectsOfType<DiningFoodCellController>().First(c => c.Food.id == 2).SelectButton.onClick.Invoke();
			Host.Settle();
			Host.Execute("tap DiningEatConfirmWindowController.OnExecButton");
			// Waits 10 seconds so the meal direction plays before OnNext closes it.
			Host.Execute("wait 10");
			Host.Execute("tap MealDirectionController.OnNext");
			Host.Settle();
			Assert.Null(Object.FindObjectOfType<MealDirectionController>());
			Assert.Contains("slotNameText: 攻撃力アップ", Host.Show());
			Assert.Equal(1, Player.Monsters[0].FoodAbilityIds[0]);
			Assert.Equal(0, Player.Foods[2]);
			Assert.Equal(1, new UserMonsterDao().FindById(Player.Monsters[0].Id).Get().foodAbilityIds[0]);
		}

		// each monster has its meal files, not monster 1 alone: ドライアド eats with her meal talk
		[Fact]
		public void ADryadEatsWithHerMealTalkAndDiningComesBack()
		{
			// Monster 3 is added after the starting monster, so it is Monsters[1].
			Open("Dining", p => p.AddMonster(3));
			Object.FindObjectsOfType<UserMonsterCellController>().First(c => c.WrappedUserMonster.Monster.id == 3).OnTap();
			Object.FindObjectsOfType<DiningFoodCellController>().First(c => c.Food.id == 1).SelectButton.onClick.Invoke();
			Host.Settle();
			Host.Execute("tap DiningEatConfirmWindowController.OnExecButton");
			// RunUntil returns false if the talk does not show within 10, and the message names
			// the failure.
			Assert.True(Engine.RunUntil(() => Host.Show().Contains("talk: おいしい！"), 10), "no meal talk");
			Host.Execute("wait 10");
			Host.Execute("tap MealDirectionController.OnNext");
			Host.Settle();
			Assert.Null(Object.FindObjectOfType<MealDirectionController>());
			Assert.Equal(1, Player.Monsters[1].FoodAbilityIds[0]);
		}

		[Fact]
		public void ListsNoFoodWithNoneLeft()
		{
			Open("Dining", p => { p.Foods[1] = 0; p.Foods[2] = 1; });
			Host.Execute("tap UserMonsterCellController.OnTap");
			// Food 1 at zero is left out; only food 2 is listed.
			Assert.Equal(new long[] { 2 }, Object.FindObjectsOfType<DiningFoodCellController>().Select(c => c.Food.id));
		}

		[Fact]
		public void ReturnsFromTheMealToTheMonsterChoiceThenHome()
		{
			Open("Dining");
			Host.Execute("tap UserMonsterCellController.OnTap");
			Assert.Contains("headerTitle: 料理の選択", Host.Show());
			// The first return goes from the dish choice back to monster choice; the second leaves
			// for Home.
			Host.Execute("tap DiningTopController.OnExecReturn");
			Assert.Contains("headerTitle: モン娘の選択", Host.Show());
			Host.Execute("tap DiningTopController.OnExecReturn");
			RunUntilScene("Home");
		}
	}
}
