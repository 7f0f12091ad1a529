/*
 * Runs the evolution screen. Start builds a user monster list in evolution filter mode and wires
 * three callbacks into it: a tutorial-or-placement hook, a refresh hook that allows selection only
 * of cells that pass CanEvolve, and OnCellTap. A tap in list mode switches to confirm mode and
 * passes the tapped cell to the confirm controller. A return in list mode loads Home, while a
 * return in confirm mode goes back to list mode. viewMode is the state shared by OnCellTap,
 * DoOnExecReturn, ChangeUI, ResetViewMode and SetTextByMode, and ChangeUI and ResetViewMode are
 * the only places that write it. Android back key actions are pushed in Start and again after each
 * return from confirm mode.
 */
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Tutorial.SubTutorial.Evolution;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList.Evolution {
	public class MonsterEvolutionController : SelririxMonoBehaviour {
		public GameObject userMonsterListPrefab;
		public GameObject monsterListObject;
		public Button returnButton;
		public GameObject listModeUI;
		public Text titleText;
		public Text descriptionText;
		public GameObject noneObject;

		public MonsterEvolutionConfirmController monsterEvolutionConfirmController;
		public SubTutorialEvolutionController subTutorialEvolutionController;

		/// <summary>
		/// Serialized texts that the inspector may override; by default the confirm strings equal
		/// the list strings.
		/// </summary>
		public string monsterListTitle = "進化";
		public string monsterListDescription = "進化させるキャラクターを選択してください。";
		public string monsterConfirmTitle = "進化";
		public string monsterConfirmDescription = "進化させるキャラクターを選択してください。";

		private enum ViewMode {
			List,
			Confirm
		}

		/// <summary>
		/// Starts at List, the enum's zero value, so the ResetViewMode call in Start does not call
		/// Hide on the confirm controller.
		/// </summary>
		private ViewMode viewMode;
		private UserMonsterListController userMonsterListController;
		private SubTutorialStatusDao subTutorialStatusDao;
		private MonsterRecipeDao monsterRecipeDao;
		private UserMonsterDao userMonsterDao;
		/// <summary>
		/// Captured in Start so ResetViewMode can move the list UI back from the off-screen x of
		/// -4000 set by ChangeUI.
		/// </summary>
		private Vector3 defaultListModeUIPos;

		void Start () {
			monsterRecipeDao = new MonsterRecipeDao ();
			userMonsterDao = new UserMonsterDao ();

			// レイアウト設定
			GlobalMenuManager.Instance.SetLayout (GlobalMenuManager.Layout.MonsterList);

			subTutorialStatusDao = new SubTutorialStatusDao ();

			var userMonsterListGameObject = GameObject.Instantiate (userMonsterListPrefab);
			userMonsterListGameObject.transform.SetParent (monsterListObject.transform, false);
			userMonsterListController = userMonsterListGameObject.GetComponent<UserMonsterListController> ();
			userMonsterListController.MarkableProtect = true;
			userMonsterListController.MarkableFavorite = true;
			// The first callback starts the evolution sub tutorial until the saved status has
			// finishedEvolution, and shows a cached placement after that. The second callback
			// shows noneObject for an empty list and recomputes SelectEnable for every cell.
			userMonsterListController.Initialize (
				UserMonsterListController.FilterMode.Evolution,
				() => {
					if (!subTutorialStatusDao.LoadOrNew ().finishedEvolution) {
						subTutorialEvolutionController.StartSubTutorial ();
					} else {
						TapjoyPlacementManager.Instance.ShowPlacementByCache (TapjoyPlacementManager.PlacementNames.EvolutionTop);
					}
				},
				() => {
					if (userMonsterListController.Cells.Count == 0) {
						noneObject.SetActive (true);
					} else {
						noneObject.SetActive (false);
					}

					userMonsterListController.Cells.ForEach (
						l => l.SelectEnable = CanEvolve (l.WrappedUserMonster));
				},
				OnCellTap);

			// Must run before ResetViewMode, which writes this stored position back to the list
			// UI.
			defaultListModeUIPos = listModeUI.transform.localPosition;

			ResetViewMode ();

			// Android 端末のバックキーの制御
			AndroidBackKeyManager.Instance.PushBackKeyAction (() => {
				DoOnExecReturn ();
			});
		}

		/// <summary>
		/// Returns true only when the monster is at max level, the user holds at least the recipe's
		/// gold, and each material slot in the recipe can be filled from owned monsters that are
		/// not protected and not the leader. GetOrException fails when there is no recipe for the
		/// base monster's id.
		/// </summary>
		private bool CanEvolve (WrappedUserMonster wrappedUserMonster) {
			// MAX レベルでなければ不可
			if (!wrappedUserMonster.IsLevelMax ()) {
				return false;
			}

			var baseUserMonster = wrappedUserMonster.UserMonster;
			var monsterRecipe = monsterRecipeDao.FindByFromMonsterId (baseUserMonster.monster.id).GetOrException ();

			// 所持ゴールドが足りなければ不可
			var need = monsterRecipe.gold;
			var have = UserDataManager.Instance.CurrentUser.gold;
			// A user with gold equal to the cost still passes this check.
			if (have < need) {
				return false;
			}

			// 素材として使用するモンスターが枯渇していたら不可
			var leaderUserMonsterId = UserDataManager.Instance.CurrentUser.leaderUserMonsterId;
			// 素材を全て所有してる前提で話を進めていく
			var monsterMap = new Dictionary<long, long> ();
			// First pass: stores the available count once for each distinct material id, so an id
			// that repeats in the recipe is looked up only once.
			foreach (var materialMonster in monsterRecipe.MaterialMonsterList) {
				if (monsterMap.ContainsKey (materialMonster.id)) {
					continue;
				}

				long haveMonsterCount = 0;
				// リーダーを省いている
				haveMonsterCount = userMonsterDao.CountNotProtectOrLeaderByMonsterId (materialMonster.id, leaderUserMonsterId);
				// If the recipe uses the base's own monster id, the count is lowered by one so the
				// base cannot serve as its own material.
				if (materialMonster.id == baseUserMonster.monster.id) {
					// ベースと同じなので自分を引いている
					haveMonsterCount--;
				}

				monsterMap.Add (materialMonster.id, haveMonsterCount);
			} // foreach

			var isLack = false;
			var usedMonsterMap = new Dictionary<long, long> ();
			// Second pass: each slot first subtracts the slots of the same id already consumed.
			// For example, with materials [A, A] and one spare A, the first slot sees 1 and
			// passes, and the second sees 1 - 1 = 0 and sets isLack.
			foreach (var materialMonster in monsterRecipe.MaterialMonsterList) {
				var monsterId = materialMonster.id;
				var haveMonsterCount = monsterMap [monsterId];
				if (usedMonsterMap.ContainsKey (monsterId)) {
					haveMonsterCount -= usedMonsterMap [monsterId];
				}

				// Once a shortage is found it stays set, and the remaining slots only update the
				// usage counts.
				if (!isLack) {
					isLack = haveMonsterCount <= 0;
				}

				if (usedMonsterMap.ContainsKey (monsterId)) {
					usedMonsterMap [monsterId] = usedMonsterMap [monsterId] + 1;
				} else {
					usedMonsterMap.Add (monsterId, 1);
				}
			} // foreach

			if (isLack) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Cellタップ時
		/// </summary>
		/// <param name="cellController"></param>
		public void OnCellTap (UserMonsterCellController cellController) {
			// Taps in confirm mode are ignored, so only one confirmation can be open at a time.
			switch (viewMode) {
			case ViewMode.List:
				// Changes the mode before Show, so viewMode is already Confirm while the confirm
				// controller is set up.
				ChangeUI (MonsterEvolutionController.ViewMode.Confirm);
				monsterEvolutionConfirmController.Show (this, cellController);
				break;
			case ViewMode.Confirm:
				// 何もしない
				break;
			}
		}

		/// <summary>
		/// もどるボタンタップ時
		/// </summary>
		public void OnExecReturn () {
			// Removes the first registered back key action, then runs the same logic the back key
			// uses.
			AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction ();

			DoOnExecReturn ();
		}

		private void DoOnExecReturn () {
			switch (viewMode) {
			case ViewMode.List:
				SceneManager.Instance.Load (SceneNames.Home);
				break;
			// Returns to list mode and pushes a new back key action, so the next back press from
			// the list loads Home.
			case ViewMode.Confirm:
				ResetViewMode ();

				// Android 端末のバックキーの制御
				AndroidBackKeyManager.Instance.PushBackKeyAction (() => {
					DoOnExecReturn ();
				});
				break;
			}
		}

		/// <summary>
		/// UIを変更する
		/// </summary>
		/// <param name="mode">モード</param>              
		private void ChangeUI (MonsterEvolutionController.ViewMode mode) {
			this.viewMode = mode;
			// Moves the list off screen instead of deactivating it, and hides the return button
			// while confirm mode is shown.
			listModeUI.transform.localPosition = new Vector3 (-4000, 0, 0);
			returnButton.gameObject.SetActive (false);
			SetTextByMode ();
		}

		/// <summary>
		/// 表示モードを一覧のものにリセットする
		/// </summary>
		private void ResetViewMode () {
			// Hide is called only when leaving confirm mode, which avoids a Hide during the first
			// call from Start.
			if (viewMode == ViewMode.Confirm) {
				monsterEvolutionConfirmController.Hide ();
			}

			this.viewMode = ViewMode.List;

			returnButton.gameObject.SetActive (true);
			listModeUI.transform.localPosition = defaultListModeUIPos;
			SetTextByMode ();
		}

		/// <summary>
		/// モードに応じてテキスト設定を行う
		/// </summary>
		private void SetTextByMode () {
			switch (viewMode) {
			case ViewMode.List:
			// Any unlisted mode falls through to the list texts.
			default:
				titleText.text = monsterListTitle;
				descriptionText.text = monsterListDescription;
				break;
			case ViewMode.Confirm:
				titleText.text = monsterConfirmTitle;
				descriptionText.text = monsterConfirmDescription;
				break;
			}
		}
	}
}
