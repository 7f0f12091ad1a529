/*
 * Keeps the monster album in an application-cached list store and answers whether a monster is
 * owned. Ownership lookups match on the monster's battle image id, while MarkOwned matches on the
 * monster's id. ConvertToUserMonster builds a max-level user monster from an album entry and its
 * parameters.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using JsonFx.Json;

namespace Selririx.Moefan.Data.Dao
{
	public class AlbumMonsterDao : ApplicationCachedDaoListBase<AlbumMonster>
	{
		public AlbumMonsterDao()
			: base("AlbumMonster.dat") { }

		public Option<AlbumMonster> FindOwnedByMonsterId(long monsterId)
		{
			// Returns the first owned entry whose battle image id equals the argument; unowned
			// entries are skipped even when they match.
			return Find(a => a.isOwned && a.monster.GetBattleImageId() == monsterId);
		}

		public bool IsOwnedByMonsterId(long id)
		{
			return FindOwnedByMonsterId (id).IsDefined ();
		}

		public void MarkOwned(List<Monster> monsters)
		{
			// An empty list returns before anything is loaded or saved.
			if(monsters.Count == 0)
			{
				return ;
			}
			var albumMonsters = SelectAll();
			// Flags only change from false to true here, never back; with album ids 10 and 20 and
			// monsters [20], only entry 20 is marked.
			albumMonsters.ForEach(a =>
			{
				if(!a.isOwned && monsters.Exists(m => m.id == a.monster.id))
				{
					a.isOwned = true;
				}
			});
			// The whole list is written back through the cache hook rather than Save.
			SaveToCache(albumMonsters);
		}

		public UserMonster ConvertToUserMonster(long userId, AlbumMonster albumMonster, MonsterParameter monsterParameter)
		{
			var userMonster = new UserMonster();
			userMonster.id = albumMonster.monster.id;
			userMonster.userId = userId;
			// Level is the parameter's max level, and exp is that level's threshold from the level
			// table.
			userMonster.level = monsterParameter.GetMaxLevel();
			userMonster.exp = monsterParameter.GetLevelByLevel(userMonster.level).Get().exp;
			userMonster.monster = albumMonster.monster;
			userMonster.currentLoveLevel = new MonsterLoveLevel() { level = 5 };
			// Both love-level fields refer to the same MonsterLoveLevel instance, set to level 5.
			userMonster.nextLoveLevel = userMonster.currentLoveLevel;
			userMonster.skill1Level = 1;
			userMonster.skill2Level = 1;
			userMonster.skill3Level = 1;
			return userMonster;
		}
	}
}
