/*
 * Displays one friend entry. Initialize stores the friend, builds a WrappedUserMonster from the
 * friend's leader monster and its looked-up parameters, wires the remove button to the caller's
 * callback, and adds a castle badge when the user is ranked. Render then pushes that wrapped
 * monster, the level, nickname, last-login age and skill icons into the widgets. Render reads the
 * state Initialize sets, so Initialize must run first.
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
	/// フレンドリスト側のセル
	/// </summary>
	public class FriendCellController : SelririxMonoBehaviour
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
		/// 削除ボタン
		/// </summary>
		public Button removeButton;

		/// <summary>
		/// Parent under which the castle completion badge instance is placed.
		/// </summary>
		public GameObject castleCompletedBadgeArea;

		/// <summary>
		/// Prefab cloned in Initialize only when the user's castle completed rank is not NotRanked.
		/// </summary>
		public GameObject castleCompletedBadgePrefab;

		/// <summary>
		/// フレンド情報
		/// </summary>
		private UserFriend friend = null;

		/// <summary>
		/// フレンドフレーム情報
		/// </summary>
		private WrappedUserMonster wrappedUserMonster;

		/// <summary>
		/// フレンド情報を初期化します。
		/// </summary>
		public void Initialize(UserFriend friend, Action<UserFriend> onRemove)
		{
			this.friend = friend;
			var ConfigurationDao = new ConfigurationDao();
			var monsterParameterDao = new MonsterParameterDao(ConfigurationDao);
			var monsterParameter = monsterParameterDao.FindBy(this.friend.user.leaderUserMonster.monster).Get();

			// Combines the friend's own leader monster with the parameters found for its monster;
			// Render reads this wrapped value for the cell and the skills.
			wrappedUserMonster = new WrappedUserMonster(this.friend.user.leaderUserMonster, monsterParameter);


			// 削除ボタンを押したら、押したことを通知
			removeButton.onClick.AddListener(() =>
			{
				// The lambda reads this.friend at click time and hands the stored friend back to
				// the caller.
				onRemove(this.friend);
			});

			if (friend.user.GetCastleCompletedRank() != User.CastleCompletedRank.NotRanked) {
				var castleCompletedBadge = Instantiate(castleCompletedBadgePrefab);
				// Passing false for worldPositionStays keeps the prefab's local layout relative to
				// the badge area rather than its world position.
				castleCompletedBadge.transform.SetParent(castleCompletedBadgeArea.transform, false);
				castleCompletedBadge.GetComponent<CastleQuestBadgeController>().SetCastleCompletedRank(friend.user.GetCastleCompletedRank());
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
			// The protect, favorite and info settings assigned just above take effect in this call
			// and in UpdateInfo, so they must be set first.
			userMonsterCellController.UpdateMark();
			userMonsterCellController.UpdateInfo();

			levelText.text = string.Format("Lv.{0}", this.friend.user.level);
			nameText.text = string.Format("{0}", this.friend.user.GetNickname());
			lastLoginedText.text = string.Format("最終ログイン：({0})", GetLastAccessedTime());

			// Regular skills map by position onto these three widgets only; the leader skill
			// widget is handled separately below.
			List<SkillIconCellController> skillCellControllers = new List<SkillIconCellController> { skill1CellController, skill2CellController, skill3CellController };
			List<SkillIconCellController> skillWidgets = new List<SkillIconCellController> { skill1CellController, skill2CellController, skill3CellController, leaderSkillCellController };

			// スキルの初期化
			foreach (var widget in skillWidgets)
			{
				// Clearing every slot first means a slot with no skill, or a missing leader skill,
				// shows empty rather than any earlier value.
				widget.Reset();
			}

			// 保持しているスキルの描画
			var skills = this.wrappedUserMonster.Skills;
			for (int i = 0; i < skills.Count; i++)
			{
				// Skill i goes to widget i, and a null entry leaves that widget in its reset
				// state; for example, skills [A, null, C] fill slots 1 and 3.
				if (skills[i] != null)
				{
					skillCellControllers[i].SetSkill(skills[i]);
				}
			}

			// リーダースキルが存在する場合はリーダースキルスロットに描画
			var leaderSkill = this.wrappedUserMonster.LeaderSkill;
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
			// Each check below uses a single TimeSpan component, so the largest nonzero unit wins:
			// 1 day 5 hours gives 1日前, 0 days 2 hours 45 minutes gives 2時間前, and under one minute
			// falls through to たった今.
			TimeSpan timeSpen = DateTime.Now - this.friend.user.LastAccessedTime;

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
