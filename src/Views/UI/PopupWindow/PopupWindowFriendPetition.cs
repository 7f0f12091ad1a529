/*
 * Fills a friend-request popup for the user who acted as helper. Initialize puts the helper's
 * nickname in the title and name fields, wraps their leader monster with its looked-up parameters,
 * sets up the monster cell, adds a castle badge when the user is ranked, and then fills the skill
 * icons from the same wrapped monster.
 */
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.CastleQuest;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.UI.PopupWindow
{
    public class PopupWindowFriendPetition : SelririxMonoBehaviour
    {
        public Text titleText;
        public Text userNameText;
        public GameObject castleCompletedBadgeArea;
        public GameObject castleCompletedBadgePrefab;
        public List<SkillIconCellController> skillIconCellControllers;
        public SkillIconCellController leaderSkillIconCellController;
        public UserMonsterCellController userMonsterCellController;

        public void Initialize(UserQuestHelper helperUser)
        {
            titleText.text = "助っ人してくれた「{0}」さんに\nフレンド申請を送りましょう！".Formats(helperUser.user.GetNickname());
            userNameText.text = helperUser.user.GetNickname();

            var configuraiton = new ConfigurationDao();
            var userMonster = helperUser.user.leaderUserMonster;
            var monsterParameterDao = new MonsterParameterDao(configuraiton);
            // The parameter lookup and the wrapped monster are built here because both the monster
            // cell and InitializeSkillIcons read from the same WrappedUserMonster.
            var monsterParameter = monsterParameterDao.FindBy(userMonster).GetOrException();
            var wrappedUserMonster = new WrappedUserMonster(userMonster, monsterParameter);

            userMonsterCellController.AutoImageLoad = true;
            userMonsterCellController.SetMonster(wrappedUserMonster);
            // The mark and info flags are set before UpdateMark and UpdateInfo because those calls
            // apply the current settings, so this cell shows no protect or favorite mark and shows
            // the level.
            userMonsterCellController.MarkableProtect = false;
            userMonsterCellController.MarkableFavorite = false;
            userMonsterCellController.InfoType = UserMonsterCellController.Info.Level;
            userMonsterCellController.UpdateMark();
            userMonsterCellController.UpdateInfo();

            // The badge is created only for a rank other than NotRanked, and it is parented with
            // worldPositionStays false so it takes the badge area's local layout.
            if (helperUser.user.GetCastleCompletedRank() != User.CastleCompletedRank.NotRanked)
            {
                var castleQuestBadge = Instantiate(castleCompletedBadgePrefab);
                castleQuestBadge.transform.SetParent(castleCompletedBadgeArea.transform, false);
                castleQuestBadge.GetComponent<CastleQuestBadgeController>().SetCastleCompletedRank(helperUser.user.GetCastleCompletedRank());
            }

            InitializeSkillIcons(wrappedUserMonster);
        }

        private void InitializeSkillIcons(WrappedUserMonster monster)
        {
            List<UserSkill> userSkills = monster.Skills;
            // Skill i goes to controller i, so skillIconCellControllers must have at least as many
            // entries as the monster has skills, and any extra controllers are left untouched.
            for (int skillIdx = 0; skillIdx < userSkills.Count; skillIdx++)
            {
                UserSkill skill = userSkills[skillIdx];
                SkillIconCellController skillIconCellController = skillIconCellControllers[skillIdx];
                skillIconCellController.SetSkill(skill);
            }
            // LeaderSkill is consumed through Each, and the leader icon is set once for each value
            // it yields.
            monster.LeaderSkill.Each(s =>
            {
                leaderSkillIconCellController.SetSkill(s);
            });
        }
    }
}
