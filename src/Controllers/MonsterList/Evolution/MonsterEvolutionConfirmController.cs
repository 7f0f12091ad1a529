/*
 * Drives the evolution confirmation panel, which compares a chosen user monster with the monster
 * its recipe evolves into and lets the player send the evolution request. Show fills the panel: it
 * loads the recipe, builds before and after cells, stat texts, a changed-skill pair, material
 * cells and gold figures, and sets three readiness flags. OnEvolutionExec checks those flags, asks
 * for confirmation, gathers concrete material user monster ids, and on API success updates the
 * stored monsters and album before switching to the evolution scene. Hide parks the panel
 * offscreen and destroys the children Show created, so every Show needs a Hide before the next
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Selririx.Framework;
using Selririx.Moefan;
using Selririx.Moefan.Data;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils;
using UniRx;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.UI;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Views;

namespace Selririx.Moefan.Controllers.MonsterList.Evolution
{
	/// <summary>
	/// Panel component; the parent MonsterEvolutionController passed to Show is the caller it
	/// reports back to.
	/// </summary>
	public class MonsterEvolutionConfirmController : SelririxMonoBehaviour
	{
		// Left Side の Monster
		public GameObject beforeMonsterObject;
		/// <summary>
		/// Stat texts for the evolving monster, filled by SetMonsterStatus with the current value
		/// and any "+bonus" part.
		/// </summary>
		public ToggleAnimationTextController beforeLifePointText;
		public ToggleAnimationTextController beforeAttackPowerText;
		public ToggleAnimationTextController beforeCurePowerText;
		public ToggleAnimationTextController beforeSpeedText;

		// Right Side の Monster
		public GameObject afterMonsterObject;
		/// <summary>
		/// Stat texts for the evolved monster, showing its minimum stats plus the bonus carried
		/// over.
		/// </summary>
		public ToggleAnimationTextController afterLifePointText;
		public ToggleAnimationTextController afterAttackPowerText;
		public ToggleAnimationTextController afterCurePowerText;
		public ToggleAnimationTextController afterSpeedText;

		// Skill
		public GameObject skillAreaObject;
		/// <summary>
		/// Containers for the single before/after skill icon pair, emptied by Hide.
		/// </summary>
		public GameObject skillBeforeObject;
		public GameObject skillAfterObject;

		// Material モンスター一覧
		public GameObject materialMonsterAreaObject;

		// Require GOLD
		public UnityEngine.UI.Text needGoldText;
		// Current GOLD
		public UnityEngine.UI.Text currentGoldText;
		/// <summary>
		/// normalColor is used when the gold cost is affordable, errorColor when current gold is
		/// below it.
		/// </summary>
		public UnityEngine.Color normalColor;
		public UnityEngine.Color errorColor;

		// 進化実行ボタン
		public UnityEngine.UI.Button evolutionExecuteButton;

		/// <summary>
		/// At most one of these is shown at a time, chosen in Show with priority level, then
		/// material, then gold.
		/// </summary>
		public UnityEngine.UI.Image errorGoldImage;
		public UnityEngine.UI.Image errorLevelImage;
		public UnityEngine.UI.Image errorMaterialImage;

		// スキル情報
		public GameObject skillDetailObject;
		/// <summary>
		/// Parts of the skill detail popup filled by ShowSkillDetail.
		/// </summary>
		public UnityEngine.UI.Text skillDetalNameText;
		public GameObject skillDetalRecastObject;
		public UnityEngine.UI.Text skillDetalRecastText;
		public UnityEngine.UI.Text skillDetalDescriptionText;
		public SkillLevelInfoListController skillLevelInfoListController;

		// Prefabs
		public GameObject userMonsterCellPrefab;
		/// <summary>
		/// Each prefab must carry the component that InstantiateAsGameObject asks for
		/// (SkillIconCellController, MaterialMonsterCellController), or the lookup returns null.
		/// </summary>
		public GameObject skillIconPrefab;
		public GameObject materialMonsterCellPrefab;
		public GameObject emptyCellPrefab;

		/// <summary>
		/// Long-press popup naming one material; its x position comes from
		/// materialMonsterDetailXList.
		/// </summary>
		public GameObject materialMonsterDetailObject;
		public UnityEngine.UI.Text materialMonsterDetailNameText;
		/// <summary>
		/// Horizontal positions for the material popup, one per material slot and indexed by the
		/// slot's position in the recipe list, so it covers five slots.
		/// </summary>
		private int[] materialMonsterDetailXList = new int[] { -380, -170, 20, 230, 420 };

		/// <summary>
		/// Data access objects created once in Awake and reused by Show and the evolution callback.
		/// </summary>
		private MonsterRecipeDao monsterRecipeDao;
		private UserMonsterDao userMonsterDao;
		private MonsterParameterDao monsterParameterDao;
		private AlbumMonsterDao albumMonsterDao;
		// 素材になるモンスターが足りてるか
		private bool existsMaterial;
		// ゴールドが足りてるか
		private bool existsGold;
		// 進化させるモンスターのレベルが足りてるか
		private bool isLevelMax;
		// 進化させるモンスター
		private UserMonster fromUserMonster;
		// システムにこのControllerを使用してもらいます
		private MonsterEvolutionController monsterEvolutionController;
		// ミッション Sevice
		private MissionReadService missionReadService;

		// from Monster
		Monster fromMonster;

		// to Monster
		Monster toMonster;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake ()
		{
			// Awake builds the data access objects and then calls Hide, so the panel starts
			// offscreen with empty containers.
			this.monsterRecipeDao = new MonsterRecipeDao ();
			this.userMonsterDao = new UserMonsterDao ();
			ConfigurationDao configurationDao = new ConfigurationDao ();
			// The parameter dao reads configuration, so it gets its own ConfigurationDao.
			this.monsterParameterDao = new MonsterParameterDao (configurationDao);
			this.albumMonsterDao = new AlbumMonsterDao ();
			this.missionReadService = new MissionReadService (new UserMissionConfigService (new UserMissionConfigDao ()), new MissionService(new MissionSetLoopDao()));
			// Hide runs before any Show, which also means the container fields must be assigned in
			// the scene.
			this.Hide ();
		}

		/// <summary>
		/// モンスターのレベルが必要レベル以上であるか
		/// </summary>
		private bool HasEnoughNecessaryLevel(UserMonsterCellController userMonsterCellController)
		{
			// "Enough level" here means the monster is at its maximum level.
			return userMonsterCellController.WrappedUserMonster.IsLevelMax ();
		}

		/// <summary>
		/// 表示を行う.
		/// </summary>
		/// <param name="monsterCellController">Monster cell controller.</param>
		public void Show (MonsterEvolutionController monsterEvolutionController, UserMonsterCellController monsterCellController)
		{
			// Stays true throughout, so combining a flag with it leaves that flag as it was.
			bool check = true;
			this.monsterEvolutionController = monsterEvolutionController;
			// Cached for OnEvolutionExec, whose null check relies on Show having set it.
			this.fromUserMonster = monsterCellController.WrappedUserMonster.UserMonster;

			this.fromMonster = fromUserMonster.monster;

			// Resets the three readiness flags to true before the checks below can clear them.
			this.InitializeInformation ();

			// 進化レシピ
			MonsterRecipe recipe = this.monsterRecipeDao.FindByFromMonsterId (fromUserMonster.monster.id).GetOrException();

			// Stored so skill taps on the right side can show details against the evolved monster.
			this.toMonster = recipe.toMonster;

			// L サイド（進化前）
			UserMonsterCellController leftMonsterCellController = this.InstantiateAsGameObject<UserMonsterCellController> (this.userMonsterCellPrefab, this.beforeMonsterObject);
			// Left cell shows the owned monster and allows its detail view; the right cell is
			// built from master data at minimum level and has detail disabled.
			leftMonsterCellController.AutoImageLoad = true;
			leftMonsterCellController.DetailEnable = true;
			leftMonsterCellController.SetMonster (monsterCellController.WrappedUserMonster);
			leftMonsterCellController.UpdateInfo ();
			// R サイド（進化後）
			UserMonsterCellController rightMonsterCellController = this.InstantiateAsGameObject<UserMonsterCellController> (this.userMonsterCellPrefab, this.afterMonsterObject);
			rightMonsterCellController.AutoImageLoad = true;
			rightMonsterCellController.DetailEnable = false;
			rightMonsterCellController.SetMonster (toMonster, this.monsterParameterDao, UserMonsterCellController.LevelSetting.Min);
			rightMonsterCellController.UpdateInfo ();

			// モンスター情報
			this.SetMonsterStatus (monsterCellController.WrappedUserMonster, toMonster);
			// isLevelMax was just reset to true, so this simply takes the level check's result.
			this.isLevelMax &= this.HasEnoughNecessaryLevel (monsterCellController);

			// 素材・Gold
			long leaderUserMonsterId = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.leaderUserMonsterId;

			// 素材モンスターの使用可能数を辞書で初期化
			var materialMasterMonsterCounter = new Dictionary<long, long> ();
			// Builds one usable-copy count per material id, excluding protected monsters and the
			// leader; repeated ids in the recipe are counted only once.
			foreach (MaterialMonster material in recipe.MaterialMonsterList) {
				if (materialMasterMonsterCounter.ContainsKey(material.id)) {
					continue;
				}
				long count = this.userMonsterDao.CountNotProtectOrLeaderByMonsterId(material.id, leaderUserMonsterId);
				// 自分自身
				if (material.id == this.fromUserMonster.monster.id) {
					// The evolving monster is itself a copy of this id and cannot be spent as its
					// own material, so one is taken off.
					count -= 1;
				}
				materialMasterMonsterCounter.Add (material.id, count);
			}

			// Walks the recipe slots in order, each slot consuming one copy from the counter built
			// above.
			for (int i = 0; i < recipe.MaterialMonsterList.Count; i++) {
				MaterialMonster material = recipe.MaterialMonsterList [i];

				// マスターにあるモンスターの中で、素材になるモンスターが保持が何匹いるかを得る
				// protect, leaderは除く
				long materialMonsterCount = this.userMonsterDao.CountNotProtectOrLeaderByMonsterId (material.id, leaderUserMonsterId);

				// 生成
				MaterialMonsterCellController materialMonsterCell = this.InstantiateAsGameObject<MaterialMonsterCellController> (this.materialMonsterCellPrefab, this.materialMonsterAreaObject);
				// The cell shows the raw usable count, which does not subtract the evolving
				// monster.
				materialMonsterCell.SetMonster (material, materialMonsterCount);

				// x and material are declared inside the loop, so each long-press closure keeps
				// its own slot's values.
				int x = materialMonsterDetailXList[i];
				LongPressEventTrigger trigger = materialMonsterCell.gameObject.GetComponent<LongPressEventTrigger> ();
				trigger.onLongPress.AddListener(delegate {
					materialMonsterDetailObject.SetActive(true);
					var pos = materialMonsterDetailObject.transform.localPosition;
					materialMonsterDetailObject.transform.localPosition = new Vector3(x, pos.y, pos.z);
					// Popup text is a star, the material's rarity, then its name.
					materialMonsterDetailNameText.text = string.Format("★{0} {1}", material.rarity, material.name);
				});
				trigger.onPressExit.AddListener(delegate {
					materialMonsterDetailObject.SetActive(false);
				});

				// 保持数
				long materialCount = materialMasterMonsterCounter[material.id];

				// Example: recipe lists id A twice and the counter for A holds 1; the first slot
				// is enabled and drops the counter to 0, the second slot finds 0, is disabled and
				// clears existsMaterial.
				if (materialCount == 0) {
					materialMonsterCell.SetEnable (false);
					this.existsMaterial = false;
				} else {
					materialMonsterCell.SetEnable (true);
					this.existsMaterial &= check;
					materialMasterMonsterCounter [material.id] = materialCount - 1;
				}
			}

			// 配置されているMaterialMonsterCellControllerの数が足りない場合は、空のCellを配置して
			// 素材一覧のキレイさを保つ
			for (int i = 0; i < 5 - recipe.MaterialMonsterList.Count; i++) {
				this.InstantiateAsGameObject<Transform> (this.emptyCellPrefab, this.materialMonsterAreaObject);
			}

			// ゴールド
			long needGold = recipe.gold;
			long currentGold = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.gold;
			this.needGoldText.text = NumberUtil.ToStringWithComma (needGold);
			this.currentGoldText.text = NumberUtil.ToStringWithComma (currentGold);
			// needGoldとcurrentGoldを比較し、needより大きいならcheck,小さいならuncheck
			if (currentGold >= needGold) {
				this.existsGold = true;
				this.needGoldText.color = this.normalColor;
			} else {
				this.existsGold = false;
				this.needGoldText.color = this.errorColor;
			}

			// The execute button and the right cell's selection are enabled only when level,
			// materials and gold all pass.
			if (isLevelMax && existsMaterial && existsGold) {
				rightMonsterCellController.SelectEnable = true;
				this.evolutionExecuteButton.interactable = true;
			} else {
				rightMonsterCellController.SelectEnable = false;
				this.evolutionExecuteButton.interactable = false;
			}

			this.errorLevelImage.gameObject.SetActive(false);
			this.errorMaterialImage.gameObject.SetActive(false);
			this.errorGoldImage.gameObject.SetActive(false);
			// Only the first failing check, in the order level, material, gold, gets its error
			// image.
			if (!isLevelMax) {
				this.errorLevelImage.gameObject.SetActive(true);
			} else if (!existsMaterial) {
				this.errorMaterialImage.gameObject.SetActive(true);
			} else if (!existsGold) {
				this.errorGoldImage.gameObject.SetActive(true);
			}

			this.MoveShowPosition ();
		}

		private void MoveShowPosition()
		{
			// Brings the panel back into view after Hide parked it offscreen.
			this.gameObject.transform.localPosition = new Vector3(0, -100f, 0);
		}

		/// <summary>
		/// Hide this instance.
		/// </summary>
		public void Hide ()
		{
			// Moves the panel far off to the left rather than deactivating it, then clears every
			// container Show fills.
			this.gameObject.transform.localPosition = new Vector3 (-4000, 0, 0);
			// 子要素破棄
			this.DestoryChild (this.beforeMonsterObject.transform);
			this.DestoryChild (this.afterMonsterObject.transform);
			this.DestoryChild (this.skillBeforeObject.transform);
			this.DestoryChild (this.skillAfterObject.transform);
			this.DestoryChild (this.materialMonsterAreaObject.transform);
		}

		/// <summary>
		/// 子要素を破棄する
		/// </summary>
		private void DestoryChild (UnityEngine.Transform trans)
		{
			// Object.Destroy is deferred until the end of the frame, so the children are still
			// present for the rest of the frame.
			foreach (Transform child in trans) {
				UnityEngine.Object.Destroy (child.gameObject);
			}
		}

		/// <summary>
		/// 編成画面へ戻るボタンを押した時の呼び出し
		/// </summary>
		public void OnChange ()
		{
			// 別のControllerへ
			monsterEvolutionController.OnExecReturn ();
		}

		/// <summary>
		/// 情報の初期化
		/// </summary>
		void InitializeInformation ()
		{
			// Flags start true because Show only ever clears them.
			this.existsMaterial = true;
			this.existsGold = true;
			this.isLevelMax = true;
			this.needGoldText.text = NumberUtil.ToStringWithComma(0);
			this.needGoldText.color = this.normalColor;
			skillDetailObject.SetActive (false);
			// Fades the global menu back in if a previous screen left it faded out.
			if (ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.IsFadeOut()) {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(0.5F, null);
			}
		}

		/// <summary>
		/// 進化実行ボタンを押したときの処理.
		/// </summary>
		public void OnEvolutionExec ()
		{
			// Guards run in the order selection, material, gold, level; each one shows an alert
			// and stops.
			if (this.fromUserMonster == null) {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow ("エラー", "進化させるキャラクターが選択されていません。", null);
				return;
			}
			if (!this.existsMaterial) {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow ("エラー", "素材が足りません。", null);
				return;
			}
			if (!this.existsGold) {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow ("エラー", "ゴールドが足りません。", null);
				return;
			}
			if (!this.isLevelMax) {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow ("エラー", "進化させるキャラクターのレベルが足りません。", null);
				return;
			}

			PopupWindowView popup = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow ();
			popup.Initialize ("進化確認", "進化を実行します。\nよろしいですか？", PopupWindowStyle.Normal);
			// The Evolution action does the real work: rebuild the material list, send the
			// request, and handle success.
			popup.AddAction (new PopupWindowAction (PopupWindowActionType.Evolution, (PopupWindowView view, GameObject content) => {
				view.Dismiss ();

				// Reloads the recipe instead of reusing Show's local copy, keyed by the evolving
				// monster's id.
				MonsterRecipe recipe = this.monsterRecipeDao.FindByFromMonsterId (this.fromUserMonster.monster.id).GetOrException();

				// リーダーのUserMonsterId
				long leaderUserMonsterId = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.leaderUserMonsterId;
				// 進化に使用するモンスターIDとMaterialsMonsterListの被りをチェックする辞書
				var cekMaterialIdDictionary = new Dictionary<long, long> ();
				// 進化レシピを見て、素材になるモンスターのIDをかき集める
				foreach (MaterialMonster materialMonster in recipe.MaterialMonsterList) {
					// Counts how many copies of each material id the recipe needs, e.g. A, A, B
					// gives A=2 and B=1.
					if (cekMaterialIdDictionary.ContainsKey (materialMonster.id)) {
						cekMaterialIdDictionary [materialMonster.id] = cekMaterialIdDictionary [materialMonster.id] + 1;
					} else {
						cekMaterialIdDictionary.Add (materialMonster.id, 1);
					}
				}

				var materialUserMonsterIds = new List<long> ();
				// 素材になるモンスターがスタックでどれくらい所持しているかのチェック（潰されてないか）のための処理
				foreach (KeyValuePair<long, long> entry in cekMaterialIdDictionary) {
					long materialId = entry.Key;
					long materialCount = entry.Value;
					// Same filter as in Show: protected monsters and the leader are never offered
					// as materials.
					List<UserMonster> userMonsters = this.userMonsterDao.SelectNotProtectOrLeaderByMonsterId (materialId, leaderUserMonsterId);

					if (userMonsters.Count == 0) {
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", "素材が足りません。", null);
						return;
					}

					var materialCounter = 0;
					// Takes stock units one by one across the matching user monsters until the
					// required count is met; a stacked monster adds its id once per unit used, so
					// a stack of 3 covering A=2 adds its id twice.
					for (int i = 0; i < userMonsters.Count; i++) {
						UserMonster material = userMonsters [i];

						// スタックをカウント、必要な素材数だけ回す
						long stockCount = material.GetCurrentCount ();
						for (int j = 0; j < stockCount; j++) {
							materialUserMonsterIds.Add (material.id);
							materialCounter += 1;
							if (materialCounter >= materialCount) {
								break;
							}
						}

						if (materialCounter >= materialCount) {
							break;
						}
					}

					// Ran out of units before reaching the required count, so nothing is sent.
					if (materialCounter < materialCount) {
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", "素材が足りません。", null);
						return;
					}
				}

				// Sends current gold, the evolving monster's id, the target monster id, the gold
				// cost, the material ids and a fresh value made from a new GUID's 32-hex-digit
				// string.
				EvolutionApiRequest request = new EvolutionApiRequest (
					                              ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.gold,
					                              this.fromUserMonster.id,
					                              recipe.toMonster.id,
					                              recipe.gold,
					                              materialUserMonsterIds,
					                              Guid.NewGuid ().ToString ("N").ToMD5HexDigest ());

				// The success handler mirrors the server's result into local storage, then moves
				// on to the evolution scene.
				request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<EvolutionResult>> (s => {
					EvolutionResult result = s.GetApiResponse ().Data.entry;

					// Works on a full in-memory list of user monsters and writes it back in one
					// Save.
					var userMonsterDao = new UserMonsterDao ();
					List<UserMonster> userMonsters = userMonsterDao.SelectAll ();

					// 進化後のモンスター
					UserMonster afterUserMonster = result.after;

					// 進化に使った素材の処理
					foreach (long materialUserMonsterId in materialUserMonsterIds) {
						// 進化に使用したモンスターを取得
						var userMonster = userMonsters.Find (item => item.id == materialUserMonsterId);
						// 個数が複数の場合は１減らす
						if (userMonster.GetCurrentCount () > 1) {
							// Each listed id spends one unit, so an id listed twice is decremented
							// or removed twice over.
							userMonster.stockCount -= 1;
						} else {
							// 進化に使用したモンスター情報を削除
							userMonsters.RemoveAll (item => item.id == userMonster.id);
						}
					}

					// 進化元を削除
					userMonsters.RemoveAll (item => this.fromUserMonster.id == item.id);
					// 一つ増やす
					userMonsters.Add (afterUserMonster);
					// The evolving monster is replaced by the server's evolved monster before
					// saving.
					userMonsterDao.Save (userMonsters);

					List<AlbumMonster> albumMonsters = this.albumMonsterDao.SelectAll ();

					// Marks the evolved monster as owned in the album if it has an entry there;
					// otherwise the album is saved unchanged.
					Option<AlbumMonster> albumMonster = albumMonsters.FindOption (a => a.monster.id == afterUserMonster.monster.id);
					if (albumMonster.IsDefined ()) {
						albumMonster.Get ().isOwned = true;
					}

					this.albumMonsterDao.Save (albumMonsters);

					UserDataManager userDataManager = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance;
					// Refreshes the current user, including gold, from the server's returned user.
					userDataManager.Renew (result.user);

					// ミッション 進化回数追加 (APIへの送信を予約)
					missionReadService.ReserveUpdate ();

					// KPI計測：進化したモンスター
					KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.EvolutionMonster, recipe.toMonster.id);

					// The result is kept in memory storage under EvolutionResult for the next
					// scene, then the screen fades to black over two seconds while that scene
					// loads.
					MemoryStorageManager memory = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance;
					memory.Save<EvolutionResult> (MemoryStorageManager.StorageKey.EvolutionResult, result);
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(2F, Color.black);
					ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.EvolutionDirector);
				}) {
					// Lets the request handler retry on failure.
					UseRetry = true
				};
				request.Send ();

				// 戻るボタンの動作を終了させます
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.ClearBackKeyActions ();
			}));
			popup.AddAction (new PopupWindowAction (PopupWindowActionType.Cancel, delegate (PopupWindowView view, GameObject content) {
				// Removes the back-key action pushed below before closing, so the back-key stack
				// stays in step with open popups.
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction ();
				view.Dismiss ();
			}));
			popup.Show (true);

			// 戻るボタンの動作を登録します
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction (() => {
				popup.Dismiss ();
			});
		}



		/// <summary>
		/// 情報を更新します
		/// </summary>
		/// <param name="before">Before.</param>
		/// <param name="after">After.</param>
		private void SetMonsterStatus (WrappedUserMonster before, Monster after)
		{

			// For each stat with plus points, the before value shows with "+bonus", and the after
			// value is the evolved monster's minimum plus the same bonus; e.g. minAttackPower 100
			// and bonus 15 give "115" with "+15".
			if (before.UserMonster.lifePointPlus > 0) {
				this.beforeLifePointText.Initialize(this.ToValueText(before.LifePoint), this.ToPlusValueText(before.LifePointPlusPower));
				this.afterLifePointText.Initialize(this.ToValueText(after.minLifePoint + before.LifePointPlusPower), this.ToPlusValueText(before.LifePointPlusPower));
			} else {
				this.beforeLifePointText.Initialize(this.ToValueText(before.LifePoint));
				this.afterLifePointText.Initialize(this.ToValueText(after.minLifePoint));
			}
			if (before.UserMonster.attackPowerPlus > 0) {
				this.beforeAttackPowerText.Initialize(this.ToValueText(before.AttackPower), this.ToPlusValueText(before.AttackPowerPlusPower));
				this.afterAttackPowerText.Initialize(this.ToValueText(after.minAttackPower + before.AttackPowerPlusPower), this.ToPlusValueText(before.AttackPowerPlusPower));
			} else {
				this.beforeAttackPowerText.Initialize(this.ToValueText(before.AttackPower));
				this.afterAttackPowerText.Initialize(this.ToValueText(after.minAttackPower));
			}
			if (before.UserMonster.curePowerPlus > 0) {
				this.beforeCurePowerText.Initialize(this.ToValueText(before.CurePower), this.ToPlusValueText(before.CurePowerPlusPower));
				this.afterCurePowerText.Initialize(this.ToValueText(after.minCurePower + before.CurePowerPlusPower), this.ToPlusValueText(before.CurePowerPlusPower));
			} else {
				this.beforeCurePowerText.Initialize(this.ToValueText(before.CurePower));
				this.afterCurePowerText.Initialize(this.ToValueText(after.minCurePower));
			}
			if (before.UserMonster.speedPlus > 0) {
				this.beforeSpeedText.Initialize(this.ToValueText(before.Speed), this.ToPlusValueText(before.SpeedPlusPower));
				this.afterSpeedText.Initialize(this.ToValueText(after.minSpeed + before.SpeedPlusPower), this.ToPlusValueText(before.SpeedPlusPower));
			} else {
				this.beforeSpeedText.Initialize(this.ToValueText(before.Speed));
				this.afterSpeedText.Initialize(this.ToValueText(after.minSpeed));
			}
			// Render runs after all eight Initialize calls, so every text is set before it is
			// drawn.
			this.beforeLifePointText.Render();
			this.beforeAttackPowerText.Render();
			this.beforeCurePowerText.Render();
			this.beforeSpeedText.Render();
			this.afterLifePointText.Render();
			this.afterAttackPowerText.Render();
			this.afterCurePowerText.Render();
			this.afterSpeedText.Render();


			// Collects the evolved monster's non-null skills in slot order; its indices line up
			// with the before skills below.
			var afterSkills = new List<Skill> ();
			if (after.skill1 != null) {
				afterSkills.Add (after.skill1);
			}
			if (after.skill2 != null) {
				afterSkills.Add (after.skill2);
			}
			if (after.skill3 != null) {
				afterSkills.Add (after.skill3);
			}
				
			// スキルがレベルアップなし進化で変わったか
			UserSkill changeBeforeUserSkill = null;
			UserSkill changeAfterUserSkill = null;
			// サイドスキル
			before.Skills.ZipWithIndex ().ForEach (l => {
					var beforeSkill = l.Item1;
					var i = l.Item2;
					Skill afterSkill = afterSkills [i];
				var afterUserSkill = UserSkill.CreateBySkill (afterSkill, i + 1, beforeSkill.level);
				if (beforeSkill.skill.id != afterUserSkill.skill.id) {
					changeBeforeUserSkill = beforeSkill;
					changeAfterUserSkill = afterUserSkill;
				}
			});

			// リーダースキル
			var isSkill = false;
			// A changed leader skill overrides any side-skill pair found above and marks the pair
			// as a leader skill.
			if (before.LeaderSkill.IsDefined () && after.leaderSkill != null && before.LeaderSkill.Get ().skill.id != after.leaderSkill.id) {
				isSkill = true;
				changeBeforeUserSkill = before.LeaderSkill.Get ();
				changeAfterUserSkill = UserSkill.CreateByLeaderSkill (after.leaderSkill);
			}

			// どれかのスキルに変更があれば表示
			if (changeBeforeUserSkill != null && changeAfterUserSkill != null) {
				this.skillAreaObject.SetActive (true);
				this.SetSKillGroup (changeBeforeUserSkill, changeAfterUserSkill, isSkill);
			} else {
				this.skillAreaObject.SetActive (false);
			}
		}

		// スキル情報（before & after）を表示する
		private void SetSKillGroup(UserSkill before, UserSkill after, bool isLeaderSkill) 
		{
			SkillIconCellController beforeSkillIcon = this.InstantiateAsGameObject<SkillIconCellController> (this.skillIconPrefab, skillBeforeObject);
			SkillIconCellController afterSkillIcon = this.InstantiateAsGameObject<SkillIconCellController> (this.skillIconPrefab, skillAfterObject);

			beforeSkillIcon.SetSkill (before);
			afterSkillIcon.SetSkill (after);

			// Level text is shown only for side skills, not leader skills.
			if (!isLeaderSkill) {
				beforeSkillIcon.ShowLevelText = true;
				afterSkillIcon.ShowLevelText = true;
			}

			// 取得済み以下同じ
			beforeSkillIcon.SetLocked (false);
			afterSkillIcon.SetLocked (false);

			// Taps toggle one shared detail popup: close it if open, otherwise fill it for this
			// side's skill.
			beforeSkillIcon.onTap += delegate(SkillIconCellController obj) {
				if (skillDetailObject.activeSelf) {
					skillDetailObject.SetActive (false);
				} else {
					// fromMonster and toMonster are read when the tap happens, so they hold
					// whatever the latest Show set.
					ShowSkillDetail (before, fromMonster);
				}
			};

			afterSkillIcon.onTap += delegate(SkillIconCellController obj) {
				if (skillDetailObject.activeSelf) {
					skillDetailObject.SetActive (false);
				} else {
					ShowSkillDetail (after, toMonster);
				}
			};
		}

		// スキル詳細が出てない時に、左右どちらかのスキルを押したら
		// スキル詳細が表示される
		private void ShowSkillDetail(UserSkill skill, Monster monster)
		{
			skillDetailObject.SetActive (true);
			skillDetalNameText.text = StringExtensions.Formats ("{0}", skill.name);
			// リーダースキル時はリキャストタイム消す
			if (monster.leaderSkill != null && monster.leaderSkill.id == skill.id) {
				skillDetalRecastObject.SetActive(false);
			} else {
				skillDetalRecastObject.SetActive (true);
				skillDetalRecastText.text = StringExtensions.Formats ("{0}", skill.recast);
			}
			skillDetalDescriptionText.text = StringExtensions.Formats ("{0}", skill.description);

			// Clears earlier rows, then lists each level above 1; the last argument is true for
			// levels the skill has not reached yet.
			skillLevelInfoListController.Reset ();
			foreach (SkillLevel level in skill.skill.levels) {
				if (level.level > 1) {
					skillLevelInfoListController.SetSkillLevelInfo (level.level, level.description.ToString(), skill.level < level.level);
				}
			}
		}

		private string ToValueText(long value)
		{
			return string.Format("{0}", value);
		}

		private string ToPlusValueText(long value)
		{
			// Always adds "+", even for zero or negative values.
			return string.Format("+{0}", value);
		}

		/// <summary>
		/// Instantiate as game object.
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		/// <param name="prefab">Prefab.</param>
		/// <param name="target">Target.</param>
		private T InstantiateAsGameObject<T> (GameObject prefab, GameObject target)
		{
			GameObject obj = GameObject.Instantiate (prefab);
			// worldPositionStays false keeps the prefab's local layout under the new parent.
			obj.transform.SetParent (target.transform, false);
			// Returns the component from the new object's root; if the prefab lacks it, the result
			// is null.
			return obj.GetComponent<T> ();
		}

	}
}
