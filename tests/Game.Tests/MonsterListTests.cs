using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.MonsterList;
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
	public class MonsterListTests : SignedInTest
	{
		void SignInTo(string scene, Action<Player> setUp = null)
		{
			SignInToGacha(setUp);
			Load(scene);
		}

		static WrappedUserMonster Wrapped(long id, int rarity, int level, string element, int love = 1, int plus = 0, int food = 0)
		{
			var monster = new Monster { id = id, name = "m" + id, category = "Normal", rarity = rarity, element = element, displayOrder = id,
				minLifePoint = 100, maxLifePoint = 300, minAttackPower = 100, maxAttackPower = 300, minCurePower = 100, maxCurePower = 300, minSpeed = 100, maxSpeed = 300 };
			var parameter = new MonsterParameter { rarity = rarity, category = "Normal", baseGrownExp = 100, enhancementGold = 100, baseGold = 300,
				levels = new List<MonsterLevel> { new MonsterLevel { level = 1, exp = 0 }, new MonsterLevel { level = 2, exp = 100 }, new MonsterLevel { level = 3, exp = 250 } } };
			var userMonster = new UserMonster { id = id, monster = monster, level = level, exp = parameter.levels[level - 1].exp, gotTime = new DateTime(2020, 1, 1).AddDays(id).ToString("yyyy-MM-dd HH:mm:ss"),
				currentLoveLevel = new MonsterLoveLevel { level = love }, lifePointPlus = plus, attackPowerPlus = plus, curePowerPlus = plus, speedPlus = plus,
				foodAbilityIds = Enumerable.Range(0, 3).Select(i => i < food ? 1L : 0L).ToList() };
			return new WrappedUserMonster(userMonster, parameter);
		}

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
			Assert.Equal(175, calculator.GetTotalExp());
			Assert.Equal(100 * 2 * 2, calculator.GetTotalNeedGold());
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
			var sorter = (MonsterListSortOptionController)new GameObject("sort").AddComponent(sortController);
			sorter.Sort(monsters);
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
			var monsters = new[] { "Fire", "Water", "Air" }.Select((e, i) => Wrapped(i + 1, i + 3, 1, e, i + 1)).ToList();
			var filter = (MonsterListFilterOptionController)new GameObject("filter").AddComponent(filterController);
			Assert.Equal(kept, string.Join(",", filter.Filter(monsters).Select(m => m.UserMonster.id)));
		}

		UserMonsterCellController CellOf(long monsterId)
		{
			return UnityEngine.Object.FindObjectsOfType<UserMonsterCellController>().First(c => c.WrappedUserMonster?.Monster.id == monsterId);
		}









	}
}
