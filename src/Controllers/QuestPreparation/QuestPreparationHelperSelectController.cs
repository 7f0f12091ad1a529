/*
 * Builds the helper-selection panel of quest preparation. Once the quest helper data is current,
 * it creates one grid cell per friend helper, one per frame, and then a single "no helper" cell.
 * Tapping a cell passes its monster to onHelperSelected. When the sort option changes, each helper
 * cell is moved to the end of the grid in sorted order, and the no-helper cell stays last.
 * Initalize must run before Show, the sort handler or GetFriendCharacterCells, because it creates
 * the DAOs, the cell list and the sort subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Common;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.QuestPreparation
{
	using Quest = Selririx.Moefan.Models.Entities.Quest;
	/// <summary>
	/// Quest preparation helper select controller.
	/// </summary>
	public class QuestPreparationHelperSelectController : SelririxMonoBehaviour
	{
		#region Unity methods

		public GameObject friendCharacterCellPrefab;

		public GameObject friendCharacterCellGrid;
			
		public MonsterListSortOptionGroupController monsterListSortOptionGroupController;

		public string headerTitle = "助っ人選択";

		public string headerMessage = "クエストに連れて行く助っ人を選択してください。";

		public System.Action<WrappedUserMonster> onHelperSelected;

		/// <summary>
		/// Holds the cells in creation order, helpers first and then the no-helper cell. Sorting
		/// changes their sibling order in the grid, not their order in this list.
		/// </summary>
		List<FriendGridController> friendCharacterCells;

		UserQuestHelperService userQuestHelperService;

		UserQuestHelperDao userQuestHelperDao;

		UserFriendDao userFriendDao;

		ConfigurationDao configurationDao;

		Area area;

		Quest quest;

		Configuration configuration;

		/// <summary>
		/// Initalize sets this so that the first Show skips the "In" tween, and PlayAnimation
		/// clears it.
		/// </summary>
		bool isFirst;

		/// <summary>
		/// Initializes this instance with the selected area and quest.
		/// </summary>
		public void Initalize(Area area, Quest quest)
		{
			userFriendDao = new UserFriendDao();
			userQuestHelperDao = new UserQuestHelperDao();
			userQuestHelperService = new UserQuestHelperService(userQuestHelperDao);
			configurationDao = new ConfigurationDao();

			// Loaded once here, and every helper cell is initialized with this configuration.
			configuration = configurationDao.LoadOrException();

			this.area = area;
			this.quest = quest;

			// ソート設定の初期化はAPI通信の前に行う
			friendCharacterCells = new List<FriendGridController>();
			// The handler reads friendCharacterCells, so the list is created just before
			// subscribing.
			monsterListSortOptionGroupController.onSortOptionChange += OnSortOptionChange;
			isFirst = true;

			// If helper data is stale, it is refreshed first and the cells are built in the
			// callback. Otherwise they are built at once.
			if (!userQuestHelperService.IsUpdated())
			{
				userQuestHelperService.UpdateData(() => 
				{
					// 画面構築
					QuestHelperRenderUI();
				}, true);
			}
			else
			{
				QuestHelperRenderUI();
			}
		}

		/// <summary>
		/// A helper with no UserFriend record gets the current time, so it sorts as the newest
		/// friendship.
		/// </summary>
		System.DateTime GetUserFriendFormedTimeOrNow(long userId)
		{
			Option<UserFriend> userFriendOption = userFriendDao.FindByUserId(userId);
			if (userFriendOption.IsDefined())
			{
				return userFriendOption.Get().FormedTime;
			}
			return System.DateTime.Now;
		}

		void QuestHelperRenderUI()
		{
			StartCoroutine(QuestHelperRenderUICoroutine());
		}

		IEnumerator QuestHelperRenderUICoroutine()
		{
			// Two sorts run. The first orders by leader rarity, leader level, friendship time and
			// user id. The second OrderByDescending starts a new ordering, so the result is by
			// user level descending and then user id ascending, and the first order matters only
			// for ties on both. The "s" format is sortable, so comparing the strings gives the
			// same order as comparing the times.
			var helpers =
				userQuestHelperDao.SelectAll()
					.Filter(qh => qh.isFriend)
					.Map(qh => new Tuple<UserQuestHelper, System.DateTime>(qh, GetUserFriendFormedTimeOrNow(qh.user.id)))
					.OrderByDescending(t => t.Item1.user.leaderUserMonster.monster.rarity)
					.ThenByDescending(t => t.Item1.user.leaderUserMonster.level)
					.ThenByDescending(t => t.Item2.ToString("s"))
					.ThenBy(t => t.Item1.user.id)
					.ToList()
					.Map(t => t.Item1)
					.Filter(qh => qh.isFriend == true)
					.OrderByDescending(v => v.user.level)
					.ThenBy(v => v.user.id)
					.ToList();
			foreach (UserQuestHelper helper in helpers)
			{
				FriendGridController friendCharacterCell =
					CreateFriendGrid(helper, configuration);
				friendCharacterCells.Add(friendCharacterCell);
				// Yielding after each cell spreads the cells over frames, one per frame.
				yield return null;
			}
			// The "no helper" cell comes after the helpers, where a sort keeps it.
			friendCharacterCells.Add(CreateFriendGrid());
		}

		FriendGridController CreateFriendGrid(UserQuestHelper userQuestHelper = null, Configuration conf = null)
		{
			GameObject gameObject = Instantiate(friendCharacterCellPrefab);
			FriendGridController controller = gameObject.GetComponent<FriendGridController>();
			// Passing false keeps the prefab's local layout instead of its world position.
			controller.transform.SetParent(friendCharacterCellGrid.transform, false);

			// Both arguments are needed to make a helper cell, but the configuration field is what
			// gets passed. If either is null, the cell becomes the empty no-helper cell.
			if (userQuestHelper != null && conf != null)
			{
				controller.Initialize(userQuestHelper, configuration);
			}
			else
			{
				controller.Initialize();
			}

			controller.onSelected += cell =>
			{
				WrappedUserMonster wum = cell.GetUserMonsterCellController().WrappedUserMonster;
				onHelperSelected(wum);
			};
			return controller;
		}

		public void OnSortOptionChange(MonsterListSortOptionGroupController monsterListSortOptionGroupController, MonsterListSortOptionController monsterListSortOptionController)
		{
			// Only cells that are not the no-helper cell and hold a monster take part in sorting.
			List<UserMonsterCellController> cellControllers =
				friendCharacterCells.Filter(l => !l.IsGridNotChosen).Map(l => l.GetUserMonsterCellController()).Filter(l => l.IsSet());
			List<WrappedUserMonster> wrappedUserMonsters = cellControllers.Map(l => l.WrappedUserMonster);
			// The sort controller reorders this list, and the loop below follows that order.
			monsterListSortOptionController.Sort(wrappedUserMonsters);

			// Moving each grid to the last sibling in sorted order rebuilds the layout. With a
			// sorted list [B, A], B moves to the end, then A, which leaves B before A.
			foreach (WrappedUserMonster m in wrappedUserMonsters)
			{
				UserMonsterCellController cell = cellControllers.Find((UserMonsterCellController l) => l.WrappedUserMonster.IsSameMonster(m));
				FriendGridController grid = friendCharacterCells.Find(l => l.GetUserMonsterCellController() == cell);
				grid.gameObject.transform.SetAsLastSibling();
				ApplyCurrentInfoType(monsterListSortOptionController, cell);
				cell.UpdateInfo();
			}

			// This runs after the loop so that the no-helper cell ends up behind every sorted
			// helper.
			friendCharacterCells.FindOption(l => l.IsGridNotChosen).ForEach(l =>
			{
				l.gameObject.transform.SetAsLastSibling();
			});
		}

		void ApplyCurrentInfoType(MonsterListSortOptionController monsterListSortOptionController, UserMonsterCellController cellController)
		{
			// ソートごとにリストに表示する項目を調整
			switch (monsterListSortOptionController.GetKind())
			{
				// Kinds not listed here leave the cell's current InfoType unchanged.
				case MonsterListSortOptionController.Kind.Level:
					cellController.InfoType = UserMonsterCellController.Info.Level;
					break;
				case MonsterListSortOptionController.Kind.Rarity:
					cellController.InfoType = UserMonsterCellController.Info.Rarity;
					break;
				case MonsterListSortOptionController.Kind.Element:
					cellController.InfoType = UserMonsterCellController.Info.LevelOrRarity;
					break;
			}
		}

		/// <summary>
		/// Show the specified questPreparationController.
		/// </summary>
		public void Show(QuestPreparationController questPreparationController)
		{
			gameObject.SetActive(true);
			questPreparationController.SetHeaderText(headerTitle, headerMessage);
			PlayAnimation(true);
		}
			
		/// <summary>
		/// Hide this instance.
		/// </summary>
		public void Hide()
		{
			PlayAnimation(false, () => {});
		}

		void PlayAnimation(bool isIn, System.Action callback = null)
		{
			BasicTweenPlayer player = GetComponent<BasicTweenPlayer>();
			if (isIn)
			{
				// The first showing skips the tween and only runs the callback.
				if (isFirst)
				{
					isFirst = false;
					if (callback != null)
					{
						callback();
					}
				}
				else
				{
					player.StopCurrent();
					player.Play("In", callback);
				}
			}
			else
			{
				// Hiding stops any tween still playing and then tweens out to the left.
				player.StopCurrent();
				player.Play("LeftOut", callback);
			}
		}
			
		/// <summary>
		/// Raises the return exec event.
		/// </summary>
		public void OnReturnExec()
		{
			// The area and quest are saved to memory storage before the scene changes.
			MemoryStorageManager.Instance.Save<Area>(MemoryStorageManager.StorageKey.SelectedArea, area);
			MemoryStorageManager.Instance.Save<Quest>(MemoryStorageManager.StorageKey.SelectedQuest, quest);

			// Whether a castle quest selection is stored decides which top scene to return to.
			Option<Castle> castleOption = MemoryStorageManager.Instance.Load<Castle>(MemoryStorageManager.StorageKey.SelectedCastleQuest);
			if (castleOption.IsDefined())
			{
				SceneManager.Instance.Load(SceneNames.CastleQuestTop);
			}
			else
			{
				SceneManager.Instance.Load(SceneNames.QuestTop);
			}
		}
		/// <summary>
		/// Returns the live list, not a copy. It is null until Initalize runs.
		/// </summary>
		public List<FriendGridController> GetFriendCharacterCells() 
		{
			return friendCharacterCells;
		}
		#endregion
	}
}
