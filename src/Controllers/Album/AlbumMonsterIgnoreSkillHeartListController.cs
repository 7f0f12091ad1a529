/*
 * Album list variant that leaves out monsters whose category test
 * IsCategorySkillHeartOrAllSkillHeart passes. It also builds each displayed user monster itself,
 * at level 1 with starting love and skill levels, instead of using the DAO conversion the base
 * list uses.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Album
{
    public class AlbumMonsterIgnoreSkillHeartListController : AlbumMonsterListController
    {
        protected override List<AlbumMonster> LoadAlbumMonster()
        {
            // FilterNot keeps only the entries for which the predicate is false, so the matching
            // categories are dropped.
            return this.albumMonsterDao.SelectAll().FilterNot(am => am.monster.IsCategorySkillHeartOrAllSkillHeart());
        }

        protected override UserMonster CreateUserMonster(long userId, AlbumMonster albumMonster, MonsterParameter monsterParameter)
        {
            UserMonster userMonster = new UserMonster();
            // Using the monster id as the user monster id is what lets the album window match a
            // tapped cell back to its entry.
            userMonster.id = albumMonster.monster.id;
            userMonster.userId = userId;
            userMonster.level = 1;
            // Exp is the value stored for level 1 in the parameter table; Get assumes that level
            // row exists.
            userMonster.exp = monsterParameter.GetLevelByLevel(userMonster.level).Get().exp;
            userMonster.monster = albumMonster.monster;
            userMonster.currentLoveLevel = new MonsterLoveLevel();
            userMonster.currentLoveLevel.level = 1;
            userMonster.nextLoveLevel = new MonsterLoveLevel();
            userMonster.nextLoveLevel.level = 2;
            userMonster.skill1Level = 1;
            userMonster.skill2Level = 1;
            userMonster.skill3Level = 1;

            return userMonster;
        }
    }
}
