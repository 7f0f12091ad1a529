/*
 * Drives the final check screen before a quest starts. Initalize creates the DAOs, sizes the team
 * layout from the area's capacity for the quest level, binds the mission displays and fills in the
 * quest info and team life point. Show attaches the optional friend monster and plays the
 * in-animation, while Hide does nothing until Show has run once. Member selection swaps the
 * confirm UI for the member-select controller and pushes an Android back-key action, which commit
 * or return later removes. The recommended-team popup builds a team from owned Normal monsters,
 * and starting a battle needs at least one set organized cell before onBattleExec is invoked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Dao;
using UniLinq;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Managers;
using Selririx.Framework;
using Selririx.Moefan.Controllers.TeamOrganization;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.QuestPreparation {
	using Quest = Selririx.Moefan.Models.Entities.Quest;
	/// <summary>
	/// クエスト確認
	/// </summary>
	public class QuestPreparationConfirmController : SelririxMonoBehaviour {

		// Header Text

		public string confirmHeaderTitle = "クエスト確認";
		public string confirmHeaderMessage = "クエスト前の最終確認をしよう。メンバーの変更もご自由に。";

		/// <summary>
		/// Header pair shown while member selection is active; OnMemberSelectCommit and ExecReturn
		/// switch back to the confirm pair.
		/// </summary>
		public string memberSelectHeaderTitle = "メンバー選択";
		public string memberSelectHeaderMessage = "メンバーを選択してください。";

		public GameObject userMonsterCellPrefab;

		public GameObject confirmUIObject;

		public QuestPreparationMemberSelectController questPreparationMemberSelectController;

		public TeamOrganizationLayoutController teamOrganizationLayoutController;

		public List<MissionCompleteController> missionCompleteControllers;

		public Text temaLifePointText;

		public Text areaNameText;

		public Text questNameText;

		public Text reduceQuestPointText;

		public GameObject osusumeSelectPopUpViewPrefab;

		public Text inrushConditionNameText;

		public Text inrushConditionDescriptionText;

		/// <summary>
		/// Invoked by OnBattleExec without a null check, so it must be assigned before that button
		/// can be used.
		/// </summary>
		public System.Action<TeamOrganizationLayoutController> onBattleExec;

		// 処理中に作られたキャッシュリスト

		private List<UserMonsterCellController> myCharacterCells;

		UserMonsterDao userMonsterDao;
		TeamOrgnaizationDao teamOrgnaizationDao;
		MonsterParameterDao monsterParameterDao;

		private Area area;
		private Quest quest;

		/// <summary>
		/// Decides what ExecReturn does: revert member selection, or go back to helper selection.
		/// </summary>
		private bool isMemberSelecting;

		/// <summary>
		/// Set by Initalize and cleared by the first in-animation, so Hide never plays an
		/// out-animation for content that was never shown.
		/// </summary>
		private bool isFirst;

		private QuestPreparationController questPreparationController;
		

		public void Initalize(Area area, Quest quest)
		{
			this.area = area;
			this.quest = quest;

			userMonsterDao = new UserMonsterDao();
			teamOrgnaizationDao = new TeamOrgnaizationDao();
			monsterParameterDao = new MonsterParameterDao(new ConfigurationDao());


			// Needs area and quest to be set first, because GetCapacity reads both fields.
			int capacity = GetCapacity();

			var teamOrganizationOption = teamOrgnaizationDao.FindByAreaIdAndLevel(quest.areaId, quest.level);

			teamOrganizationLayoutController.Initialize(capacity, teamOrganizationOption);

			// Indexes missionCompleteControllers by mission position, so that list needs at least
			// as many entries as quest.missions.
			for (int i = 0; i < quest.missions.Count; i++)
			{
				var missionCompleteController = missionCompleteControllers[i];
				missionCompleteController.SetMission(quest.missions[i], quest.id);
			}
			SetQuestInfo();
			SetTeamLifePoint();

			questPreparationMemberSelectController.Initalize();


			isFirst = true;
		}


		public void Show(QuestPreparationController questPreparationController, WrappedUserMonster friendWrappedUseMonster)
		{
			// Cleared on every Show so that a friend from an earlier visit does not stay when null
			// is passed.
			teamOrganizationLayoutController.UnsetFriendMonster();
			if (friendWrappedUseMonster != null)
			{
				teamOrganizationLayoutController.SetFriendMonster(friendWrappedUseMonster);
			}
			this.questPreparationController = questPreparationController;
			this.questPreparationController.SetHeaderText(confirmHeaderTitle, confirmHeaderMessage);
			SetQuestInfo();
			SetTeamLifePoint();
			PlayAllContentsAnimation(true);
		}

		/// <summary>
		/// Starts at 5 and takes the capacity whose level equals the quest level; if several match,
		/// the last one wins. For example, entries {level 1: 3, level 2: 4} with quest level 2 give
		/// 4, and no match gives 5.
		/// </summary>
		private int GetCapacity()
		{
			int capacity = 5;
			foreach (var areaTeamCapacity in area.capacities)
			{
				if (areaTeamCapacity.level == quest.level)
				{
					capacity = areaTeamCapacity.capacity;
				}
			}

			return capacity;
		}

		public void Hide()
		{
			if (isFirst)
			{
				return;
			}
			PlayAllContentsAnimation(false);
		}

		private void PlayAllContentsAnimation(bool isIn, System.Action callback = null)
		{
			var tweenPlayer = gameObject.GetComponent<BasicTweenPlayer>();
			if (isIn)
			{
				// The first in-animation marks the screen as shown, which lets Hide work from then
				// on.
				isFirst = false;
				tweenPlayer.StopCurrent();
				tweenPlayer.Play("In", callback);
			}
			else
			{
				tweenPlayer.StopCurrent();
				tweenPlayer.Play("RightOut", callback);
			}
		}

		private void PlayConfirmUIAnimation(bool isIn, System.Action callback = null)
		{
			// Only the confirm panel moves here; it leaves to the left, while the whole content
			// leaves to the right in PlayAllContentsAnimation.
			var tweenPlayer = confirmUIObject.GetComponent<BasicTweenPlayer>();
			if (isIn)
			{
				tweenPlayer.StopCurrent();
				tweenPlayer.Play("In", callback);
			}
			else
			{
				tweenPlayer.StopCurrent();
				tweenPlayer.Play("LeftOut", callback);
			}
		}

		private void SetQuestInfo()
		{
			areaNameText.text = area.name;
			questNameText.text = quest.name;

			// The point cost is worked out against this stored time, so overrides follow it and
			// not the device clock.
			var now = MemoryStorageManager.Instance.Load<DateTime>(MemoryStorageManager.StorageKey.NowForAreaQuestPointOverride).Get();
			var level = UserDataManager.Instance.CurrentUser.currentLevel.level;

			reduceQuestPointText.text = "{0}".Formats(area.GetOverriddenQuestPoint(level, quest.questPoint, now));
			if (area.HasOverriddenQuestPointRate(level, now))
			{
				// Yellow marks a quest point rate override active for the user's level at that
				// time.
				reduceQuestPointText.color = Color.yellow;
			}

			// Both texts become empty when the area has no inrush condition.
			inrushConditionNameText.text = area.QuestInrushCondition.Map(c => c.name).GetOrElse(string.Empty);
			inrushConditionDescriptionText.text = area.QuestInrushCondition.Map(c => c.description).GetOrElse(string.Empty);
		}

		private void SetTeamLifePoint()
		{
			// Sums the life points of set organized cells plus the friend cell. For example, 1200
			// + 800 + a friend's 1000 shows 3000.
			long score = 0;
			if (teamOrganizationLayoutController != null)
			{
				foreach (var organizedMonsterCell in teamOrganizationLayoutController.OrganizedMonsterCells)
				{
					if (organizedMonsterCell.IsSet())
					{
						score += organizedMonsterCell.WrappedUserMonster.LifePoint;
					}
				}

				if (teamOrganizationLayoutController.FriendUserMonsterCell.IsSet())
				{
					score += teamOrganizationLayoutController.FriendUserMonsterCell.WrappedUserMonster.LifePoint;
				}
			}

			temaLifePointText.text = "{0}".Formats(score);
		}

		private void OnTapForOrganizedPlayerCell(WrappedUserMonster monster)
		{
			teamOrganizationLayoutController.RemoveMonster(monster);
		}

		public void OnMemberSelect()
		{
			this.PlayConfirmUIAnimation(false, null);
			questPreparationMemberSelectController.Show(this, teamOrganizationLayoutController);
			questPreparationController.SetHeaderText(memberSelectHeaderTitle, memberSelectHeaderMessage);
			isMemberSelecting = true;

			// Lets the Android back key act like the return button during selection;
			// OnMemberSelectCommit and OnReturnExec remove this entry again.
			AndroidBackKeyManager.Instance.PushBackKeyAction(() =>
			{
				ExecReturn();
			});
		}

		/// <summary>
		/// おすすめチームを選出
		/// </summary>
		public void OnOsusumeExec()
		{
			// The back key stays blocked while the popup is open; both the OK and Cancel actions
			// unblock it before dismissing.
			AndroidBackKeyManager.Instance.BlockBackKeyAction();

			var popUpWindow = GlobalMenuManager.Instance.OpenPopupWindow();
			var osusume = Instantiate(osusumeSelectPopUpViewPrefab);
			var popupWindowOsusumeSelectView = osusume.GetComponent<PopupWindowOsusumeSelectView>();
			popUpWindow.Initialize("属性の選択", p =>
			{
				popupWindowOsusumeSelectView.Initalize();
				return osusume;
			});
			popUpWindow.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (ll, lll) =>
			{
				var selectedElement = popupWindowOsusumeSelectView.GetSelectedElement();

				// 所持モンスター
				var monsters =
					userMonsterDao.SelectAll()
						.Filter(l => l.monster.GetCategory() == Monster.Category.Normal) // ノーマルのみ
						.Map(l =>
						{
							// Monsters without a parameter record are dropped by the None branch
							// and the filter that follows.
							var parameter = monsterParameterDao.FindBy(l);
							if (parameter.IsDefined())
							{
								return new Some<WrappedUserMonster>(new WrappedUserMonster(l, parameter.Get()));
							}

							return (Option<WrappedUserMonster>)new None<WrappedUserMonster>();
						})
						.Filter(l => l.IsDefined())
						.Map(l => l.Get())
						.OrderByDescending(l => l.GetMonsterScore())
						.ToList();

				// 属性絞込
				var filteredMonsters = monsters.Filter(l => selectedElement == Element.All || l.Monster.GetElement() == selectedElement);

				// 表示数まで絞り込む
				var capacity = GetCapacity() - 1;
				// One slot fewer than capacity, because the last slot is kept for the friend.
				// Capacity 5 gives 4 recommended slots.
				var results = filteredMonsters.Take(capacity).ToList();
				// Tops up from the full score-ordered list, skipping ids already picked. For
				// example, 4 slots with only 2 monsters of the chosen element add the 2
				// highest-scoring others.
				if (results.Count < capacity)
				{
					var alreadySelected = results.Map(l => StructUtil.Wrap(l.UserMonster.id));
					var items = monsters.FilterNot(l => alreadySelected.Exists(uid => uid == l.UserMonster.id)).Take(capacity - results.Count).ToList();
					results.AddRange(items);
				}

				// 指定要素とリーダースキルを反映して並べ替え
				var sortedOsusumes = SortOsusumeMonsters(results, selectedElement);

				// 表示リストを生成
				var order = new List<Option<WrappedUserMonster>>();
				// Pads with None so that order always has exactly capacity − 1 own slots before
				// the friend slot.
				for (var i = 0; i < capacity; i++)
				{
					if (sortedOsusumes.Count - 1 >= i)
					{
						order.Add(new Some<WrappedUserMonster>(sortedOsusumes[i]));
					}
					else
					{
						order.Add(new None<WrappedUserMonster>());
					}
				}

				// 友達の分
				var last = teamOrganizationLayoutController.OrganizedMonsterCells.LastOption().Map(l => l.WrappedUserMonster);
				// The final slot keeps whatever the last organized cell currently holds.
				order.Add(last);

				teamOrganizationLayoutController.SetMonsters(order);

				SetTeamLifePoint();

				AndroidBackKeyManager.Instance.UnblockBackKeyAction();
				popUpWindow.Dismiss();
			}));
			popUpWindow.AddAction(new PopupWindowAction(PopupWindowActionType.Cancel, (ll, lll) =>
			{
				AndroidBackKeyManager.Instance.UnblockBackKeyAction();
				popUpWindow.Dismiss();
			}));
			popUpWindow.Show(true);
		}

		/// <summary>
		/// Ranks by weight: 100000000 for a defined, unlocked leader skill, plus 10000000 when the
		/// element matches (or All is chosen), plus the monster score. A matching monster with
		/// score 5000 and no leader skill gets 10005000, so it ranks below any monster with an
		/// unlocked leader skill whose score is under 90000000.
		/// </summary>
		private List<WrappedUserMonster> SortOsusumeMonsters(List<WrappedUserMonster> monsters, Element selectedElement)
		{
			return
				monsters.OrderByDescending(
				                           l =>
				                           (l.LeaderSkill.IsDefined() && !l.LeaderSkill.Get().IsLocked() ? 100000000 : 0)
				                           + (selectedElement != Element.All && l.Monster.GetElement() != selectedElement ? 0 : 10000000)
				                           + l.GetMonsterScore())
					.ToList();
		}

		public void OnMemberSelectCommit()
		{
			questPreparationMemberSelectController.Hide();
			// Recomputed because the selection may have changed the organized cells.
			SetTeamLifePoint();
			PlayConfirmUIAnimation(true, null);
			questPreparationController.SetHeaderText(confirmHeaderTitle, confirmHeaderMessage);
			isMemberSelecting = false;
			AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
		}

		public void OnReturnExec()
		{
			// Removes the back-key entry pushed by OnMemberSelect before returning. The back key
			// itself calls ExecReturn directly.
			AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
			ExecReturn();
		}
		  
		private void ExecReturn()
		{
			if (isMemberSelecting)
			{
				// Undoes the changes made during selection before the confirm UI comes back.
				questPreparationMemberSelectController.Revert();

				questPreparationMemberSelectController.Hide();
				questPreparationController.SetHeaderText(confirmHeaderTitle, confirmHeaderMessage);
				PlayConfirmUIAnimation(true, null);
				isMemberSelecting = false;
			}
			else
			{
				// Outside member selection, returning leaves this screen for helper selection.
				questPreparationController.OnShowHelperSelect();
			}
		}

		public void OnBattleExec()
		{
            // Only the player's own organized cells are checked; a friend monster alone is not
            // enough to start.
            var monsters = teamOrganizationLayoutController.OrganizedMonsterCells.Filter(t => t.IsSet());
            if (monsters.IsEmpty()) {
                GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "自分のモン娘を1人は選択してください。", null);
                return;
            }
			onBattleExec(teamOrganizationLayoutController);
		}
	}
}
