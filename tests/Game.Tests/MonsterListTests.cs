/*
 * Tests the monster list features in two ways. Calculator, sort and filter checks run on
 * hand-built monsters from Wrapped and Cell, with no scene loaded. Flow tests sign in, load a
 * scene and drive it through Host taps or direct handler calls. They then check the result in
 * three places: the server's Player record, the local DAOs, and the text Host.Show reports. A flow
 * test changes the server record only inside the setUp passed to SignInTo or SignInToGacha, so the
 * change is in place before the game first loads the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.MonsterList;
using Selririx.Moefan.Controllers.MonsterList.Enhancement;
using Selririx.Moefan.Controllers.MonsterList.Evolution;
using Selririx.Moefan.Controllers.MonsterList.Filter;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Every flow test first signs in, through SignInTo or SignInToGacha. The other tests build
	/// their own monsters and share no state with the flow tests.
	/// </summary>
	public class MonsterListTests : SignedInTest
	{
		// The enhancement and evolution sub-tutorials count as seen: their talk files are not part of the first commit.
		void SignInTo(string scene, Action<Player> setUp = null)
		{
			// a fresh run: no detail window left open by an earlier test (the flag is static)
			typeof(UserMonsterCellController).GetField("detailOpened", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
			SignInToGacha(setUp);
			// This is saved before Load, so the loaded scene already finds both sub-tutorials
			// finished.
			new SubTutorialStatusDao().Save(new SubTutorialStatus { finishedEnhancement = true, finishedEvolution = true });
			Load(scene);
		}

		/// <summary>
		/// The levels argument must be 1 to 3, because it indexes the three-entry level table; 4 or
		/// 0 throws. Every stat range is 100 to 300, so only the plus, level and love arguments
		/// make stats differ between monsters.
		/// </summary>
		static WrappedUserMonster Wrapped(long id, int rarity, int level, string element, int love = 1, int plus = 0, int food = 0)
		{
			var monster = new Monster { id = id, name = "m" + id, category = "Normal", rarity = rarity, element = element, displayOrder = id,
				minLifePoint = 100, maxLifePoint = 300, minAttackPower = 100, maxAttackPower = 300, minCurePower = 100, maxCurePower = 300, minSpeed = 100, maxSpeed = 300 };
			var parameter = new MonsterParameter { rarity = rarity, category = "Normal", baseGrownExp = 100, enhancementGold = 100, baseGold = 300,
				levels = new List<MonsterLevel> { new MonsterLevel { level = 1, exp = 0 }, new MonsterLevel { level = 2, exp = 100 }, new MonsterLevel { level = 3, exp = 250 } } };
			// Exp is the table's threshold for the level: level 1 gives 0 and level 3 gives 250.
			// gotTime is a fixed day plus id days, so a higher id was got later.
			var userMonster = new UserMonster { id = id, monster = monster, level = level, exp = parameter.levels[level - 1].exp, gotTime = new DateTime(2020, 1, 1).AddDays(id).ToString("yyyy-MM-dd HH:mm:ss"),
				currentLoveLevel = new MonsterLoveLevel { level = love }, lifePointPlus = plus, attackPowerPlus = plus, curePowerPlus = plus, speedPlus = plus,
				foodAbilityIds = Enumerable.Range(0, 3).Select(i => i < food ? 1L : 0L).ToList() };
			return new WrappedUserMonster(userMonster, parameter);
		}

		/// <summary>
		/// EnhancementCalculator works on cell controllers, not on wrapped monsters, so each
		/// monster gets its own GameObject with a cell that holds it.
		/// </summary>
		static UserMonsterCellController Cell(WrappedUserMonster w)
		{
			var cell = new GameObject("cell").AddComponent<UserMonsterCellController>();
			cell.SetMonster(w);
			return cell;
		}

		[Fact]
		public void EnhancementCalculatorGivesSameElementBonusAndCostsBaseLevelTimesMaterials()
		{
			var calculator = new EnhancementCalculator(Cell(Wrapped(1, 3, 2, "Water")));
			calculator.AddSacrifice(Cell(Wrapped(2, 3, 1, "Water")));  // 100/2 = 50, same element x1.5 = 75
			calculator.AddSacrifice(Cell(Wrapped(3, 3, 3, "Air")));    // max level: 100
			// The total is 75 from the same-element material plus 100 from the max-level one: 175.
			Assert.Equal(175, calculator.GetTotalExp());
			// Enhancement gold 100 × base level 2 × two materials = 400.
			Assert.Equal(100 * 2 * 2, calculator.GetTotalNeedGold());
			// The base starts with exp 100 at level 2. Adding 175 gives 275, which passes the
			// level-3 threshold of 250, the last row of the table.
			Assert.Equal(3, calculator.GetAfterExistentUserMonster().UserMonster.level);
		}

		[Theory]
		[InlineData(typeof(MonsterListRaritySortController), false)]
		[InlineData(typeof(MonsterListLevelSortController), false)]
		[InlineData(typeof(MonsterListElementSortController), true)]
		[InlineData(typeof(MonsterListLoveLevelSortController), false)]
		[InlineData(typeof(MonsterListGotTimeSortController), false)]
		[InlineData(typeof(MonsterListLastDatedTimeSortController), false)]
		[InlineData(typeof(MonsterListLifePointSortController), false)]
		[InlineData(typeof(MonsterListAttackPowerSortController), false)]
		[InlineData(typeof(MonsterListCurePowerSortController), false)]
		[InlineData(typeof(MonsterListSpeedSortController), false)]
		[InlineData(typeof(MonsterListTotalPlusSortController), false)]
		[InlineData(typeof(MonsterListHavingFoodAbilitySortController), false)]
		public void EachSortKeyOrdersTheList(Type sortController, bool ascending)
		{
			// monster i ranks i on every key (Fire, Water, Air rank by element number); given in the order 2, 3, 1
			var monsters = new[] { "Water", "Air", "Fire" }.Select((e, i) => Wrapped((i + 1) % 3 + 1, (i + 1) % 3 + 3, (i + 1) % 3 + 1, e, (i + 1) % 3 + 1, (i + 1) % 3 * 10, (i + 1) % 3)).ToList();
			// AddComponent(Type) returns a plain Component, so the cast to the shared base lets
			// one test body drive every sort key.
			var sorter = (MonsterListSortOptionController)new GameObject("sort").AddComponent(sortController);
			// The sort works in place: the assertion reads the same list afterwards.
			sorter.Sort(monsters);
			// Element is the only key that sorts ascending. Every other key puts the highest rank
			// first. Trace for the level key: the input levels are 2, 3, 1 for ids 2, 3, 1, so the
			// result is 3, 2, 1.
			Assert.Equal(ascending ? new long[] { 1, 2, 3 } : new long[] { 3, 2, 1 }, monsters.Select(m => m.UserMonster.id));
		}

		[Theory]
		[InlineData(typeof(MonsterListElementFireFilterController), "1")]
		[InlineData(typeof(MonsterListElementWaterFilterController), "2")]
		[InlineData(typeof(MonsterListElementAirFilterController), "3")]
		[InlineData(typeof(MonsterListElementEarthFilterController), "")]
		[InlineData(typeof(MonsterListRarity1FilterController), "")]
		[InlineData(typeof(MonsterListRarity2FilterController), "")]
		[InlineData(typeof(MonsterListRarity3FilterController), "1")]
		[InlineData(typeof(MonsterListRarity4FilterController), "2")]
		[InlineData(typeof(MonsterListRarity5FilterController), "3")]
		[InlineData(typeof(MonsterListRarity6FilterController), "")]
		[InlineData(typeof(MonsterListCategoryNormalFilterController), "1,2,3")]
		[InlineData(typeof(MonsterListCategoryToBeEnhancedFilterController), "")]
		[InlineData(typeof(MonsterListCategoryEvolutionFilterController), "")]
		[InlineData(typeof(MonsterListCategoryGoldFilterController), "")]
		[InlineData(typeof(MonsterListLoveLevel1FilterController), "1")]
		[InlineData(typeof(MonsterListLoveLevel2FilterController), "2")]
		[InlineData(typeof(MonsterListLoveLevel3FilterController), "3")]
		[InlineData(typeof(MonsterListLoveLevel4FilterController), "")]
		[InlineData(typeof(MonsterListLoveLevel5FilterController), "")]
		public void EachFilterKindKeepsItsMonsters(Type filterController, string kept)
		{
			// Ids 1, 2, 3 are Fire, Water and Air, with rarity 3, 4, 5 and love 1, 2, 3. All are
			// level 1 and category Normal. This is why the Normal filter keeps all three and
			// rarity 6 keeps none.
			var monsters = new[] { "Fire", "Water", "Air" }.Select((e, i) => Wrapped(i + 1, i + 3, 1, e, i + 1)).ToList();
			var filter = (MonsterListFilterOptionController)new GameObject("filter").AddComponent(filterController);
			// The kept ids are joined in their original order, and a filter that keeps nothing
			// yields an empty string.
			Assert.Equal(kept, string.Join(",", filter.Filter(monsters).Select(m => m.UserMonster.id)));
		}

		UserMonsterCellController CellOf(long monsterId)
		{
			// The match is on the master monster id, not the user monster id. The ?. skips cells
			// that hold no monster, and First throws when no cell matches.
			return UnityEngine.Object.FindObjectsOfType<UserMonsterCellController>().First(c => c.WrappedUserMonster?.Monster.id == monsterId);
		}

		[Fact]
		public void BrowsesNormalAndStockListsAndReturnsHome()
		{
			SignInTo("MonsterList", p => p.AddMonster(2));
			// Only cells that hold a monster are counted.
			Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<UserMonsterCellController>().Count(c => c.WrappedUserMonster != null));
			Host.Execute("tap MonsterCatalogController.OnChangeListModeToStock");
			Host.Settle();
			// Stock mode leaves no cell holding a monster.
			Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<UserMonsterCellController>(), c => c.WrappedUserMonster != null);
			Host.Execute("tap MonsterCatalogController.OnChangeListModeToNormal");
			// The list goes back to normal mode before returning.
			Host.Execute("tap MonsterCatalogController.OnExecReturn");
			RunUntilScene("Home");
		}

		// more monsters than the storage holds: the list still finishes loading
		[Fact]
		public void ListsMonstersBeyondTheStorageCapacity()
		{
			SignInTo("MonsterList", p => { p.AddMonster(2); p.MaxMonsterStockCount = 1; });
			Assert.True(UnityEngine.Object.FindObjectOfType<UserMonsterListController>().AllCellsLoaded);
		}

		[Fact]
		public void SortsAndFiltersAndKeepsTheChoice()
		{
			SignInTo("MonsterList", p => p.AddMonster(2));
			Host.Execute("tap UserMonsterListController.OnTapSortAndFilter");
			// Rarity becomes the sort key, then the filter tab is opened and only Air is chosen.
			Host.Execute("tap Rarity");
			Host.Execute("tap FilterTab");
			Host.Execute("tap ElementAir");
			Host.Execute("tap okButton");
			Host.Settle();
			Assert.Contains("currentSortNameText: レアリティ", Host.Show());
			// Only master monster 2 is left, so it must be the Air one among the player's
			// monsters.
			Assert.Equal(new long[] { 2 }, UnityEngine.Object.FindObjectsOfType<UserMonsterCellController>().Where(c => c.WrappedUserMonster != null).Select(c => c.WrappedUserMonster.Monster.id));
			// A fresh load of the scene must bring back both the sort name and the filter.
			Load("MonsterList");
			Assert.Contains("currentSortNameText: レアリティ", Host.Show());
			Assert.Single(UnityEngine.Object.FindObjectsOfType<UserMonsterCellController>(), c => c.WrappedUserMonster != null);
		}

		[Fact]
		public void OverStockWindowLeadsToSaleEnhancementOrMoreRoom()
		{
			// With room for only one monster, the draw opens the over-stock window.
			SignInToGacha(p => { p.GachaPoint = 100; p.MaxMonsterStockCount = 1; });
			// As in SignInTo, this lets the enhancement screen open without its sub-tutorial.
			new SubTutorialStatusDao().Save(new SubTutorialStatus { finishedEnhancement = true });
			// Each round presses the same button in Gacha to reopen the window, and the three
			// rounds take its three exits in turn.
			Panel(2).execButtonLeft.onClick.Invoke();
			Host.Execute("tap OverMaxMonsterStockWindowController.GoToSellMonster");
			RunUntilScene("MonsterList");
			Assert.Contains("titleText: 売却", Host.Execute("show"));
			Load("Gacha");
			Panel(2).execButtonLeft.onClick.Invoke();
			Host.Execute("tap OverMaxMonsterStockWindowController.GoToEnhancement");
			RunUntilScene("EnhancementMonster");
			Load("Gacha");
			Panel(2).execButtonLeft.onClick.Invoke();
			Host.Execute("tap OverMaxMonsterStockWindowController.ExtendMaxMonster");
			Host.Execute("tap YesButton");
			Host.Execute("tap OKButton");
			// After one extension, the room grows from 1 to 6.
			Assert.Equal(6, Player.MaxMonsterStockCount);
			Assert.Equal(45, Player.FreeStone);
		}

		[Fact]
		public void ShowsDetailAndProtectsTheMonster()
		{
			SignInTo("MonsterList");
			// A tap on the cell opens the detail window.
			CellOf(1).OnTap();
			Host.Execute("tap UserMonsterDetailWindowController.OnChangeSkill");
			Host.Execute("tap UserMonsterDetailWindowController.OnChangeProfile");
			Assert.Contains("スライム", Host.Show());
			Host.Execute("tap UserMonsterDetailWindowController.OnChangeProtection");
			Host.Execute("tap UserMonsterDetailWindowController.OnCloseButton");
			Host.Settle();
			// Protection must reach both the server's record and the local copy.
			Assert.True(Player.Monsters[0].Protection);
			Assert.True(new UserMonsterDao().SelectAll()[0].protection);
		}

		[Fact]
		public void OpeningTheDetailLeavesTheSkillPowerAsItWas()
		{
			SignInTo("MonsterList");
			// The power is taken from the stored monster before the detail opens. Viewing the
			// detail must not rewrite it.
			var power = UserSkill.CreateForSkill(new UserMonsterDao().SelectAll()[0], 1).Get().skillParameters[0].power;
			CellOf(1).OnTap();
			Host.Execute("tap UserMonsterDetailWindowController.OnCloseButton");
			Host.Settle();
			Assert.Equal(power, UserSkill.CreateForSkill(new UserMonsterDao().SelectAll()[0], 1).Get().skillParameters[0].power);
		}

		[Fact]
		public void GoesToDiningFromAnEmptyAbilitySlotAndBackADetailOpensAgain()
		{
			SignInTo("MonsterList");
			CellOf(1).OnTap();
			// Slot 0 of the monster's ability slots is tapped.
			UnityEngine.Object.FindObjectsOfType<FoodAbilityCellController>().First(c => c.SlotIndex == 0).OnTap();
			Assert.Contains("魔界食堂へ向かいますか", Host.Show());
			Host.Execute("tap YesButton");
			RunUntilScene("Dining");
			// The dining screen learns which monster to feed through this memory-storage entry.
			Assert.Equal(Player.Monsters[0].Id, MemoryStorageManager.Instance.Load<long>(MemoryStorageManager.StorageKey.UserMonsterIdForDining).Get());
			// the detail window closed with MonsterList
			Host.Settle();
			// The detail window must be gone after the scene change.
			Assert.DoesNotContain("monsterNameValue", Host.Show());
			Load("MonsterList");
			// The detail must open again after the return, so the static detailOpened flag must
			// have been cleared when the window closed.
			CellOf(1).OnTap();
			Assert.Contains("monsterNameValue: スライム", Host.Show());
		}

		[Fact]
		public void SetsTheLeader()
		{
			SignInTo("MonsterList", p => p.AddMonster(2));
			Host.Execute("tap MonsterCatalogController.OnChangeSelectLeaderMonsterMode");
			// Calling the catalog's cell handler directly stands in for tapping the second monster
			// in leader mode.
			UnityEngine.Object.FindObjectOfType<MonsterCatalogController>().OnCellTap(CellOf(2));
			Host.Execute("tap MonsterCatalogSelectLeaderController.OnSettingExec");
			Host.Settle();
			Assert.Equal(Player.Monsters[1].Id, Player.LeaderUserMonsterId);
			// The leader must be updated both on the server and in the local current user.
			Assert.Equal(Player.Monsters[1].Id, UserDataManager.Instance.CurrentUser.leaderUserMonsterId);
		}

		[Fact]
		public void ExtendsTheStorageWithStones()
		{
			SignInTo("MonsterList");
			// The storage-add cell is tapped by its GameObject name.
			Host.Execute("tap stockAddCellPrefab(Clone)");
			Host.Execute("tap YesButton");
			Assert.Contains("拡張しました", Host.Execute("show"));
			Host.Execute("tap OKButton");
			Assert.Equal(105, Player.MaxMonsterStockCount);
			Assert.Equal(45, Player.FreeStone);
		}

		[Fact]
		public void EnhancesWithAMaterialForGoldAndSkillLevel()
		{
			SignInTo("EnhancementMonster", p => p.AddMonster(1));
			var enhancement = UnityEngine.Object.FindObjectOfType<MonsterEnhancementController>();
			var cells = UnityEngine.Object.FindObjectsOfType<UserMonsterCellController>().Where(c => c.WrappedUserMonster != null).ToList();
			// The leader becomes the base, then sacrifice mode picks the other monster as the
			// material. This order is the order the screen expects.
			enhancement.OnCellTap(cells.First(c => c.WrappedUserMonster.UserMonster.id == Player.LeaderUserMonsterId));
			Host.Execute("tap MonsterEnhancementController.OnChangeSacrifice");
			enhancement.OnCellTap(cells.First(c => c.WrappedUserMonster.UserMonster.id != Player.LeaderUserMonsterId));
			Host.Execute("tap MonsterEnhancementController.OnCommitMaterial");
			Host.Execute("tap MonsterEnhancementController.OnEnhancementExec");
			Host.Execute("tap EnhancementConfirmController.OnOk");
			Host.Settle();
			Assert.Equal(10000 - 100, Player.Gold);
			// Single also proves the material was used up, leaving one monster.
			Assert.Equal(75, Player.Monsters.Single().Exp);
			Assert.Equal(2, Player.Monsters.Single().SkillLevels[0]);
			// The skill level must be stored locally as well as on the server.
			Assert.Equal(2, new UserMonsterDao().SelectAll().Single().skill1Level);
			Host.Execute("wait 5");
			Host.Execute("tap nextButton");  // level up shown
			Host.Execute("wait 5");
			Host.Execute("tap nextButton");  // skill up shown
			Host.Execute("wait 5");
			// After the level-up and skill-up screens, no direction object may remain.
			Assert.Null(UnityEngine.Object.FindObjectOfType<EnhancementDirectionController>());
			Host.Execute("tap MonsterEnhancementController.OnReturn");
			// The first return leaves the enhancement state, and the second leaves the screen for
			// Home.
			Host.Execute("tap MonsterEnhancementController.OnReturn");
			RunUntilScene("Home");
		}

		[Fact]
		public void CancellingTheMaterialChoiceKeepsTheEnhanceButtonUsable()
		{
			SignInTo("EnhancementMonster", p => p.AddMonster(1));
			var enhancement = UnityEngine.Object.FindObjectOfType<MonsterEnhancementController>();
			var cells = UnityEngine.Object.FindObjectsOfType<UserMonsterCellController>().Where(c => c.WrappedUserMonster != null).ToList();
			enhancement.OnCellTap(cells.First(c => c.WrappedUserMonster.UserMonster.id == Player.LeaderUserMonsterId));
			var material = cells.First(c => c.WrappedUserMonster.UserMonster.id != Player.LeaderUserMonsterId);
			Host.Execute("tap MonsterEnhancementController.OnChangeSacrifice");
			// The material is committed once, then tapped again in a second sacrifice round. The
			// test expects that second tap to leave the button usable.
			enhancement.OnCellTap(material);
			Host.Execute("tap MonsterEnhancementController.OnCommitMaterial");
			Host.Execute("tap MonsterEnhancementController.OnChangeSacrifice");
			enhancement.OnCellTap(material);
			Host.Execute("tap MonsterEnhancementController.OnReturn");
			// Returning from the second round must not leave the enhancement button disabled.
			Assert.True(enhancement.enhancementExecuteButton.interactable);
		}

		[Fact]
		public void ProtectedMonsterIsRefusedForSale()
		{
			// The player's only monster is protected, so sell mode has nothing it may select.
			SignInTo("MonsterList", p => p.Monsters[0].Protection = true);
			var cell = UnityEngine.Object.FindObjectsOfType<UserMonsterCellController>().First(c => c.WrappedUserMonster != null);
			Host.Execute("tap MonsterCatalogController.OnChangeSellMode");
			UnityEngine.Object.FindObjectOfType<MonsterCatalogController>().OnCellTap(cell);
			Host.Execute("tap MonsterCatalogSellController.OnSellExec");
			Assert.Contains("売却するキャラクターが選択されていません", Host.Show());
			// The sale is refused, and the monster is still there.
			Assert.Single(Player.Monsters);
		}

		[Fact]
		public void SellsAMonsterForGold()
		{
			SignInTo("MonsterList", p => p.AddMonster(2));
			var gold = Player.Gold;
			// The leader is avoided so that the chosen cell can be sold.
			var cell = UnityEngine.Object.FindObjectsOfType<UserMonsterCellController>().First(c => c.WrappedUserMonster?.UserMonster.id != Player.LeaderUserMonsterId);
			Host.Execute("tap MonsterCatalogController.OnChangeSellMode");
			UnityEngine.Object.FindObjectOfType<MonsterCatalogController>().OnCellTap(cell);
			Host.Execute("tap MonsterCatalogSellController.OnSellExec");
			Host.Execute("tap MonsterSellConfirmOverlayWindowController.OnOk");
			Host.Settle();
			Assert.Equal(gold + 350, Player.Gold);
			// Only one monster is left in the local store.
			Assert.Single(new UserMonsterDao().SelectAll());
		}

		[Fact]
		public void EvolutionDirectorPlaysTheStoredEvolutionAndReturnsToTheList()
		{
			// The first monster is set to level 3 with exp 250 before sign-in, and a second
			// monster is added.
			SignInTo("EvolutionMonster", p => { p.Monsters[0].Level = 3; p.Monsters[0].Exp = 250; p.AddMonster(2); });
			UnityEngine.Object.FindObjectOfType<MonsterEvolutionController>().OnCellTap(CellOf(1));
			Host.Execute("tap MonsterEvolutionConfirmController.OnEvolutionExec");
			Host.Execute("tap EvolutionButton");
			RunUntilScene("EvolutionDirector");
			Host.Execute("wait 10");
			Host.Execute("tap nextStepButtons0");
			// The director's playback is long, hence the longer limit of 60 seconds.
			RunUntilScene("EvolutionMonster", 60);
			// The monster became master 4, on the server and locally.
			Assert.Equal(4, Player.Monsters.Single().MonsterId);
			Assert.Equal(4, new UserMonsterDao().SelectAll().Single().monster.id);
			Host.Execute("tap MonsterEvolutionController.OnExecReturn");
			RunUntilScene("Home");
		}

		[Fact]
		public void EvolutionDirectorPlaysTheStoredResultThenShowsTheEvolutionList()
		{
			SignInToGacha();
			var before = new UserMonsterDao().SelectAll()[0];
			// The after monster keeps the before one's id, love level, got time and ability slots,
			// but takes master 4 from the album at level 1.
			var after = new UserMonster { id = before.id, level = 1, skill1Level = 1, currentLoveLevel = before.currentLoveLevel, gotTime = before.gotTime, foodAbilityIds = before.foodAbilityIds,
				monster = new AlbumMonsterDao().SelectAll().First(a => a.monster.id == 4).monster };
			// The result is put in memory storage directly, with no evolution request, so the
			// director plays only what it finds stored.
			MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.EvolutionResult, new EvolutionResult { before = before, after = after, isFirst = true });
			Load("EvolutionDirector");
			Host.Execute("wait 10");
			Host.Execute("tap nextStepButtons0");
			RunUntilScene("EvolutionMonster", 60);
			// The director clears the stored result once it has played.
			Assert.False(MemoryStorageManager.Instance.Load<EvolutionResult>(MemoryStorageManager.StorageKey.EvolutionResult).IsDefined());
		}
	}
}
