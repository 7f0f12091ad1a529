using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.TeamOrganization;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Common;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.QuestPreparation
{
	/// <summary>
	/// Quest preparation member select controller.
	/// </summary>
	public class QuestPreparationMemberSelectController : SelririxMonoBehaviour
	{
		#region Unity methods

		/// <summary>
		/// The user monster list prefab.
		/// </summary>
		public GameObject userMonsterListPrefab;

		/// <summary>
		/// The monster list object.
		/// </summary>
		public GameObject monsterListObject;

		/// <summary>
		/// The team organization layout controller.
		/// </summary>
		TeamOrganizationLayoutController teamOrganizationLayoutController;

		/// <summary>
		/// The quest preparation confirm controller.
		/// </summary>
		QuestPreparationConfirmController questPreparationConfirmController;

		/// <summary>
		/// The before team layout monsters.
		/// </summary>
		List<Option<WrappedUserMonster>> beforeTeamLayoutMonsters;

		/// <summary>
		/// The user monster list controller.
		/// </summary>
		UserMonsterListController userMonsterListController;

		/// <summary>
		/// The is initialized.
		/// </summary>
		bool isInitialized = false;

		/// <summary>
		/// Init this instance and set data
		/// </summary>
		public void Initalize()
		{
			// Must run before Show, which uses userMonsterListController on first display.
			GameObject gameObject = Instantiate(userMonsterListPrefab);
			gameObject.transform.SetParent(monsterListObject.transform, false);
			userMonsterListController = gameObject.GetComponent<UserMonsterListController>();
		}

		/// <summary>
		/// Raises the cell tap event.
		/// </summary>
		/// <param name="tapedCell">Taped cell.</param>
		public void OnCellTap(UserMonsterCellController tapedCell)
		{
			// TeamOrganizationLayoutController で収容無理な場合はなにもしない
			// 既に同じモンスターがあっても、ゲーム上はOKの場合があったりするので除外しない...

			if (teamOrganizationLayoutController.IsFullCapacity(tapedCell.WrappedUserMonster))
			{
				// A full party ignores taps on new monsters. IsFullCapacity is false for a monster
				// already placed, so tapping a member of a full party still removes it below.
				return;
			}

			// 同一のモンスターがTeamOrganizationLayoutController内に存在していたら一つ消す
			Option<UserMonsterCellController> existTeamMemberMonster =
				teamOrganizationLayoutController.OrganizedMonsterCells
					.Filter(t => t.IsSet())
					.FindOption(t => t.WrappedUserMonster.IsSameMonster(tapedCell.WrappedUserMonster));

			if (existTeamMemberMonster.IsDefined())
			{
				teamOrganizationLayoutController.RemoveMonster(tapedCell.WrappedUserMonster);
				RemoveCheckedMark(tapedCell);
			}
			else
			{
				teamOrganizationLayoutController.AddMonster(tapedCell, tapedCell.WrappedUserMonster);
				AddCheckedMark(tapedCell);
			}
		}

		/// <summary>
		/// Show the specified questPreparationController and teamOrganizationLayoutController.
		/// </summary>
		/// <param name="questPreparationConfirmController">Quest preparation controller.</param>
		/// <param name="teamOrganizationLayoutController">Team organization layout controller.</param>
		public void Show(QuestPreparationConfirmController questPreparationConfirmController, TeamOrganizationLayoutController teamOrganizationLayoutController)
		{
			gameObject.SetActive(true);

			this.questPreparationConfirmController = questPreparationConfirmController;
			this.teamOrganizationLayoutController = teamOrganizationLayoutController;

			// 戻る際に戻せるように前の状態を記録しておく
			MemorizeBeforeTeamLayoutMonsters();

			if (!isInitialized)
			{
				userMonsterListController.MarkableProtect = true;
				userMonsterListController.MarkableFavorite = true;

				// Initialize gets Show as its second callback, so the first marks and animation
				// wait for the list to be ready.
				userMonsterListController.Initialize(
					UserMonsterListController.FilterMode.Quest,
					() => {},
					() => { Show(); },
					OnCellTap
				);
				isInitialized = true;
			}
			else
			{
				Show();
			}
		}

		/// <summary>
		/// Memorizes the get before team layout monster.
		/// </summary>
		void MemorizeBeforeTeamLayoutMonsters()
		{
			beforeTeamLayoutMonsters = new List<Option<WrappedUserMonster>>();
			// One entry per slot, with None for empty slots, so Revert keeps each monster in its
			// original position.
			foreach (UserMonsterCellController cell in teamOrganizationLayoutController.OrganizedMonsterCells)
			{
				if (cell.IsSet())
				{
					beforeTeamLayoutMonsters.Add(new Some<WrappedUserMonster>(cell.WrappedUserMonster));
				}
				else
				{
					beforeTeamLayoutMonsters.Add(new None<WrappedUserMonster>());
				}
			}
		}

		/// <summary>
		/// Syncs the checked marks and plays the in animation.
		/// </summary>
		void Show()
		{
			SyncCheckedMark();
			PlayAnimation(true);
		}

		public void Hide()
		{
			PlayAnimation(false);
		}

		/// <summary>
		/// Adds the checked mark.
		/// </summary>
		/// <param name="cell">Cell.</param>
		void AddCheckedMark(UserMonsterCellController cell)
		{
			// The leader gets only the leader mark; other members get a number mark.
			if (teamOrganizationLayoutController.IsLeaderSetMonster(cell.WrappedUserMonster))
			{
				cell.LeaderChecked = true;
			}
			else
			{
				int number = teamOrganizationLayoutController.GetSelectedNumber(cell.WrappedUserMonster);
				// -1 means no slot was found, and no number mark is shown. Slots are zero-based,
				// so slot 0 is shown as 1.
				if (number != -1)
				{
					cell.NumberChecked = true;
					cell.SetNumber(number + 1);
				}
			}
		}

		/// <summary>
		/// Removes the checked mark.
		/// </summary>
		/// <param name="cell">Cell.</param>
		void RemoveCheckedMark(UserMonsterCellController cell)
		{
			// Both marks are cleared, because a cell may carry either one.
			cell.LeaderChecked = false;
			cell.NumberChecked = false;
		}

		void PlayAnimation(bool isIn, System.Action callback = null)
		{
			BasicTweenPlayer player = GetComponent<BasicTweenPlayer>();
			if (isIn)
			{
				player.Play("In", callback);
			}
			else
			{
				player.Play("RightOut", callback);
			}
		}

		/// <summary>
		/// Raises the member select commit event.
		/// </summary>
		public void OnMemberSelectCommit()
		{
			// Slot 0 is the leader slot. Committing without a leader only shows a dialog, and the
			// party is left unchanged.
			if (!teamOrganizationLayoutController.OrganizeMonsterCells[0].IsSet())
			{
				GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "リーダーのモン娘は必ず設定してください。");
			}
			else
			{
				questPreparationConfirmController.OnMemberSelectCommit();
			}
		}

		/// <summary>
		/// Raises the all unselect event.
		/// </summary>
		public void OnAllUnSelect()
		{
			teamOrganizationLayoutController.RemoveMonsters();
			// Marks are resynced over the whole list, because RemoveMonsters clears every slot at
			// once.
			SyncCheckedMark();
		}

		/// <summary>
		/// Syncs the checked mark.
		/// </summary>
		void SyncCheckedMark()
		{
			foreach (UserMonsterCellController cell in userMonsterListController.Cells)
			{
				if (teamOrganizationLayoutController.Exists(cell.WrappedUserMonster))
				{
					AddCheckedMark(cell);
				}
				else
				{
					RemoveCheckedMark(cell);
				}
			}
		}

		/// <summary>
		/// Revert this instance.
		/// </summary>
		public void Revert()
		{
			// Uses the snapshot taken in the last Show; calling this before any Show passes null.
			teamOrganizationLayoutController.SetMonsters(beforeTeamLayoutMonsters);
		}

		/// <summary>
		/// Gets the cells.
		/// </summary>
		/// <returns>The cells.</returns>
		public List<UserMonsterCellController> GetCells()
		{
			return userMonsterListController.Cells;
		}
		#endregion
	}
}
