/*
 * Displays one received friend request in the same layout as the friend list cell. Initialize
 * keeps the petition, wraps the requester's leader monster with its looked-up parameters, hooks
 * the approve and refuse buttons to the caller's callbacks, and adds a castle badge for ranked
 * users. Render fills the monster cell, texts and skill icons from that state, so it depends on
 * the wrapped monster built in Initialize. The Petition property exposes the stored request.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.CastleQuest;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Friend.Panels
{
	/// <summary>
	/// フレンドリクエスト側のセル
	/// </summary>
	public class ReceivedPetitionCellController : SelririxMonoBehaviour
	{
		/// <summary>
		/// モンスター表示用のウィジェット
		/// </summary>
		public UserMonsterCellController userMonsterCellController;

		/// <summary>
		/// フレンドモンスターレベル表示用テキスト
		/// </summary>
		public Text levelText;

		/// <summary>
		/// フレンド名表示用テキスト
		/// </summary>
		public Text nameText;

		/// <summary>
		/// スキル1覧ウィジェット
		/// </summary>
		public SkillIconCellController skill1CellController;

		/// <summary>
		/// スキル2覧ウィジェット
		/// </summary>
		public SkillIconCellController skill2CellController;

		/// <summary>
		/// スキル3覧ウィジェット
		/// </summary>
		public SkillIconCellController skill3CellController;

		/// <summary>
		/// リーダースキル表示用ウィジェット
		/// </summary>
		public SkillIconCellController leaderSkillCellController;

		/// <summary>
		/// 最終ログイン表示用テキスト
		/// </summary>
		public Text lastLoginedText;

		/// <summary>
		/// 承認ボタン
		/// </summary>
		public Button apploveButton;

		/// <summary>
		/// 拒否ボタン
		/// </summary>
		public Button refuseButton;

		/// <summary>
		/// Container that becomes the parent of the instantiated castle badge.
		/// </summary>
		public GameObject castleCompletedBadgeArea;

		/// <summary>
		/// Cloned only when the requester's castle completed rank differs from NotRanked.
		/// </summary>
		public GameObject castleCompletedBadgePrefab;

		/// <summary>
		/// フレンド申請情報
		/// </summary>
		private UserFriendReceivedPetition petition;

		/// <summary>
		/// フレンドフレーム情報
		/// </summary>
		private WrappedUserMonster wrappedUserMonster;

		/// <summary>
		/// 初期化された、フレンド申請情報を返します
		/// </summary>
		/// <value>The petition.</value>
		public UserFriendReceivedPetition Petition {
			// Null until Initialize has stored a petition.
			get {
				return petition;
			}
		}

		/// <summary>
		/// フレンド申請情報を初期化します。
		/// </summary>
		public void Initialize(UserFriendReceivedPetition petition, System.Action<UserFriendReceivedPetition> onApplove, System.Action<UserFriendReceivedPetition> onRefuse)
		{
			this.petition = petition;
			var ConfigurationDao = new ConfigurationDao();
			var monsterParameterDao = new MonsterParameterDao(ConfigurationDao);
			var monsterParameter = monsterParameterDao.FindBy(this.petition.user.leaderUserMonster.monster).Get();

			// Combines the requester's own leader monster with the parameters found for its
			// monster, for use by Render.
			wrappedUserMonster = new WrappedUserMonster(this.petition.user.leaderUserMonster, monsterParameter);

			// 承認ボタンを押したら、押したことを通知
			apploveButton.onClick.AddListener(() =>
			{
				// Both handlers pass back this.petition, so the approve and refuse callbacks
				// receive the same request object that Petition returns.
				onApplove(this.petition);
			});

			// 拒否ボタンを押したら、押したことを通知
			refuseButton.onClick.AddListener(() =>
			{
				onRefuse(this.petition);
			});

			if (petition.user.GetCastleCompletedRank() != User.CastleCompletedRank.NotRanked) {
				var castleCompletedBadge = Instantiate(castleCompletedBadgePrefab);
				// With worldPositionStays false, the badge keeps its prefab-local position, scale
				// and rotation inside the area.
				castleCompletedBadge.transform.SetParent(castleCompletedBadgeArea.transform, false);
				castleCompletedBadge.GetComponent<CastleQuestBadgeController>().SetCastleCompletedRank(petition.user.GetCastleCompletedRank());
			}
		}

		/// <summary>
		/// レンダリングします。
		/// </summary>
		public void Render()
		{
			// ウィジェットにデータをセットします。
			userMonsterCellController.SetMonster(wrappedUserMonster);

			// 直接描画する
			userMonsterCellController.AnSyncImageLoad = true;
			userMonsterCellController.LoadImage();
			userMonsterCellController.MarkableProtect = false;
			userMonsterCellController.MarkableFavorite = false;
			userMonsterCellController.InfoType = UserMonsterCellController.Info.LevelOrRarity; // レベル表記に変更
			// The protect, favorite and info settings assigned above are applied by this call and
			// by UpdateInfo, so they must be set first.
			userMonsterCellController.UpdateMark();
			userMonsterCellController.UpdateInfo();

			levelText.text = string.Format("Lv.{0}", this.petition.user.level);
			nameText.text = string.Format("{0}", this.petition.user.GetNickname());
			lastLoginedText.text = string.Format("最終ログイン：({0})", GetLastAccessedTime());

			// Regular skills map by index onto these three widgets; the four-widget list below,
			// which includes the leader slot, is used only for resetting.
			List<SkillIconCellController> skillCellControllers = new List<SkillIconCellController> { skill1CellController, skill2CellController, skill3CellController };
			List<SkillIconCellController> skillWidgets = new List<SkillIconCellController> { skill1CellController, skill2CellController, skill3CellController, leaderSkillCellController };

			// スキルの初期化
			foreach (var widget in skillWidgets)
			{
				// Resetting all four widgets first ensures that slots left without a skill in this
				// render show nothing from an earlier state.
				widget.Reset();
			}

			// 保持しているスキルの描画
			var skills = this.wrappedUserMonster.Skills;
			for (int i = 0; i < skills.Count; i++)
			{
				// A null entry at position i skips widget i and leaves it reset; for skills [null,
				// B], only the second slot is filled.
				if (skills[i] != null)
				{
					skillCellControllers[i].SetSkill(skills[i]);
				}
			}

			// リーダースキルが存在する場合はリーダースキルスロットに描画
			var leaderSkill = this.wrappedUserMonster.LeaderSkill;
			// LeaderSkill is an optional value, and the leader slot stays reset when it holds
			// nothing.
			if (leaderSkill.IsDefined())
			{
				this.leaderSkillCellController.SetSkill(leaderSkill.Get());
			}
		}

		/// <summary>
		/// 最終ログインからどれくらいたったのかを文字列で返します
		/// </summary>
		/// <returns>The accessed time.</returns>
		private string GetLastAccessedTime()
		{
			// Days, Hours and Minutes are components, not totals, so the first nonzero one is
			// reported: 3 days 10 hours reads 3日前, 40 minutes reads 40分前, and 30 seconds reads
			// たった今.
			TimeSpan timeSpen = DateTime.Now - this.petition.user.LastAccessedTime;

			// 日にちが経っている
			if (timeSpen.Days != 0)
			{
				return string.Format("{0}日前", timeSpen.Days);
			}

			// 時間が経っている
			if (timeSpen.Hours != 0)
			{
				return string.Format("{0}時間前", timeSpen.Hours);
			}

			// 分が経っている
			if (timeSpen.Minutes != 0)
			{
				return string.Format("{0}分前", timeSpen.Minutes);
			}

			return "たった今";
		}


	}
}
