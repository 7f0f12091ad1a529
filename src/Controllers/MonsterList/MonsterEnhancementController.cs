/*
 * Runs the monster enhancement screen as a three-mode flow: the player picks a base monster from
 * an embedded user monster list, reviews a before/after preview, and picks sacrifice materials up
 * to a fixed cap. Picking a base creates an EnhancementCalculator that holds the base and the
 * ordered sacrifices. UpdateView (reached through CalcMonsterExp) reads the projected result, exp
 * and gold cost from that calculator, and then ToggleViewWithMode moves panels on or off screen
 * for the current mode. Executing checks the selection and the gold, warns when some materials
 * would have no effect, and confirms through an overlay. It then sends the request, rewrites the
 * locally stored monster list from the server result, and plays a result animation before
 * resetting the screen. The Android back key stack is kept in step with the mode, because the
 * return handler pushes itself again before it leaves the two non-base modes.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.MonsterList.Enhancement;
using Selririx.Moefan.Controllers.Tutorial.SubTutorial.Enhancement;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using UniLinq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList
{
	/// <summary>
	/// Scene-assigned views plus three pieces of state (enhancementMode, baseMonster and
	/// enhancementCalculator) that every handler reads; baseMonster and enhancementCalculator are
	/// set together in OnCellTap and cleared together in ChangeBase and Initialize.
	/// </summary>
	public class MonsterEnhancementController : SelririxMonoBehaviour
	{
		/// <summary>
		/// SelectBase shows only the monster list, PrepareEnhancement shows only the preview panel,
		/// and SelectMaterial shows the list together with the material panel; ToggleViewWithMode,
		/// DoOnReturn and the text getters all switch on this value.
		/// </summary>
		public enum EnhancementMode
		{
			SelectBase,
			PrepareEnhancement,
			SelectMaterial
		}

		/// <summary>
		/// Cap on chosen sacrifices: OnCellTap refuses a new material once the calculator holds
		/// this many, and the count label shows it as the denominator, e.g. "3/10".
		/// </summary>
		private int MaxEnhanceMaterialCount = 10;

		public Image iconImage;

		public Text nameText;

		public Text raceText;

		public Text beforeLevelText;

		public Text afterLevelText;

		public Text addExpText;

		public Slider expGauge;

		/// <summary>
		/// Shows the projected exp fill; SetGaugeValue copies the slider's fill anchor into it
		/// while the slider is briefly set to the projected exp.
		/// </summary>
		public RectTransform estimateExpGauge;

		public ToggleAnimationTextController beforeLifePointText;

		public ToggleAnimationTextController afterLifePointText;

		public ToggleAnimationTextController lifePointPlusText;

		public ToggleAnimationTextController beforeAttackPowerText;

		public ToggleAnimationTextController afterAttackPowerText;

		public ToggleAnimationTextController attackPowerPlusText;

		public ToggleAnimationTextController beforeRecoverPowerText;

		public ToggleAnimationTextController afterRecoverPowerText;

		public ToggleAnimationTextController recoverPowerPlusText;

		public ToggleAnimationTextController beforeSpeedText;

		public ToggleAnimationTextController afterSpeedText;

		public ToggleAnimationTextController speedPlusText;

		public Text needGoldText;

		public Color needGoldNormalColor;

		public Color needGoldErrorColor;

		public GameObject confirmWindowPrefab;

		/// <summary>
		/// Display slots for chosen materials, filled by ReorderSacrificeList so that slot i shows
		/// the i-th sacrifice in calculator order.
		/// </summary>
		public List<UserMonsterCellController> sacrificeList;

		/// <summary>
		/// Slot-open marks paired by index with sacrificeList slots; they are shown or hidden by
		/// scaling, not by deactivating the object.
		/// </summary>
		public List<BasicTweenPlayer> targetMarkPlayers;

		public GameObject directorPrefab;

		public SubTutorialEnhancementController subTutorialEnhancementController;

		public Button enhancementExecuteButton;

		public Text modeSubText;

		public Text modeDescription;

		public GameObject userMonsterListPrefab;

		public GameObject monsterListObject;

		public GameObject monsterEnhancementPrepareObject;

		public GameObject monsterEnhancementSelectMaterialPanelObject;

		public SkillIconCellController skill1IconCell;

		public SkillIconCellController skill2IconCell;

		public SkillIconCellController skill3IconCell;

		public SkillIconCellController leaderSkillIconCell;

		public Button homeButton;

		public Button returnButton;

		public Button cancelButton;

		public Text selectedMaterialCountAndTotal;

		public Text selectedMaterialBeforeLevel;

		public Text selectedMaterialAfterLevel;

		public Text selectedMaterialExp;

		public Text currentGold;

		public List<FoodAbilityCellController> foodAbilityCells;

		public GameObject characterSkill;

		/// <summary>
		/// Panels are hidden by moving them to this point and restored to positions captured in
		/// Start, so ToggleViewWithMode never toggles their active state.
		/// </summary>
		private readonly Vector3 InvisiblePosition = Vector3.up * 100f;

		/// <summary>
		/// Null while no base is chosen; UpdateView, SetGaugeValue and the icon loader all branch
		/// on it.
		/// </summary>
		private WrappedUserMonster baseMonster;

		/// <summary>
		/// Created from the tapped cell when a base is picked; when baseMonster is set, UpdateView
		/// and SetGaugeValue assume this is non-null too.
		/// </summary>
		private EnhancementCalculator enhancementCalculator;

		private MonsterParameterDao monsterParameterDao;

		private SubTutorialStatusDao subTutorialStatusDao;

		private MonsterRecipeDao monsterRecipeDao;

		private FoodAbilityDao foodAbilityDao;

		private MissionReadService missionReadService;

		private MonsterEnhancementController.EnhancementMode enhancementMode;

		private UserMonsterListController userMonsterListController;

		/// <summary>
		/// Ids of the filled sacrifice slots taken when material selection opens; DoOnReturn
		/// restores the calculator to this list when the player backs out of SelectMaterial.
		/// </summary>
		private List<long> latestSacrificeListUserMonsterIds;

		/// <summary>
		/// Original panel positions, captured in Start before Initialize first moves any panel.
		/// </summary>
		private Vector3 monsterEnhancementPrepareObjectOriginalPosition;

		private Vector3 monsterEnhancementSelectMaterialPanelObjectOriginalPosition;

		private Vector3 monsterListObjectOriginalPosition;

		/// <summary>
		/// The icon-loading coroutine now running, kept so SetIconImage can stop it before starting
		/// another.
		/// </summary>
		private Coroutine setIconImageRoutine;

		private readonly int MonsterPlusMax = 99;

		private readonly int MonsterSkillHeartPlus = 1;

		/// <summary>
		/// Monster ids on the base monster's evolution chain; a sacrifice whose monster id is
		/// listed here counts toward opening a food ability slot.
		/// </summary>
		private List<long> candidateMonsterIds;

		/// <summary>
		/// Builds the data access objects and mission service here so they exist before Start and
		/// any tap handler uses them.
		/// </summary>
		private void Awake()
		{
			this.monsterParameterDao = new MonsterParameterDao(new ConfigurationDao());
			this.subTutorialStatusDao = new SubTutorialStatusDao();
			this.monsterRecipeDao = new MonsterRecipeDao();
			this.foodAbilityDao = new FoodAbilityDao();
			this.missionReadService = new MissionReadService(new UserMissionConfigService(new UserMissionConfigDao()), new MissionService(new MissionSetLoopDao()));
		}

		/// <summary>
		/// Order matters: positions are captured before Initialize, because Initialize calls
		/// ToggleViewWithMode, which moves panels to InvisiblePosition and would otherwise leave
		/// that point recorded as "original".
		/// </summary>
		private void Start()
		{
			// Hides every slot-open mark and starts each mark's tween once; later clears pass
			// false and do not restart them.
			this.ClearAllTargetMark(true);
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.MonsterList);
			this.monsterEnhancementPrepareObjectOriginalPosition = this.monsterEnhancementPrepareObject.transform.position;
			this.monsterEnhancementSelectMaterialPanelObjectOriginalPosition = this.monsterEnhancementSelectMaterialPanelObject.transform.position;
			this.monsterListObjectOriginalPosition = this.monsterListObject.transform.position;
			this.sacrificeList.ForEach(delegate(UserMonsterCellController s)
			{
				s.DetailEnable = true;
			});
			this.Initialize();
			// The enhancement sub-tutorial runs until its status is marked finished; after that, a
			// cached placement is shown on entry instead.
			SubTutorialStatus subTutorialStatus = subTutorialStatusDao.LoadOrNew();
			if (!subTutorialStatus.finishedEnhancement)
			{
				this.subTutorialEnhancementController.StartSubTutorial();
			}
			else
			{
				ApplicationSelririxMonoBehaviour<TapjoyPlacementManager>.Instance.ShowPlacementByCache(TapjoyPlacementManager.PlacementNames.EnhancementTop, null);
			}
		}

		/// <summary>
		/// Called when material selection opens; snapshots the ids of the currently filled slots so
		/// that a later return can undo edits made in SelectMaterial.
		/// </summary>
		public void OnChangeSacrifice()
		{
			this.latestSacrificeListUserMonsterIds = this.sacrificeList.FindAll((UserMonsterCellController s) => s.IsSet()).Map((UserMonsterCellController s) => StructUtil.Wrap(s.WrappedUserMonster.UserMonster.id));
			this.enhancementMode = MonsterEnhancementController.EnhancementMode.SelectMaterial;
			this.ToggleViewWithMode();
		}

		/// <summary>
		/// Resets to base selection; the list controller is created only on the first call, and
		/// later calls just clear base, sacrifices, skills and the preview.
		/// </summary>
		private void Initialize()
		{
			this.enhancementMode = MonsterEnhancementController.EnhancementMode.SelectBase;
			if (this.userMonsterListController == null)
			{
				this.userMonsterListController = base.InstantiateAsChild(this.userMonsterListPrefab).GetComponent<UserMonsterListController>();
				this.monsterListObject.AppendChild(this.userMonsterListController.gameObject, false);
				// The second callback applies this screen's state to the list's cells, and the
				// third routes each cell tap to OnCellTap.
				this.userMonsterListController.Initialize(UserMonsterListController.FilterMode.Enhancement, delegate
				{
				}, delegate
				{
					// Material-only categories stay selectable only while materials are being
					// chosen; in SelectMaterial the protected and leader monsters are also blocked
					// again.
					this.SetActiveFairyAndSkillHeart(this.enhancementMode == MonsterEnhancementController.EnhancementMode.SelectMaterial);
					if (this.enhancementMode == MonsterEnhancementController.EnhancementMode.SelectMaterial)
					{
						this.SetMonsterListNotMaterializedUnSelectable();
					}
					if (this.baseMonster != null)
					{
						this.userMonsterListController.Cells.FindOption((UserMonsterCellController cell) => cell.WrappedUserMonster.UserMonster.id == this.baseMonster.UserMonster.id).ForEach(delegate(UserMonsterCellController cell)
						{
							cell.BaseChecked = true;
						});
					}
					// Restores the order numbers on cells that are already sacrifices, while a
					// calculator exists.
					if (this.enhancementCalculator != null)
					{
						this.SetMonsterListNumberChecked(true);
						this.ReorderMonsterListNumberChecked();
					}
					// Pops the id that RenderAnimation saved after an enhancement; when that
					// monster is still in the list, ChangeBase clears any base first, so OnCellTap
					// takes the branch where baseMonster is null and selects it as base again.
					Option<long> option = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<long>(MemoryStorageManager.StorageKey.EnhancedTemporaryUserMonsterIdName);
					if (option.IsDefined())
					{
						long _id = option.Get();
						UserMonsterCellController userMonsterCellController = this.userMonsterListController.Cells.Find((UserMonsterCellController l) => l.WrappedUserMonster.UserMonster.id == _id);
						if (userMonsterCellController != null)
						{
							this.ChangeBase();
							this.OnCellTap(userMonsterCellController);
						}
					}
				}, delegate(UserMonsterCellController monsterCellController)
				{
					this.OnCellTap(monsterCellController);
				});
			}
			this.ResetSacrificeList();
			this.latestSacrificeListUserMonsterIds = new List<long>();
			// Number marks are cleared while the calculator still exists, because
			// SetMonsterListNumberChecked reads its sacrifice list.
			if (this.enhancementCalculator != null)
			{
				this.SetMonsterListNumberChecked(false);
				this.enhancementCalculator = null;
			}
			this.ResetBaseMonster();
			this.CalcMonsterExp();
			this.enhancementExecuteButton.interactable = false;
			this.ResetSkills();
			this.ToggleViewWithMode();
			// Each call pushes one back key handler that runs the same mode-dependent return as
			// the return button.
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(delegate
			{
				this.DoOnReturn();
			});
		}

		/// <summary>
		/// Fills the food ability cells from the base monster's slot ids; it does nothing when no
		/// base is set, and it hides every cell for non-Normal categories.
		/// </summary>
		private void SetFoodAbilities()
		{
			if (this.baseMonster != null)
			{
				if (this.baseMonster.Monster.GetCategory() == Monster.Category.Normal)
				{
					for (int i = 0; i < this.foodAbilityCells.Count; i++)
					{
						// Slot ids are read by cell index, so cell i shows slot i of the base
						// monster.
						long num = this.baseMonster.UserMonster.foodAbilityIds[i];
						FoodAbilityCellController foodAbilityCellController = this.foodAbilityCells[i];
						foodAbilityCellController.Reset();
						foodAbilityCellController.Show();
						foodAbilityCellController.SlotIndex = i;
						// Slot id -1 marks the cell as locked and 0 leaves it as a shown empty
						// slot; any other id is looked up, and GetOrException throws when no
						// ability has that id.
						switch (num)
						{
						case -1L:
							foodAbilityCellController.Locked = true;
							continue;
						case 0L:
							continue;
						}
						FoodAbility foodAbility = this.foodAbilityDao.FindById(num).GetOrException(null);
						foodAbilityCellController.SetFoodAbility(foodAbility);
						foodAbilityCellController.ShowLevelText = true;
					}
				}
				else
				{
					foreach (FoodAbilityCellController current in this.foodAbilityCells)
					{
						current.Hide();
					}
				}
			}
		}

		/// <summary>
		/// In material selection, protected monsters and the current leader cannot be tapped, but
		/// the base monster itself is left as it is; baseMonster must be non-null here.
		/// </summary>
		private void SetMonsterListNotMaterializedUnSelectable()
		{
			this.userMonsterListController.Cells.ForEach(delegate(UserMonsterCellController f)
			{
				if (f.WrappedUserMonster.UserMonster.id != this.baseMonster.UserMonster.id && (f.WrappedUserMonster.UserMonster.protection || f.WrappedUserMonster.UserMonster.id == ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.leaderUserMonsterId))
				{
					f.SelectEnable = false;
				}
			});
		}

		/// <summary>
		/// Sets or clears the number marker on each list cell whose user monster is a current
		/// sacrifice; it needs enhancementCalculator to be non-null.
		/// </summary>
		private void SetMonsterListNumberChecked(bool isNumberChecked)
		{
			using (IEnumerator<WrappedUserMonster> enumerator = this.enhancementCalculator.GetSacrificeMonsters().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					WrappedUserMonster sm = enumerator.Current;
					this.userMonsterListController.Cells.FindOption((UserMonsterCellController cell) => cell.WrappedUserMonster.UserMonster.id == sm.UserMonster.id).ForEach(delegate(UserMonsterCellController cell)
					{
						cell.NumberChecked = isNumberChecked;
					});
				}
			}
		}

		/// <summary>
		/// Clears the base and selected marks on the list cell that matches the current base, then
		/// drops the base.
		/// </summary>
		private void ResetBaseMonster()
		{
			if (this.baseMonster != null)
			{
				this.userMonsterListController.Cells.FindOption((UserMonsterCellController cell) => cell.WrappedUserMonster.UserMonster.id == this.baseMonster.UserMonster.id).ForEach(delegate(UserMonsterCellController cell)
				{
					cell.BaseChecked = false;
					cell.Selected = false;
				});
			}
			this.baseMonster = null;
		}

		/// <summary>
		/// Empties every sacrifice display slot and hides every slot-open mark without restarting
		/// their tweens.
		/// </summary>
		private void ResetSacrificeList()
		{
			this.sacrificeList.ForEach(delegate(UserMonsterCellController s)
			{
				s.UnSet();
			});
			this.ClearAllTargetMark(false);
		}

		/// <summary>
		/// Enables or disables selection only for cells in the material-only categories that
		/// IsFairyOrSkillHeart recognises.
		/// </summary>
		private void SetActiveFairyAndSkillHeart(bool active)
		{
			this.userMonsterListController.Cells.Filter((UserMonsterCellController c) => this.IsFairyOrSkillHeart(c)).ForEach(delegate(UserMonsterCellController c)
			{
				c.SelectEnable = active;
			});
		}

		/// <summary>
		/// True for plus, skill heart (single or all) and ability slot fairy categories; these can
		/// be materials but are refused as a base in OnCellTap.
		/// </summary>
		private bool IsFairyOrSkillHeart(UserMonsterCellController monsterCellController)
		{
			Monster monster = monsterCellController.WrappedUserMonster.Monster;
			return monster.IsCategoryPlus() || monster.IsCategorySkillHeartOrAllSkillHeart() || monster.IsCategoryAbilitySlotFairy();
		}

		/// <summary>
		/// Returns to base selection without rebuilding the list: sacrifices, number marks,
		/// calculator, base, snapshot, skills and the execute button are all reset, and every cell
		/// becomes selectable again before material categories are disabled.
		/// </summary>
		public void ChangeBase()
		{
			this.ResetSacrificeList();
			// Runs before the calculator is set to null, since it enumerates the calculator's
			// sacrifices.
			this.SetMonsterListNumberChecked(false);
			this.enhancementCalculator = null;
			this.userMonsterListController.Cells.ForEach(delegate(UserMonsterCellController f)
			{
				f.SelectEnable = true;
			});
			this.ResetBaseMonster();
			this.latestSacrificeListUserMonsterIds = new List<long>();
			this.CalcMonsterExp();
			this.SetActiveFairyAndSkillHeart(false);
			this.enhancementExecuteButton.interactable = false;
			this.ResetSkills();
			this.enhancementMode = MonsterEnhancementController.EnhancementMode.SelectBase;
			this.ToggleViewWithMode();
		}

		public void OnChangeBase()
		{
			this.ChangeBase();
		}

		/// <summary>
		/// The button path removes a back key entry before running the same logic the back key
		/// handler runs; DoOnReturn then pushes a fresh entry when it stays on this screen.
		/// </summary>
		public void OnReturn()
		{
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
			this.DoOnReturn();
		}

		/// <summary>
		/// SelectBase leaves to the home scene, PrepareEnhancement goes back to base selection, and
		/// SelectMaterial throws away material edits made since OnChangeSacrifice; any other value
		/// throws.
		/// </summary>
		private void DoOnReturn()
		{
			switch (this.enhancementMode)
			{
			case MonsterEnhancementController.EnhancementMode.SelectBase:
				this.GoToHome();
				break;
			case MonsterEnhancementController.EnhancementMode.PrepareEnhancement:
				// Pushed again because this return keeps the player on the screen, so the back key
				// must still work afterwards.
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(delegate
				{
					this.DoOnReturn();
				});
				this.ChangeBase();
				break;
			case MonsterEnhancementController.EnhancementMode.SelectMaterial:
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(delegate
				{
					this.DoOnReturn();
				});
				// Removes every current sacrifice from the calculator and clears its number mark,
				// matching each one to its list cell by user monster id.
				this.enhancementCalculator.GetSacrificeMonsters().Map((WrappedUserMonster s) => StructUtil.Wrap(s.UserMonster.id)).ForEach(delegate(long sacrificeMonsterId)
				{
					foreach (UserMonsterCellController current in this.userMonsterListController.Cells)
					{
						if (current.WrappedUserMonster.UserMonster.id == sacrificeMonsterId)
						{
							current.NumberChecked = false;
							this.enhancementCalculator.RemoveSacrifice(current);
							break;
						}
					}
				});
				// Re-adds the snapshot in its saved order. Example: the snapshot is [A,B] and the
				// player removed A and added C, giving [B,C]; after removing both, re-adding gives
				// [A,B] again.
				this.latestSacrificeListUserMonsterIds.ForEach(delegate(long latestSacrificeListUserMonsterId)
				{
					foreach (UserMonsterCellController current in this.userMonsterListController.Cells)
					{
						if (current.WrappedUserMonster.UserMonster.id == latestSacrificeListUserMonsterId)
						{
							current.NumberChecked = true;
							this.enhancementCalculator.AddSacrifice(current);
							break;
						}
					}
				});
				this.ReorderSacrificeList();
				// The mode is set before CalcMonsterExp so that the view refresh shows the preview
				// panel for PrepareEnhancement.
				this.enhancementExecuteButton.interactable = this.enhancementCalculator.SacrificeCount() > 0;
				this.enhancementMode = MonsterEnhancementController.EnhancementMode.PrepareEnhancement;
				this.CalcMonsterExp();
				break;
			default:
				throw new InvalidEnumArgumentException();
			}
		}

		/// <summary>
		/// Accepts the current material picks and returns to the preview; the snapshot is left
		/// alone and retaken the next time OnChangeSacrifice runs.
		/// </summary>
		public void OnCommitMaterial()
		{
			this.enhancementMode = MonsterEnhancementController.EnhancementMode.PrepareEnhancement;
			this.ToggleViewWithMode();
		}

		/// <summary>
		/// Shows the skill block with all four cells cleared for a Normal base; the return inside
		/// the using block skips the final line, so the block is hidden only for no base or a
		/// non-Normal base.
		/// </summary>
		private void ResetSkills()
		{
			if (this.baseMonster != null && this.baseMonster.Monster.GetCategory() == Monster.Category.Normal)
			{
				this.characterSkill.SetActive(true);
				List<SkillIconCellController> list = new List<SkillIconCellController>
				{
					this.skill1IconCell,
					this.skill2IconCell,
					this.skill3IconCell,
					this.leaderSkillIconCell
				};
				using (List<SkillIconCellController>.Enumerator enumerator = list.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						SkillIconCellController current = enumerator.Current;
						current.Reset();
					}
					return;
				}
			}
			this.characterSkill.SetActive(false);
		}

		/// <summary>
		/// Skill i goes into cell i among the three regular cells, null entries leave their cell
		/// cleared by ResetSkills, and the leader skill fills its own cell when defined.
		/// </summary>
		private void SetSkills(WrappedUserMonster wrappedUserMonster)
		{
			if (this.baseMonster != null && this.baseMonster.Monster.GetCategory() == Monster.Category.Normal)
			{
				this.characterSkill.SetActive(true);
				this.ResetSkills();
				List<UserSkill> skills = wrappedUserMonster.Skills;
				List<SkillIconCellController> list = new List<SkillIconCellController>
				{
					this.skill1IconCell,
					this.skill2IconCell,
					this.skill3IconCell
				};
				for (int i = 0; i < skills.Count; i++)
				{
					if (skills[i] != null)
					{
						this.SetSkill(list[i], skills[i], false);
					}
				}
				Option<UserSkill> leaderSkill = wrappedUserMonster.LeaderSkill;
				if (leaderSkill.IsDefined())
				{
					this.SetSkill(this.leaderSkillIconCell, leaderSkill.Get(), true);
				}
			}
			else
			{
				this.characterSkill.SetActive(false);
			}
		}

		/// <summary>
		/// The level text stays visible only for a regular skill that is not locked; leader and
		/// locked skills hide it.
		/// </summary>
		private void SetSkill(SkillIconCellController skillIconCellController, UserSkill userSkill, bool isLeaderSkill = false)
		{
			skillIconCellController.SetSkill(userSkill);
			skillIconCellController.SetLevel(userSkill.level);
			if (isLeaderSkill)
			{
				skillIconCellController.ShowLevelText = false;
			}
			if (userSkill.IsLocked())
			{
				skillIconCellController.ShowLevelText = false;
			}
		}

		/// <summary>
		/// Every tap first moves the selected highlight to the tapped cell; what happens next
		/// depends on the mode, and in PrepareEnhancement only the highlight changes before the
		/// view refresh.
		/// </summary>
		public void OnCellTap(UserMonsterCellController monsterCellController)
		{
			this.userMonsterListController.Cells.ForEach(delegate(UserMonsterCellController cell)
			{
				cell.Selected = false;
			});
			monsterCellController.Selected = true;
			if (this.enhancementMode == MonsterEnhancementController.EnhancementMode.SelectBase)
			{
				if (this.baseMonster == null)
				{
					// Material-only categories cannot become the base, so the tap ends after the
					// highlight and without a view refresh.
					if (this.IsFairyOrSkillHeart(monsterCellController))
					{
						return;
					}
					// The calculator and the base come from the same cell; UpdateView reads the
					// calculator's Base while other code reads baseMonster.
					this.enhancementCalculator = new EnhancementCalculator(monsterCellController);
					this.baseMonster = monsterCellController.WrappedUserMonster;
					monsterCellController.BaseChecked = true;
					this.SetSkills(this.baseMonster);
					this.SetIconImage(delegate
					{
						if (this.baseMonster != null)
						{
							Sprite sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(this.baseMonster.Monster.GetBattleImageId());
							return new Some<Sprite>(sprite);
						}
						return new None<Sprite>();
					});
					this.SetFoodAbilities();
					this.SetActiveFairyAndSkillHeart(true);
					this.SetMonsterListNotMaterializedUnSelectable();
					// The evolution chain is computed once per base and is used by slot-open marks
					// and by the useless-fairy check.
					this.candidateMonsterIds = this.findFamiliesByMonster(this.baseMonster.Monster.id);
					// Choosing a base jumps straight to the preview; materials are chosen later,
					// through OnChangeSacrifice.
					this.enhancementMode = MonsterEnhancementController.EnhancementMode.PrepareEnhancement;
				}
				else if (monsterCellController.WrappedUserMonster.UserMonster.id == this.baseMonster.UserMonster.id)
				{
					this.ChangeBase();
					return;
				}
			}
			else if (this.enhancementMode == MonsterEnhancementController.EnhancementMode.SelectMaterial)
			{
				// The base, the leader and protected monsters are never accepted as materials; the
				// tap is ignored without a view refresh.
				if (monsterCellController.WrappedUserMonster.UserMonster.id == this.baseMonster.UserMonster.id || monsterCellController.WrappedUserMonster.UserMonster.id == ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.leaderUserMonsterId || monsterCellController.WrappedUserMonster.UserMonster.protection)
				{
					return;
				}
				// Tapping a chosen material removes it, and the other materials are renumbered and
				// laid out in the slots again; the execute button turns off once none are left.
				if (this.enhancementCalculator.ExistsSacrifice(monsterCellController))
				{
					this.enhancementCalculator.RemoveSacrifice(monsterCellController);
					monsterCellController.NumberChecked = false;
					this.ReorderMonsterListNumberChecked();
					this.ReorderSacrificeList();
					if (this.enhancementCalculator.SacrificeCount() < 1)
					{
						this.enhancementExecuteButton.interactable = false;
					}
				}
				else if (this.enhancementCalculator.SacrificeCount() >= this.MaxEnhanceMaterialCount)
				{
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow("確認", "これ以上選択できません。", null);
				}
				else
				{
					this.enhancementCalculator.AddSacrifice(monsterCellController);
					monsterCellController.NumberChecked = true;
					this.ReorderMonsterListNumberChecked();
					this.ReorderSacrificeList();
					this.enhancementExecuteButton.interactable = true;
				}
			}
			// Refreshes the preview, gauge, panel positions and count label for every tap that was
			// not ignored earlier.
			this.CalcMonsterExp();
		}

		/// <summary>
		/// Gives each sacrifice's list cell a 1-based number from its position in the calculator.
		/// Example: sacrifices [X,Y,Z] with Y removed become X=1 and Z=2.
		/// </summary>
		private void ReorderMonsterListNumberChecked()
		{
			this.enhancementCalculator.GetSacrificeMonsters().ZipWithIndex<WrappedUserMonster>().ForEach(delegate(Tuple<WrappedUserMonster, int> t)
			{
				this.userMonsterListController.Cells.FindOption((UserMonsterCellController cell) => cell.WrappedUserMonster.UserMonster.id == t.Item1.UserMonster.id).ForEach(delegate(UserMonsterCellController cell)
				{
					cell.SetNumber(t.Item2 + 1);
				});
			});
		}

		/// <summary>
		/// Rebuilds the sacrifice slots from scratch: it clears all slots and marks, then fills
		/// slot i with sacrifice i, adding skill-up info and a slot-open mark where one applies.
		/// </summary>
		private void ReorderSacrificeList()
		{
			// Fetched once for all sacrifices, before any slot is reset, and passed to the
			// three-argument CalcSkillLevelUpType.
			List<UserSkill> baseSkills = this.baseMonster.GetSkillsBeingAbleToLevelUpByEnhancement();
			this.ResetSacrificeList();
			int renderedTargetAbilitySlots = 0;
			int emptyFoodAbilitySlotCount = this.baseMonster.UserMonster.GetEmptyFoodAbilitySlotCount();
			this.enhancementCalculator.GetSacrificeMonsters().ZipWithIndex<WrappedUserMonster>().ForEach(delegate(Tuple<WrappedUserMonster, int> sacrifice)
			{
				WrappedUserMonster item = sacrifice.Item1;
				UserMonsterCellController userMonsterCellController = this.sacrificeList[sacrifice.Item2];
				userMonsterCellController.SkillUpTypeInfo = this.CalcSkillLevelUpType(this.baseMonster, item, baseSkills);
				// Marks are given out in sacrifice order only up to the base's empty slot count.
				// Example: with one empty slot and [same-element fairy, family member], only the
				// fairy's slot is marked, because the counter reaches 1 before the second one is
				// checked.
				if (emptyFoodAbilitySlotCount > renderedTargetAbilitySlots)
				{
					bool flag = this.ShowAddAbilitySlot(this.baseMonster, item, sacrifice.Item2);
					if (flag)
					{
						renderedTargetAbilitySlots++;
					}
				}
				userMonsterCellController.InfoType = UserMonsterCellController.Info.Level;
				userMonsterCellController.SetMonster(item);
				userMonsterCellController.LoadImage();
				userMonsterCellController.UpdateInfo();
			});
		}

		/// <summary>
		/// Returns true and shows the mark for slot i when the base is Normal and has an empty food
		/// slot and the sacrifice is either an ability slot fairy of the base's element or a
		/// monster on the base's evolution chain; otherwise the mark is hidden, or left untouched
		/// by the early returns.
		/// </summary>
		private bool ShowAddAbilitySlot(WrappedUserMonster baseUserMonster, WrappedUserMonster sacrificeWrappedUserMonster, int i)
		{
			if (!baseUserMonster.UserMonster.hasEmptyFoodAbilitySlot())
			{
				return false;
			}
			if (baseUserMonster.Monster.GetCategory() != Monster.Category.Normal)
			{
				return false;
			}
			if (sacrificeWrappedUserMonster.Monster.GetCategory() == Monster.Category.AbilitySlotFairy)
			{
				if (sacrificeWrappedUserMonster.Monster.GetElement() == baseUserMonster.Monster.GetElement())
				{
					this.ShowAbilitySlotOpenTargetMarkAnimation(this.targetMarkPlayers[i]);
					return true;
				}
				this.HideAbilitySlotOpenTargetMarkAnimation(this.targetMarkPlayers[i]);
				return false;
			}
			else
			{
				if (this.candidateMonsterIds.Contains(sacrificeWrappedUserMonster.Monster.id))
				{
					this.ShowAbilitySlotOpenTargetMarkAnimation(this.targetMarkPlayers[i]);
					return true;
				}
				this.HideAbilitySlotOpenTargetMarkAnimation(this.targetMarkPlayers[i]);
				return false;
			}
		}

		/// <summary>
		/// Hides every mark; with isPlay set, it also starts each mark's tween, which only Start
		/// asks for.
		/// </summary>
		private void ClearAllTargetMark(bool isPlay)
		{
			using (List<BasicTweenPlayer>.Enumerator enumerator = this.targetMarkPlayers.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					BasicTweenPlayer current = enumerator.Current;
					this.HideAbilitySlotOpenTargetMarkAnimation(current);
					if (isPlay)
					{
						current.Play((Action)null);
					}
				}
			}
		}

		/// <summary>
		/// A scale of one shows the mark and a scale of zero hides it, while the tween object stays
		/// active.
		/// </summary>
		private void ShowAbilitySlotOpenTargetMarkAnimation(BasicTweenPlayer targetMarkPlayer)
		{
			targetMarkPlayer.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		}

		private void HideAbilitySlotOpenTargetMarkAnimation(BasicTweenPlayer targetMarkPlayer)
		{
			targetMarkPlayer.gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
		}

		/// <summary>
		/// Walks back to the first monster of the recipe chain, then forward from it. Example: with
		/// recipes A→B and B→C and a base of C, the root is A and the result is [A,B,C].
		/// </summary>
		private List<long> findFamiliesByMonster(long monsterId)
		{
			long baseMonsterId = this.findBaseMonsterByToMonster(monsterId);
			return this.findFamiliesByBaseMonster(baseMonsterId);
		}

		/// <summary>
		/// Follows recipes backwards through fromMonsterId until no recipe produces the current id;
		/// that id is the root.
		/// </summary>
		private long findBaseMonsterByToMonster(long monsterId)
		{
			Option<MonsterRecipe> option = this.monsterRecipeDao.FindByToMonsterId(monsterId);
			if (!option.IsDefined())
			{
				return monsterId;
			}
			return this.findBaseMonsterByToMonster(option.Get().fromMonsterId);
		}

		/// <summary>
		/// Starts the list with the root and appends each recipe's target in turn, following the
		/// one recipe that FindByFromMonsterId returns at each step, until none is found.
		/// </summary>
		private List<long> findFamiliesByBaseMonster(long baseMonsterId)
		{
			List<long> list = new List<long>();
			list.Add(baseMonsterId);
			long num = baseMonsterId;
			while (true)
			{
				Option<MonsterRecipe> option = this.monsterRecipeDao.FindByFromMonsterId(num);
				if (!option.IsDefined())
				{
					break;
				}
				long id = option.Get().toMonster.id;
				list.Add(id);
				num = id;
			}
			return list;
		}

		/// <summary>
		/// Convenience overload that computes the base's levelable skills for a single check;
		/// ReorderSacrificeList uses the other overload with a list it has already computed.
		/// </summary>
		private SkillUpInfoController.SkillUpType CalcSkillLevelUpType(WrappedUserMonster baseUserMonster, WrappedUserMonster sacrificeWrappedUserMonster)
		{
			List<UserSkill> baseSkillsCanBeLeveledUp = baseUserMonster.GetSkillsBeingAbleToLevelUpByEnhancement();
			return this.CalcSkillLevelUpType(baseUserMonster, sacrificeWrappedUserMonster, baseSkillsCanBeLeveledUp);
		}

		/// <summary>
		/// Returns None when no base skill can still level up. Otherwise an all-skill heart always
		/// counts; a skill heart counts only when its element matches the base's; any other monster
		/// counts when one of its skills shares a group id with a levelable base skill.
		/// </summary>
		private SkillUpInfoController.SkillUpType CalcSkillLevelUpType(WrappedUserMonster baseUserMonster, WrappedUserMonster sacrificeWrappedUserMonster, List<UserSkill> baseSkillsCanBeLeveledUp)
		{
			if (baseSkillsCanBeLeveledUp.NonEmpty<UserSkill>())
			{
				if (sacrificeWrappedUserMonster.UserMonster.monster.GetCategory() == Monster.Category.AllSkillHeart)
				{
					return SkillUpInfoController.SkillUpType.Fixing;
				}
				if (sacrificeWrappedUserMonster.UserMonster.monster.GetCategory() == Monster.Category.SkillHeart)
				{
					if (sacrificeWrappedUserMonster.UserMonster.monster.GetElement() == baseUserMonster.UserMonster.monster.GetElement())
					{
						return SkillUpInfoController.SkillUpType.Fixing;
					}
				}
				else
				{
					using (List<UserSkill>.Enumerator enumerator = sacrificeWrappedUserMonster.Skills.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							UserSkill sacrificeSkill = enumerator.Current;
							if (baseSkillsCanBeLeveledUp.Any((UserSkill baseSkill) => baseSkill.skill.groupId == sacrificeSkill.skill.groupId))
							{
								return SkillUpInfoController.SkillUpType.Fixing;
							}
						}
					}
				}
			}
			return SkillUpInfoController.SkillUpType.None;
		}

		private void SetSelectedMaterialCountAndTotal()
		{
			// Shows "0/10"-style text, using 0 as the count while no calculator exists.
			this.selectedMaterialCountAndTotal.text = string.Format("{0}/{1}", (this.enhancementCalculator == null) ? 0 : this.enhancementCalculator.SacrificeCount(), this.MaxEnhanceMaterialCount);
		}

		private void CalcMonsterExp()
		{
			this.UpdateView();
		}

		/// <summary>
		/// With no base, every preview field is zeroed; otherwise base and projected values come
		/// from the calculator. It always ends by rendering the stat texts, setting the gauge and
		/// repositioning panels for the current mode.
		/// </summary>
		private void UpdateView()
		{
			if (this.baseMonster == null)
			{
				this.iconImage.overrideSprite = null;
				this.nameText.text = string.Empty;
				this.raceText.text = string.Empty;
				this.beforeLevelText.text = string.Format("{0}", 0);
				this.afterLevelText.text = string.Format("{0}", 0);
				this.addExpText.text = string.Format("+{0}", 0);
				this.beforeLifePointText.Initialize(this.ToValueText(0L));
				this.afterLifePointText.Initialize(this.ToValueText(0L));
				this.lifePointPlusText.Initialize("+0");
				this.beforeAttackPowerText.Initialize(this.ToValueText(0L));
				this.afterAttackPowerText.Initialize(this.ToValueText(0L));
				this.attackPowerPlusText.Initialize("+0");
				this.beforeRecoverPowerText.Initialize(this.ToValueText(0L));
				this.afterRecoverPowerText.Initialize(this.ToValueText(0L));
				this.recoverPowerPlusText.Initialize("+0");
				this.beforeSpeedText.Initialize(this.ToValueText(0L));
				this.afterSpeedText.Initialize(this.ToValueText(0L));
				this.speedPlusText.Initialize("+0");
				this.needGoldText.text = string.Format("{0}", 0);
				this.needGoldText.color = this.needGoldNormalColor;
				this.currentGold.text = NumberUtil.ToStringWithComma(ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.DisplayableGold);
				this.selectedMaterialBeforeLevel.text = "0";
				this.selectedMaterialAfterLevel.text = "0";
				this.selectedMaterialExp.text = "EXP +0";
			}
			else
			{
				// The projected monster and the sacrifice plus totals are read once and used for
				// every stat row below.
				WrappedUserMonster @base = this.enhancementCalculator.Base;
				WrappedUserMonster afterExistentUserMonster = this.enhancementCalculator.GetAfterExistentUserMonster();
				EnhancementSacrificePlus afterEnhancementSacrificePlus = this.enhancementCalculator.GetAfterEnhancementSacrificePlus();
				this.SetIconImage(delegate
				{
					if (this.baseMonster != null)
					{
						Sprite sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(this.baseMonster.Monster.GetBattleImageId());
						return new Some<Sprite>(sprite);
					}
					return new None<Sprite>();
				});
				this.nameText.text = string.Format("{0}", @base.UserMonster.monster.name);
				// The race suffix appears only for Normal monsters, in parentheses.
				this.raceText.text = ((@base.UserMonster.monster.GetCategory() != Monster.Category.Normal) ? string.Empty : "({0})".Formats(new object[]
				{
					@base.UserMonster.monster.race
				}));
				if (@base.IsLevelMax())
				{
					this.beforeLevelText.text = "MAX";
					this.selectedMaterialBeforeLevel.text = "MAX";
				}
				else
				{
					this.beforeLevelText.text = string.Format("{0}", @base.UserMonster.level);
					this.selectedMaterialBeforeLevel.text = string.Format("{0}", @base.UserMonster.level);
				}
				if (afterExistentUserMonster.IsLevelMax())
				{
					this.afterLevelText.text = "MAX";
					this.selectedMaterialAfterLevel.text = "MAX";
				}
				else
				{
					this.afterLevelText.text = string.Format("{0}", afterExistentUserMonster.UserMonster.level);
					this.selectedMaterialAfterLevel.text = string.Format("{0}", afterExistentUserMonster.UserMonster.level);
				}
				this.addExpText.text = string.Format("+{0}", NumberUtil.ToStringWithComma(this.enhancementCalculator.GetTotalExp()));
				this.selectedMaterialExp.text = string.Format("EXP +{0}", NumberUtil.ToStringWithComma(this.enhancementCalculator.GetTotalExp()));
				// For each stat, the plus power is appended only when the monster already has plus
				// points in that stat; the before and after sides are decided separately.
				if (@base.UserMonster.lifePointPlus > 0)
				{
					this.beforeLifePointText.Initialize(this.ToValueText(@base.LifePoint), this.ToPlusValueText(@base.LifePointPlusPower));
				}
				else
				{
					this.beforeLifePointText.Initialize(this.ToValueText(@base.LifePoint));
				}
				if (afterExistentUserMonster.UserMonster.lifePointPlus > 0)
				{
					this.afterLifePointText.Initialize(this.ToValueText(afterExistentUserMonster.LifePoint), this.ToPlusValueText(afterExistentUserMonster.LifePointPlusPower));
				}
				else
				{
					this.afterLifePointText.Initialize(this.ToValueText(afterExistentUserMonster.LifePoint));
				}
				// Each plus row pairs the projected monster's plus count with the plus that the
				// sacrifices bring.
				this.lifePointPlusText.Initialize("+{0}".Formats(new object[]
				{
					afterExistentUserMonster.UserMonster.lifePointPlus
				}), "+{0}".Formats(new object[]
				{
					afterEnhancementSacrificePlus.lifePointPlus
				}));
				if (@base.UserMonster.attackPowerPlus > 0)
				{
					this.beforeAttackPowerText.Initialize(this.ToValueText(@base.AttackPower), this.ToPlusValueText(@base.AttackPowerPlusPower));
				}
				else
				{
					this.beforeAttackPowerText.Initialize(this.ToValueText(@base.AttackPower));
				}
				if (afterExistentUserMonster.UserMonster.attackPowerPlus > 0)
				{
					this.afterAttackPowerText.Initialize(this.ToValueText(afterExistentUserMonster.AttackPower), this.ToPlusValueText(afterExistentUserMonster.AttackPowerPlusPower));
				}
				else
				{
					this.afterAttackPowerText.Initialize(this.ToValueText(afterExistentUserMonster.AttackPower));
				}
				this.attackPowerPlusText.Initialize("+{0}".Formats(new object[]
				{
					afterExistentUserMonster.UserMonster.attackPowerPlus
				}), "+{0}".Formats(new object[]
				{
					afterEnhancementSacrificePlus.attackPowerPlus
				}));
				if (@base.UserMonster.curePowerPlus > 0)
				{
					this.beforeRecoverPowerText.Initialize(this.ToValueText(@base.CurePower), this.ToPlusValueText(@base.CurePowerPlusPower));
				}
				else
				{
					this.beforeRecoverPowerText.Initialize(this.ToValueText(@base.CurePower));
				}
				if (afterExistentUserMonster.UserMonster.curePowerPlus > 0)
				{
					this.afterRecoverPowerText.Initialize(this.ToValueText(afterExistentUserMonster.CurePower), this.ToPlusValueText(afterExistentUserMonster.CurePowerPlusPower));
				}
				else
				{
					this.afterRecoverPowerText.Initialize(this.ToValueText(afterExistentUserMonster.CurePower));
				}
				this.recoverPowerPlusText.Initialize("+{0}".Formats(new object[]
				{
					afterExistentUserMonster.UserMonster.curePowerPlus
				}), "+{0}".Formats(new object[]
				{
					afterEnhancementSacrificePlus.curePowerPlus
				}));
				if (@base.UserMonster.speedPlus > 0)
				{
					this.beforeSpeedText.Initialize(this.ToValueText(@base.Speed), this.ToPlusValueText(@base.SpeedPlusPower));
				}
				else
				{
					this.beforeSpeedText.Initialize(this.ToValueText(@base.Speed));
				}
				if (afterExistentUserMonster.UserMonster.speedPlus > 0)
				{
					this.afterSpeedText.Initialize(this.ToValueText(afterExistentUserMonster.Speed), this.ToPlusValueText(afterExistentUserMonster.SpeedPlusPower));
				}
				else
				{
					this.afterSpeedText.Initialize(this.ToValueText(afterExistentUserMonster.Speed));
				}
				this.speedPlusText.Initialize("+{0}".Formats(new object[]
				{
					afterExistentUserMonster.UserMonster.speedPlus
				}), "+{0}".Formats(new object[]
				{
					afterEnhancementSacrificePlus.speedPlus
				}));
				// Cost is compared with the gold field, while the label below shows
				// DisplayableGold; the cost turns to the error color when it is larger.
				long gold = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.gold;
				long totalNeedGold = this.enhancementCalculator.GetTotalNeedGold();
				if (totalNeedGold > gold)
				{
					this.needGoldText.color = this.needGoldErrorColor;
				}
				else
				{
					this.needGoldText.color = this.needGoldNormalColor;
				}
				this.needGoldText.text = NumberUtil.ToStringWithComma(this.enhancementCalculator.GetTotalNeedGold());
				this.currentGold.text = NumberUtil.ToStringWithComma(ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.DisplayableGold);
			}
			this.beforeLifePointText.Render();
			this.afterLifePointText.Render();
			this.beforeAttackPowerText.Render();
			this.afterAttackPowerText.Render();
			this.beforeRecoverPowerText.Render();
			this.afterRecoverPowerText.Render();
			this.beforeSpeedText.Render();
			this.afterSpeedText.Render();
			this.lifePointPlusText.Render();
			this.attackPowerPlusText.Render();
			this.recoverPowerPlusText.Render();
			this.speedPlusText.Render();
			this.SetGaugeValue();
			// Because UpdateView ends here, every CalcMonsterExp call also updates panel
			// positions, mode texts and the material count.
			this.ToggleViewWithMode();
		}

		/// <summary>
		/// Only the panels and buttons for the current mode are in place: SelectBase shows the list
		/// and the home button, PrepareEnhancement shows the preview and the return button,
		/// SelectMaterial shows the list, the material panel and the cancel button; any other value
		/// throws.
		/// </summary>
		private void ToggleViewWithMode()
		{
			switch (this.enhancementMode)
			{
			case MonsterEnhancementController.EnhancementMode.SelectBase:
				this.monsterEnhancementPrepareObject.transform.position = this.InvisiblePosition;
				this.monsterEnhancementSelectMaterialPanelObject.transform.position = this.InvisiblePosition;
				this.monsterListObject.transform.position = this.monsterListObjectOriginalPosition;
				this.homeButton.gameObject.SetActive(true);
				this.returnButton.gameObject.SetActive(false);
				this.cancelButton.gameObject.SetActive(false);
				break;
			case MonsterEnhancementController.EnhancementMode.PrepareEnhancement:
				this.monsterEnhancementPrepareObject.transform.position = this.monsterEnhancementPrepareObjectOriginalPosition;
				this.monsterEnhancementSelectMaterialPanelObject.transform.position = this.InvisiblePosition;
				this.monsterListObject.transform.position = this.InvisiblePosition;
				this.homeButton.gameObject.SetActive(false);
				this.returnButton.gameObject.SetActive(true);
				this.cancelButton.gameObject.SetActive(false);
				break;
			case MonsterEnhancementController.EnhancementMode.SelectMaterial:
				this.monsterEnhancementPrepareObject.transform.position = this.InvisiblePosition;
				this.monsterEnhancementSelectMaterialPanelObject.transform.position = this.monsterEnhancementSelectMaterialPanelObjectOriginalPosition;
				this.monsterListObject.transform.position = this.monsterListObjectOriginalPosition;
				this.homeButton.gameObject.SetActive(false);
				this.returnButton.gameObject.SetActive(false);
				this.cancelButton.gameObject.SetActive(true);
				break;
			default:
				throw new InvalidEnumArgumentException();
			}
			this.modeSubText.text = this.GetModeSubText();
			this.modeDescription.text = this.GetModeDescription();
			this.SetSelectedMaterialCountAndTotal();
		}

		private string ToValueText(long value)
		{
			return string.Format("{0}", value);
		}

		private string ToPlusValueText(long value)
		{
			return string.Format("+{0}", value);
		}

		/// <summary>
		/// With no base, the gauge is empty and the estimate matches it; with a base at max level
		/// (no next level), the slider is left full.
		/// </summary>
		private void SetGaugeValue()
		{
			if (this.baseMonster == null)
			{
				this.expGauge.minValue = 0f;
				this.expGauge.maxValue = 1f;
				this.expGauge.value = 0f;
				RectTransform fillRect = this.expGauge.fillRect;
				this.estimateExpGauge.anchorMax = fillRect.anchorMax;
			}
			else
			{
				MonsterLevel currentLevel = this.enhancementCalculator.Base.GetCurrentLevel();
				Option<MonsterLevel> nextLevel = this.enhancementCalculator.Base.GetNextLevel();
				this.expGauge.minValue = 0f;
				this.expGauge.maxValue = 1f;
				this.expGauge.value = 1f;
				// With a next level, the slider spans the current level's exp to the next level's
				// exp. The projected exp, capped at the next threshold, is set briefly so the fill
				// rect's anchor can be copied to the estimate gauge, and then the real exp is
				// restored. Example: level exp 100, next 200, own exp 150 and gain 80 give a
				// half-full gauge and a full estimate (min(230,200)=200). This relies on the
				// slider updating its fill rect as soon as its value is set.
				nextLevel.Each(delegate(MonsterLevel l)
				{
					long exp = this.enhancementCalculator.Base.UserMonster.exp;
					this.expGauge.minValue = (float)currentLevel.exp;
					this.expGauge.maxValue = (float)l.exp;
					this.expGauge.value = (float)exp;
					float value = this.expGauge.value;
					this.expGauge.value = Mathf.Min((float)(exp + this.enhancementCalculator.GetTotalExp()), (float)l.exp);
					RectTransform fillRect = this.expGauge.fillRect;
					this.estimateExpGauge.anchorMax = fillRect.anchorMax;
					this.expGauge.value = value;
				});
			}
		}

		/// <summary>
		/// Guards run in order: a base must be chosen, at least one material picked, and the cost
		/// must not exceed gold; each failure opens an alert and stops.
		/// </summary>
		public void OnEnhancementExec()
		{
			if (this.enhancementCalculator == null)
			{
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow("確認", "強化するキャラクターを選択してください。", null);
				return;
			}
			if (this.enhancementCalculator.SacrificeCount() <= 0)
			{
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow("確認", "素材となるキャラクターが選択されていません。", null);
				return;
			}
			if (this.enhancementCalculator.GetTotalNeedGold() > ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.gold)
			{
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow("確認", "所持金が足りません。", null);
				return;
			}
			string clarificationMessage = string.Empty;
			// A warning line is added to the confirmation when some material gives no benefit or
			// an ability slot fairy cannot be used.
			if (!this.AllSacrificesAreUsefulForEnhancement() || this.IsUselessAbilitySlotFairyIncludeSacrifices())
			{
				clarificationMessage = "強化を行っても効果が無い素材が含まれています";
			}
			EnhancementConfirmController enhancementConfirmController = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<EnhancementConfirmController>(this.confirmWindowPrefab);
			// Confirming clears all back key actions before the request starts; cancelling does
			// nothing.
			enhancementConfirmController.Initialize(this.enhancementCalculator, clarificationMessage, delegate
			{
				ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.ClearBackKeyActions();
				this.OnEnhancementCommit();
			}, delegate
			{
			});
		}

		/// <summary>
		/// Sends the enhancement with the base id, current gold, expected exp and cost, the
		/// sacrifice ids and a client token generated once for this request object.
		/// </summary>
		public void OnEnhancementCommit()
		{
			List<long> list = new List<long>();
			using (List<WrappedUserMonster>.Enumerator enumerator = this.enhancementCalculator.GetSacrificeMonsters().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					WrappedUserMonster current = enumerator.Current;
					list.Add(current.UserMonster.id);
				}
			}
			string clientToken = Guid.NewGuid().ToString("N").ToMD5HexDigest();
			EnhancementApiRequest enhancementApiRequest = new EnhancementApiRequest(this.enhancementCalculator.Base.UserMonster.id, ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.gold, this.enhancementCalculator.GetTotalExp(), this.enhancementCalculator.GetTotalNeedGold(), list, clientToken);
			enhancementApiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<EnhancementResult>>(delegate(ApiRequest<ApiDataSimple<EnhancementResult>> s)
			{
				// On success the local monster store is rewritten: sacrifices and the old base
				// record are removed, the server's after-state is added, and the whole list is
				// saved.
				EnhancementResult entry = s.GetApiResponse().Data.entry;
				// Materials are captured before the animation so the director can show them even
				// after they leave the store.
				List<WrappedUserMonster> materialMonsterCells = this.enhancementCalculator.GetSacrificeMonsters();
				List<UserMonster> list2 = materialMonsterCells.Map((WrappedUserMonster c) => c.UserMonster);
				WrappedUserMonster @base = this.enhancementCalculator.Base;
				UserMonsterDao userMonsterDao = new UserMonsterDao();
				List<UserMonster> list3 = userMonsterDao.SelectAll();
				list3.RemoveAll((UserMonster item) => materialMonsterCells.Exists((WrappedUserMonster sss) => sss.UserMonster.id == item.id));
				list3.RemoveAll((UserMonster item) => this.enhancementCalculator.Base.UserMonster.id == item.id);
				list3.Add(entry.after);
				userMonsterDao.Save(list3);
				ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(entry.user);
				// Tracking uses baseMonster, which is still set here because the screen is reset
				// only after the animation.
				ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.EnhancementMonster, this.baseMonster.Monster.id);
				this.RenderAnimation(entry, list2);
			}, delegate(ApiRequest<ApiDataSimple<EnhancementResult>> s)
			{
				// A gold shortage code opens its own dialog and returns false; every other error
				// returns true to the request handler.
				string apiResponse = s.GetApiResponse().Error;
				if (apiResponse == EnhancementApiRequest.ErrorCodeShortageGold)
				{
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", EnhancementApiRequest.ErrorWordShortageGold, (Action)null);
					return false;
				}
				return true;
			}, null);
			// Retry is enabled on the handler, so a failed send can be repeated with the same
			// request and client token.
			enhancementApiRequest.ApiRequestHandler.UseRetry = true;
			enhancementApiRequest.Send();
		}

		/// <summary>
		/// Fades to black, hides the global menu layout and plays the result animation; before and
		/// after are built with the parameter found for the before-state.
		/// </summary>
		private void RenderAnimation(EnhancementResult result, List<UserMonster> materialUserMonsters)
		{
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.5f, Color.black, delegate
			{
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.None);
				GameObject directorObj = UnityEngine.Object.Instantiate<GameObject>(this.directorPrefab);
				EnhancementDirectionController component = directorObj.GetComponent<EnhancementDirectionController>();
				MonsterParameter monsterParameter = this.monsterParameterDao.FindBy(result.before).GetOrException(null);
				WrappedUserMonster before = new WrappedUserMonster(result.before, monsterParameter);
				WrappedUserMonster after = new WrappedUserMonster(result.after, monsterParameter);
				component.Initialize(before, after, materialUserMonsters, result.isFever);
				component.Render(delegate
				{
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.MonsterList);
					UnityEngine.Object.Destroy(directorObj);
					// A monster fully maxed in level, all skills and plus gets a plain reset to
					// base selection.
					if (after.IsLevelMax() && after.IsAllSkillLevelMax() && after.IsPlusMax())
					{
						this.Initialize();
					}
					else
					{
						// Captured before Initialize, which clears baseMonster; after the reset,
						// the enhanced monster is updated in its cell and tapped so it becomes the
						// base again.
						UserMonster baseUserMonster = this.baseMonster.UserMonster;
						this.Initialize();
						this.userMonsterListController.Cells.FindOption((UserMonsterCellController cell) => cell.WrappedUserMonster.UserMonster.id == baseUserMonster.id).ForEach(delegate(UserMonsterCellController cell)
						{
							cell.SetMonster(after);
							cell.UpdateInfo();
							this.OnCellTap(cell);
						});
						// Saved so that the list's refresh callback in Initialize can reselect the
						// same monster after the list reloads.
						ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<long>(MemoryStorageManager.StorageKey.EnhancedTemporaryUserMonsterIdName, baseUserMonster.id);
					}
					// The list, missions and fade-in are handled in both branches.
					this.userMonsterListController.Reset();
					this.missionReadService.ReserveUpdate();
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(0.5f, (Action)null);
				});
			});
		}

		/// <summary>
		/// Returns true when any ability slot fairy has an element other than the base's, or when,
		/// at a same-element fairy, the running count of slot openers (same-element fairies and
		/// evolution chain members, in order) exceeds the empty slots. Example: one empty slot and
		/// [family member, fairy] gives 1, then 2 &gt; 1 at the fairy, so true; [fairy, family
		/// member] is false because the count is checked only at fairies.
		/// </summary>
		private bool IsUselessAbilitySlotFairyIncludeSacrifices()
		{
			WrappedUserMonster @base = this.enhancementCalculator.Base;
			List<WrappedUserMonster> sacrificeMonsters = this.enhancementCalculator.GetSacrificeMonsters();
			int emptyFoodAbilitySlotCount = @base.UserMonster.GetEmptyFoodAbilitySlotCount();
			int num = 0;
			foreach (WrappedUserMonster current in sacrificeMonsters)
			{
				if (current.Monster.GetCategory() == Monster.Category.AbilitySlotFairy)
				{
					if (current.Monster.GetElement() == @base.Monster.GetElement())
					{
						num++;
					}
					else
					{
						return true;
					}
					if (num > emptyFoodAbilitySlotCount)
					{
						return true;
					}
				}
				else if (this.candidateMonsterIds.Contains(current.Monster.id))
				{
					num++;
				}
			}
			return false;
		}

		/// <summary>
		/// After two whole-list checks, each sacrifice gets a flag. Stages for level, skill, plus
		/// and slot opening each run only while the base is not maxed in that area, and each stage
		/// looks only at sacrifices not yet marked useful. The result is true only when every flag
		/// ends true.
		/// </summary>
		private bool AllSacrificesAreUsefulForEnhancement()
		{
			WrappedUserMonster baseUserMonster = this.enhancementCalculator.Base;
			List<WrappedUserMonster> sacrificeWrappedUserMonsters = this.enhancementCalculator.GetSacrificeMonsters();
			List<Tuple<WrappedUserMonster, int>> list = sacrificeWrappedUserMonsters.ZipWithIndex<WrappedUserMonster>();
			if (!this.AllSacrificesAreUsefulForSkillLevelUp(baseUserMonster, sacrificeWrappedUserMonsters))
			{
				Debug.Log("AllSacrificesAreUsefulForEnhancement.AllSacrificesAreUsefulForSkillLevelUp: false");
				return false;
			}
			if (!this.AllSacrificesAreUsefulForPlusUp(baseUserMonster, sacrificeWrappedUserMonsters))
			{
				Debug.Log("AllSacrificesAreUsefulForEnhancement.AllSacrificesAreUsefulForPlusUp: false");
				return false;
			}
			List<bool> beneficialSacrificedMonsters = new List<bool>();
			for (int i = 0; i < list.Count; i++)
			{
				beneficialSacrificedMonsters.Add(false);
			}
			if (!baseUserMonster.IsLevelMax())
			{
				list.ForEach(delegate(Tuple<WrappedUserMonster, int> t)
				{
					// While the base can still gain levels, every material except skill hearts
					// counts as useful.
					if (!t.Item1.Monster.IsCategorySkillHeartOrAllSkillHeart())
					{
						beneficialSacrificedMonsters[t.Item2] = true;
					}
				});
			}
			if (!baseUserMonster.IsAllSkillLevelMax())
			{
				list.Filter((Tuple<WrappedUserMonster, int> t) => !beneficialSacrificedMonsters[t.Item2]).ForEach(delegate(Tuple<WrappedUserMonster, int> t)
				{
					SkillUpInfoController.SkillUpType skillUpType = this.CalcSkillLevelUpType(baseUserMonster, t.Item1);
					beneficialSacrificedMonsters[t.Item2] = (skillUpType != SkillUpInfoController.SkillUpType.None);
				});
			}
			if (!baseUserMonster.IsPlusMax())
			{
				list.Filter((Tuple<WrappedUserMonster, int> t) => !beneficialSacrificedMonsters[t.Item2]).ForEach(delegate(Tuple<WrappedUserMonster, int> t)
				{
					bool flag = t.Item1.HasPlus();
					beneficialSacrificedMonsters[t.Item2] = flag;
				});
			}
			// Slot opening applies only to a Normal base with unopened slots; each useful opener
			// uses up one empty slot, so with one empty slot only the first qualifying sacrifice
			// is marked.
			if (!baseUserMonster.IsAllSlotOpened() && baseUserMonster.Monster.GetCategory() == Monster.Category.Normal)
			{
				int emptySlotCount = baseUserMonster.UserMonster.GetEmptyFoodAbilitySlotCount();
				List<long> evolutionRouteMonsterIdList = this.monsterRecipeDao.GetEvolutionMonsterList(baseUserMonster.Monster.id);
				list.Filter((Tuple<WrappedUserMonster, int> t) => !beneficialSacrificedMonsters[t.Item2]).ForEach(delegate(Tuple<WrappedUserMonster, int> t)
				{
					if (emptySlotCount > 0)
					{
						beneficialSacrificedMonsters[t.Item2] = t.Item1.Monster.IsCategoryAbilitySlotFairy();
						if (!beneficialSacrificedMonsters[t.Item2])
						{
							bool flag = evolutionRouteMonsterIdList.FindOption((long l) => l == t.Item1.Monster.id).IsDefined();
							beneficialSacrificedMonsters[t.Item2] = flag;
						}
						if (beneficialSacrificedMonsters[t.Item2])
						{
							emptySlotCount--;
						}
					}
				});
			}
			return beneficialSacrificedMonsters.TrueForAll((bool u) => u);
		}

		/// <summary>
		/// False only when the base is already plus-maxed and some sacrifice still carries plus.
		/// </summary>
		private bool AllSacrificesAreUsefulForPlusUp(WrappedUserMonster baseUserMonster, List<WrappedUserMonster> sacrificeWrappedUserMonsters)
		{
			return !baseUserMonster.IsPlusMax() || !sacrificeWrappedUserMonsters.Exists((WrappedUserMonster l) => l.HasPlus());
		}

		/// <summary>
		/// Compares the skill levels still available with the number of skill-up materials.
		/// Example: two levelable skills at 3/5 and 4/5 leave 3 levels, so four skill-up materials
		/// give false.
		/// </summary>
		private bool AllSacrificesAreUsefulForSkillLevelUp(WrappedUserMonster baseUserMonster, List<WrappedUserMonster> sacrificeWrappedUserMonsters)
		{
			int num = baseUserMonster.GetSkillsBeingAbleToLevelUpByEnhancement().Map((UserSkill skill) => StructUtil.Wrap(skill.GetMaxLevel() - skill.level)).Sum();
			int num2 = sacrificeWrappedUserMonsters.Map((WrappedUserMonster sacrificeWrappedUserMonster) => this.CalcSkillLevelUpType(baseUserMonster, sacrificeWrappedUserMonster)).Filter((SkillUpInfoController.SkillUpType skillUpType) => skillUpType != SkillUpInfoController.SkillUpType.None).Count;
			Debug.Log("AllSacrificesAreUsefulForSkillLevelUp: rest={0}, num={1}".Formats(new object[]
			{
				num,
				num2
			}));
			return num >= num2;
		}

		private void GoToHome()
		{
			ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Home);
		}

		/// <summary>
		/// Header text for the current mode; PrepareEnhancement and SelectMaterial share the same
		/// text, and any other value throws.
		/// </summary>
		private string GetModeSubText()
		{
			switch (this.enhancementMode)
			{
			case MonsterEnhancementController.EnhancementMode.SelectBase:
				return "強化元の選択";
			case MonsterEnhancementController.EnhancementMode.PrepareEnhancement:
				return "モン娘の強化";
			case MonsterEnhancementController.EnhancementMode.SelectMaterial:
				return "モン娘の強化";
			default:
				throw new InvalidEnumArgumentException();
			}
		}

		/// <summary>
		/// Instruction text for the current mode; any other value throws.
		/// </summary>
		private string GetModeDescription()
		{
			switch (this.enhancementMode)
			{
			case MonsterEnhancementController.EnhancementMode.SelectBase:
				return "強化させたいモン娘を選んでください。";
			case MonsterEnhancementController.EnhancementMode.PrepareEnhancement:
				return "強化後は、素材となるモン娘がいなくなります。よろしければ「強化」ボタンを押してください。";
			case MonsterEnhancementController.EnhancementMode.SelectMaterial:
				return "素材となるモン娘を選んでください。選択は最大１０人までです。";
			default:
				throw new InvalidEnumArgumentException();
			}
		}

		/// <summary>
		/// Stops any earlier icon load so that only the latest request can set the image.
		/// </summary>
		private void SetIconImage(Func<Option<Sprite>> iconImageGetter)
		{
			if (this.setIconImageRoutine != null)
			{
				base.StopCoroutine(this.setIconImageRoutine);
			}
			this.setIconImageRoutine = base.StartCoroutine(this.DoSetIconImage(iconImageGetter));
		}

		/// <summary>
		/// Calls the getter at the end of each frame until it returns a sprite; while it returns
		/// None, for example while no base is set, the coroutine keeps waiting until SetIconImage
		/// stops it.
		/// </summary>
		private IEnumerator DoSetIconImage(Func<Option<Sprite>> iconImageGetter)
		{
			while (true)
			{
				Option<Sprite> icon = iconImageGetter();
				if (icon.IsDefined())
				{
					this.iconImage.overrideSprite = icon.Get();
					yield break;
				}
				else
				{
					yield return new WaitForEndOfFrame();
				}
			}
		}
	}
}
