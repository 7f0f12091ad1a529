/*
 * Shows one recommended user as a list cell with a button for sending a friend request. Initialize
 * stores the user, pairs the user's leader monster with its parameter record, hooks the button to
 * the caller's callback and adds a rank badge when the user has one. Render then reads that stored
 * state to fill in the monster icon, level, name, last-login text and skill icons. Initialize must
 * run before Render, because Render relies on the wrapped monster that Initialize builds.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using System.Collections.Generic;
using System;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Controllers.Friend.Panels
{

    /// <summary>
    /// おすすめフレンドのセル.
    /// </summary>
	public class RecommendFriendCellController : SelririxMonoBehaviour
    {

		#region UI コンポーネント
		// モンスターアイコンコントローラ
		public UserMonsterCellController userMonsterCellController;
		public Text levelText;
		public Text nameText;
		public SkillIconCellController skill1CellController;
		public SkillIconCellController skill2CellController;
		public SkillIconCellController skill3CellController;
		public SkillIconCellController leaderSkillCellController;
		public Text lastLoginedText;
		public Button sendPetitionButton;
        public GameObject castleCompletedBadgeArea;
        public GameObject castleCompletedBadgePrefab;
		#endregion

		// おすすめフレンドエンティティ.
		private SimpleUser recommendFriend;
		/// <summary>
		/// Leader monster joined with its parameter record; built in Initialize and read by Render.
		/// </summary>
		private WrappedUserMonster wrappedUserMonster;

        /// <summary>
        /// 処理を初期化する.
        /// </summary>
		public void Initialize(SimpleUser recommendFriend, Action<SimpleUser> onSendPetition)
        {
			this.recommendFriend = recommendFriend;
			ConfigurationDao configurationDao = new ConfigurationDao();
			MonsterParameterDao monsterParameterDao = new MonsterParameterDao(configurationDao);			
			// The parameter lookup is keyed by the leader monster's monster field, and its result
			// feeds the wrapper built on the next line.
			MonsterParameter monsterParameter = monsterParameterDao.FindBy(this.recommendFriend.leaderUserMonster.monster).Get();			
			this.wrappedUserMonster = new WrappedUserMonster(this.recommendFriend.leaderUserMonster, monsterParameter);

			// 「申請する」ボタンを押下する.
			sendPetitionButton.onClick.AddListener( () => {
				// The callback receives the stored user, so the caller decides what sending the
				// request does.
				onSendPetition(this.recommendFriend);
			});

            // 巣をクリアしている場合は、ダンジョンクリアバッジを表示する
            if(recommendFriend.GetCastleCompletedRank() != User.CastleCompletedRank.NotRanked)
            {
                GameObject g = GameObject.Instantiate (castleCompletedBadgePrefab) as GameObject;
                // Passing false keeps the badge's local position and scale relative to the badge
                // area instead of preserving its world position.
                g.transform.SetParent(castleCompletedBadgeArea.transform, false);

                g.GetComponent<CastleQuest.CastleQuestBadgeController>().SetCastleCompletedRank(recommendFriend.GetCastleCompletedRank());
            }
		}

       /// <summary>
        /// 表示する.
        /// </summary>
        public void Render()
        {
			// モンスターアイコン
			userMonsterCellController.SetMonster(this.wrappedUserMonster);
			// Set after SetMonster and before LoadImage so that this load uses the flag.
			userMonsterCellController.AnSyncImageLoad = true;
			userMonsterCellController.LoadImage();
			userMonsterCellController.MarkableProtect = false;
			userMonsterCellController.MarkableFavorite = false;					
			//レアリティ or レベル
			userMonsterCellController.InfoType = UserMonsterCellController.Info.LevelOrRarity;
			// Marks and info are refreshed only after the flags and info type above are set, so
			// both refreshes pick up the new values.
			userMonsterCellController.UpdateMark();
			userMonsterCellController.UpdateInfo();

			// レベル・ユーザ名
			levelText.text = string.Format("Lv.{0}", recommendFriend.level);
			nameText.text = string.Format("{0}", recommendFriend.GetNickname());

			// 	最終ログイン時間
			this.lastLoginedText.text = string.Format("最終ログイン：({0})", this.GetLastAccessedTime());

			// Holds only the three ordinary slots, in order, so they can be matched to the skill
			// list by position; the second list adds the leader slot so all four can be reset
			// together.
			List<SkillIconCellController> skillIconCellControllers = new List<SkillIconCellController> { skill1CellController, skill2CellController, skill3CellController};
			List<SkillIconCellController> skillIconAllCellControllers = new List<SkillIconCellController> { skill1CellController, skill2CellController, skill3CellController, leaderSkillCellController};

			// スキルアイコン.
			foreach (SkillIconCellController controller in skillIconAllCellControllers)
			{
					// Every slot is cleared first, so a slot with no skill or a null skill shows
					// none of its earlier contents.
					controller.Reset();
			}

			List<UserSkill> skills = this.wrappedUserMonster.Skills;
			for (int i = 0; i < skills.Count; i++)
			{
					if (skills[i] != null)
					{
							// Skill i fills slot i, which requires the skill list to hold no more
							// than three entries.
							skillIconCellControllers[i].SetSkill(skills[i]);
					}
			}

			Option<UserSkill> leaderSkillOption = this.wrappedUserMonster.LeaderSkill;
			if (leaderSkillOption.IsDefined()) {
					// The leader slot stays in its reset state when the monster has no leader
					// skill.
					this.leaderSkillCellController.SetSkill(leaderSkillOption.Get());
			}
        }

		/// <summary>
		/// 最終ログイン時間を取得して、時間差を示した文字列を返却
		/// </summary>
		/// <returns>The last accessed time.</returns>
		private string GetLastAccessedTime(){
			TimeSpan elapsedTime = DateTime.Now - recommendFriend.LastAccessedTime;

			// Reports only the largest nonzero unit, truncated: 1 day 5 hours gives 1日前, 3 hours
			// 40 minutes gives 3時間前, and anything under one minute falls through to たった今.
			if(0 != elapsedTime.Days)
			{
				return string.Format("{0}日前", elapsedTime.Days);
			}
			else if(0 != elapsedTime.Hours)
			{
				return string.Format("{0}時間前", elapsedTime.Hours);
			}
			else if(0 != elapsedTime.Minutes)
			{
				return string.Format("{0}分前", elapsedTime.Minutes);
			}
            else
			{
				return "たった今";
			}
		}
    }
}
