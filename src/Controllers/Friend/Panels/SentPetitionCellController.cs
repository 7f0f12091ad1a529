/*
 * Shows one outgoing friend request as a list cell with a button for cancelling it. Initialize
 * stores the request, pairs the requested user's leader monster with its parameter record, wires
 * the cancel button to the caller's callback and adds a rank badge when that user has one. Render
 * then uses that stored state to fill in the monster icon, level, name, last-login text and skill
 * icons. Initialize has to come before Render, because Render reads the wrapped monster that
 * Initialize creates.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Controllers.Common;
using System.Collections.Generic;
using System;
using Selririx.Moefan.Controllers.CastleQuest;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Controllers.Friend.Panels
{

    /// <summary>
    /// フレンドキャンセル（申請中）のセルコントローラ.
    /// </summary>
	public class SentPetitionCellController : SelririxMonoBehaviour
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
		public Button cancelButton;
        public GameObject castleCompletedBadgeArea;
        public GameObject castleCompletedBadgePrefab;
		#endregion

		// フレンド申請中ユーザーエンティティ
		private UserFriendSentPetition petition;
		/// <summary>
		/// Leader monster of the requested user combined with its parameter record; created in
		/// Initialize and used by Render.
		/// </summary>
		private WrappedUserMonster wrappedUserMonster;

        /// <summary>
        /// 処理を初期化する.
        /// </summary>
		public void Initialize(UserFriendSentPetition petition, Action<UserFriendSentPetition> onCancel)
		{
			this.petition = petition;
			ConfigurationDao configurationDao = new ConfigurationDao();
			MonsterParameterDao monsterParameterDao = new MonsterParameterDao(configurationDao);			
			// The lookup takes the monster field of the requested user's leader monster, and its
			// result feeds the wrapper on the next line.
			MonsterParameter monsterParameter = monsterParameterDao.FindBy(this.petition.user.leaderUserMonster.monster).Get();			
			this.wrappedUserMonster = new WrappedUserMonster(this.petition.user.leaderUserMonster, monsterParameter);

			// 「キャンセル」ボタンを押下する.
			cancelButton.onClick.AddListener( () => {
				// The whole request is passed back, so the caller controls what cancelling does.
				onCancel(this.petition);
			});

            // 巣をクリアしている場合は、ダンジョンクリアバッジを表示する
            if(petition.user.GetCastleCompletedRank() != User.CastleCompletedRank.NotRanked)
            {
                GameObject g = GameObject.Instantiate (castleCompletedBadgePrefab) as GameObject;
                // With false, the badge keeps its local layout inside the badge area and does not
                // preserve its world position.
                g.transform.SetParent(castleCompletedBadgeArea.transform, false);

                g.GetComponent<CastleQuestBadgeController>().SetCastleCompletedRank(petition.user.GetCastleCompletedRank());
            }

		}

        /// <summary>
        /// 表示する.
        /// </summary>
        public void Render()
        {
			// モンスターアイコン
			userMonsterCellController.SetMonster(this.wrappedUserMonster);
			// Set between SetMonster and LoadImage so that this image load sees the flag.
			userMonsterCellController.AnSyncImageLoad = true;
			userMonsterCellController.LoadImage();
			userMonsterCellController.MarkableProtect = false;
			userMonsterCellController.MarkableFavorite = false;					
			//レアリティ or レベル
			userMonsterCellController.InfoType = UserMonsterCellController.Info.LevelOrRarity;
			// Mark and info updates run after the flags and info type above are set, so they
			// reflect those values.
			userMonsterCellController.UpdateMark();
			userMonsterCellController.UpdateInfo();

			// レベル・ユーザ名
			levelText.text = string.Format("Lv.{0}", petition.user.level);
			nameText.text = string.Format("{0}", petition.user.GetNickname());

			// 	最終ログイン時間
			this.lastLoginedText.text = string.Format("最終ログイン：({0})", this.GetLastAccessedTime());

			// The first list keeps the three ordinary slots in order for positional matching with
			// the skills; the second also includes the leader slot so all four can be reset.
			List<SkillIconCellController> skillIconCellControllers = new List<SkillIconCellController> { skill1CellController, skill2CellController, skill3CellController};
			List<SkillIconCellController> skillIconAllCellControllers = new List<SkillIconCellController> { skill1CellController, skill2CellController, skill3CellController, leaderSkillCellController};

			// スキルアイコン.
			foreach (SkillIconCellController controller in skillIconAllCellControllers)
			{
					// All slots are reset first, so a slot whose skill is missing or null keeps
					// none of its earlier contents.
					controller.Reset();
			}

			List<UserSkill> skills = this.wrappedUserMonster.Skills;
			for (int i = 0; i < skills.Count; i++)
			{
					if (skills[i] != null)
					{
							// The skill at index i goes to slot i, so the skill list must not hold
							// more than three entries.
							skillIconCellControllers[i].SetSkill(skills[i]);
					}
			}

			Option<UserSkill> leaderSkillOption = this.wrappedUserMonster.LeaderSkill;
			if (leaderSkillOption.IsDefined()) {
					// Without a leader skill, the leader slot stays in its reset state.
					this.leaderSkillCellController.SetSkill(leaderSkillOption.Get());
			}
        }

		/// <summary>
		/// 最終ログイン時間を取得して、時間差を示した文字列を返却
		/// </summary>
		/// <returns>The last accessed time.</returns>
		private string GetLastAccessedTime(){
			TimeSpan elapsedTime = DateTime.Now - petition.user.LastAccessedTime;

			// Only the largest nonzero unit is shown, truncated: 2 days 3 hours gives 2日前, 45
			// minutes gives 45分前, and less than a minute gives たった今.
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
