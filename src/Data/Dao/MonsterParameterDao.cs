/*
 * Resolves a monster's gold and exp parameters and its level table. Enemies get a parameter built
 * on the spot from their level, rarity, sub-category and exp, with the level cap taken from the
 * stored Configuration. Every other category is looked up in MonsterParameter.dat by rarity,
 * category and sub-category. All three FindBy overloads share this split, and only the UserMonster
 * overload passes a real level and exp.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using JsonFx.Json;
using UnityEngine;

namespace Selririx.Moefan.Data.Dao
{
	public class MonsterParameterDao : DaoListBase<MonsterParameter>
	{
		/// <summary>
		/// Supplies the enemy level cap for the parameters built here.
		/// </summary>
		private ConfigurationDao configurationDao;

		public MonsterParameterDao(ConfigurationDao configurationDao) : base("MonsterParameter.dat")
		{
			this.configurationDao = configurationDao;
		}
		
		private Option<MonsterParameter> FindByRarityAndCategoryAndSubCategory(int rarity,
			Monster.Category category, int subCategory)
		{
			return Find(l => l.rarity == rarity && l.GetCategory() == category && l.subCategory == subCategory);
		}


		public Option<MonsterParameter> FindBy(UserMonster userMonster)
		{
			// Enemy parameters always come back as Some, since they are never looked up in the
			// file.
			if( userMonster.monster.GetCategory() == Monster.Category.Enemy)
			{
				return new Some<MonsterParameter>( CreateMonsterParameterForEnemey(userMonster.level, userMonster.monster.rarity, userMonster.monster.subCategory, userMonster.exp ));
			}
			return FindBy( userMonster.monster );
		}


        public Option<MonsterParameter> FindBy(Monster monster)
        {
			// 敵は「Monster.rarity」から取得
			if( monster.GetCategory() == Monster.Category.Enemy)
			{
				return new Some<MonsterParameter>( CreateMonsterParameterForEnemey(1, monster.rarity, monster.subCategory, 0 ));
			}

            return FindByRarityAndCategoryAndSubCategory(monster.rarity, monster.GetCategory(), monster.subCategory);
        }

        public Option<MonsterParameter> FindBy(SimpleMonster simpleMonster)
        {
			// 敵は「SimpleMonster.rarity」から取得
			if( simpleMonster.GetCategory() == Monster.Category.Enemy)
			{
				return new Some<MonsterParameter>( CreateMonsterParameterForEnemey(1, simpleMonster.rarity, simpleMonster.subCategory, 0 ));
			}
			return FindByRarityAndCategoryAndSubCategory(simpleMonster.rarity, simpleMonster.GetCategory(), simpleMonster.subCategory);
        }
		
		private MonsterParameter CreateMonsterParameterForEnemey(int level, int rarity, int subCategory, long currentExp)
		{
			var monsterParameter = new MonsterParameter();
			monsterParameter.baseGold = 0;
			monsterParameter.baseGrownExp = 0;
			monsterParameter.category = Monster.Category.Enemy.ToString();
			monsterParameter.enhancementGold = 0;
			monsterParameter.levels = new List<MonsterLevel>();
			monsterParameter.rarity = rarity;
			monsterParameter.subCategory = subCategory;

			var configurationOption = configurationDao.Load ();
			// 300 is the cap used when no Configuration is stored.
			int enemyMaxLevel = 300;
			long endLevelExp = currentExp + 1;
			if(configurationOption.IsDefined())
			{
				enemyMaxLevel = configurationOption.Get().enemyMaxLevel;
			}

			var monsterLevel1 = new MonsterLevel();
			monsterLevel1.level = 1;
			monsterLevel1.exp = 0;
			monsterParameter.levels.Add(monsterLevel1);

			// A current-level entry is added only below the cap; level 50 with exp 1200 and cap
			// 300 gives levels (1,0), (50,1200), (300,1201).
			if( enemyMaxLevel != level )
			{
				var monsterLevelCurrent = new MonsterLevel();
				monsterLevelCurrent.level = level;
				monsterLevelCurrent.exp = currentExp;
				monsterParameter.levels.Add(monsterLevelCurrent);
			}
			else
			{
				// At the cap, the last entry takes the current exp itself; level 300 with exp 5000
				// gives (1,0), (300,5000).
				endLevelExp = currentExp;
			}

			// For the overloads that pass level 1 and exp 0 under cap 300, the list is (1,0),
			// (1,0), (300,1).
			var monsterLevel2 = new MonsterLevel();
			monsterLevel2.level = enemyMaxLevel;
			monsterLevel2.exp = endLevelExp;
			monsterParameter.levels.Add(monsterLevel2);
			
			return monsterParameter;
		}
	}
}
