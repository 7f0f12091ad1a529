/*
 * Runs the monster status panel of the dining screen: the monster cell, the monster's name and a
 * row of food-ability slot cells with one selected slot. The selection lives in selectedSlotIdx,
 * where -1 means none. A subscription made in Start copies it onto the cells' IsSelected flags,
 * and IsSelectedSomeFoodAbility reports whether it is 0 or above. The slot changes when a cell is
 * tapped or SetSelectedFoodAbilitySlot is called. Initialize fills the cells from a monster and
 * picks a default slot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UniRx;

namespace Selririx.Moefan.Controllers.Dining
{
	public class DiningMonsterStatusController : SelririxMonoBehaviour
	{
		/* ------------------------------------------
		 * SerializeFields
		 * ------------------------------------------ */
		[SerializeField] Text nameText;
		[SerializeField] List<DiningAbilitySlotCellController> foodAbilityControllers;
		[SerializeField] GameObject userMonsterCellPlaceObject;
		[SerializeField] GameObject userMonsterCellPrefab;

		/* ------------------------------------------
		 * privates
		 * ------------------------------------------ */
		private ReactiveProperty<int> selectedSlotIdx;
		
		private GameObject userMonsterCellInstance;
		
		private MonsterParameterDao monsterParameterDao;

		/* ------------------------------------------
		 * Reactive Properties
		 * ------------------------------------------ */
		public ReadOnlyReactiveProperty<bool> IsSelectedSomeFoodAbility
		{ get; private set; }

		/* ------------------------------------------
		 * UnityEvents
		 * ------------------------------------------ */
		private void Awake()
		{
			this.userMonsterCellInstance = null;

			this.monsterParameterDao = new MonsterParameterDao(new ConfigurationDao());

			this.selectedSlotIdx = new ReactiveProperty<int>(-1);
			// Derived once in Awake so other controllers can hold it from their Start on: -1 maps
			// to false, and any index of 0 or above maps to true.
			this.IsSelectedSomeFoodAbility = this.selectedSlotIdx.Select(v => v >= 0).ToReadOnlyReactiveProperty();
		}
		
		private void Start()
		{
			this.foodAbilityControllers.ForEach(c =>
			{
				// Taps on cells that are not selectable or are already selected are dropped, so no
				// sound plays for them.
				c.SelectButton.OnClickAsObservable().Where(_ => c.IsSelectable && !c.IsSelected)
					.Subscribe(_ =>
					{
						AudioManager.PlayForSE(SEKey.CommonPositiveTap);
						this.SetSelectedFoodAbilitySlot(c.SlotIdx);
					});

			});
			// The initial -1 arrives on subscribe and clears every cell without selecting one.
			// Each later value clears all cells and then flags the cell whose SlotIdx equals it.
			this.selectedSlotIdx.DistinctUntilChanged().Subscribe(slotIdx => {
				this.TurnFoodAbilityCellsSelectedOff();
				this.TurnFoodAbilityCellSelectedOn(slotIdx);
			});
		}
		
		/* ------------------------------------------
		 * publics
		 * ------------------------------------------ */
		public void Initialize(UserMonster selectedUserMonster)
		{
			this.SetMonster(selectedUserMonster);

			var ids = selectedUserMonster.foodAbilityIds;
            this.foodAbilityControllers.ZipWithIndex().ForEach(t =>
            {
                // Cell i is filled from foodAbilityIds[i], so the monster needs at least as many
                // ids as there are cells.
                t.Item1.Initialize(ids[t.Item2]);
            });
            // This runs after the cells are initialized because the default slot is chosen from
            // their empty and level state.
            this.SetSelectedFoodAbilitySlot(this.GetDefaultSelectedSlotIdx());
		}

		/* ------------------------------------------
		 * privates
		 * ------------------------------------------ */
		private int GetDefaultSelectedSlotIdx()
		{
			// Priority order: first empty slot, else first normal slot below max level, else first
			// normal slot at max level, else 0. Example: with SlotIdx 0 normal at max, 1 normal
			// below max and 2 empty, the result is 2. Without the empty cell it is 1.
			Option<int> emptyFoodAbilityMaybee = this.foodAbilityControllers.FindOption(c => c.IsFoodAbilityEmpty)
				.Map(c => StructUtil.Wrap(c.SlotIdx));
			
			if (emptyFoodAbilityMaybee.IsDefined())
			{
				/* 餌食の空きが残っていたら、先ず空きの残っているものを候補にする */
				return emptyFoodAbilityMaybee.Get();
			}

			/* 餌食の空きがない場合は、一般の付与でレベルMaxでないものを候補にする */
			Option<int> maxLevelFoodAbilityMaybe = this.foodAbilityControllers.FindOption(c => c.IsFoodAbilityNormal && !c.IsMaxFoodAbilityLevel)
				.Map(c => StructUtil.Wrap(c.SlotIdx));
			if (maxLevelFoodAbilityMaybe.IsDefined())
			{
				return maxLevelFoodAbilityMaybe.Get();
			}

			/* 全てレベルMAXだったらmaxLevelFoodAbilityの入ったものを候補にする */
			Option<int> someFoodAbilityMaybee = this.foodAbilityControllers.FindOption(c => c.IsFoodAbilityNormal && c.IsMaxFoodAbilityLevel)
				.Map(c => StructUtil.Wrap(c.SlotIdx));
			if (someFoodAbilityMaybee.IsDefined())
			{
				return someFoodAbilityMaybee.Get();
			}

			/* ちゃんと実装していれば到達しない */
			return 0;
		}
		
		private void SetMonster(UserMonster selectedUserMonster)
		{
			MonsterParameter monsterParameterOption = this.monsterParameterDao.FindBy(selectedUserMonster.monster)
				.GetOrException();
			
			WrappedUserMonster wrappedUserMonster = new WrappedUserMonster(selectedUserMonster, monsterParameterOption);

			// The cell prefab is instantiated only once and then reused across Initialize calls.
			if (this.userMonsterCellInstance == null)
			{
				this.userMonsterCellInstance = Instantiate(this.userMonsterCellPrefab);
				this.userMonsterCellPlaceObject.AppendChild(this.userMonsterCellInstance);
			}

			UserMonsterCellController userMonsterCellController = this.userMonsterCellInstance.GetComponent<UserMonsterCellController>();
			userMonsterCellController.DetailEnable = true;
			userMonsterCellController.DetailOperableEnable = false;
			userMonsterCellController.MarkableFavorite = false;
			userMonsterCellController.MarkableProtect = false;
			// Automatic image loading is off, so the image loads only through the explicit
			// LoadImage call after SetMonster.
			userMonsterCellController.AnSyncImageLoad = true;
			userMonsterCellController.AutoImageLoad = false;

			userMonsterCellController.SetMonster(wrappedUserMonster);
			userMonsterCellController.LoadImage();

            this.nameText.text = wrappedUserMonster.Monster.name;
		}

		private void TurnFoodAbilityCellsSelectedOff()
		{
			this.foodAbilityControllers.ForEach(c => { c.IsSelected = false; });
		}
		
		private void TurnFoodAbilityCellSelectedOn(int slotIdx)
		{
			this.foodAbilityControllers.FindOption(c => c.SlotIdx == slotIdx)
				.ForEach(c => { c.IsSelected = true; });
		}
		
		public Option<int> GetSelectedFoodAbilitySlotIdxOption()
		{
			// This reads the cells' flags, not selectedSlotIdx, and returns the SlotIdx of the
			// first cell flagged selected.
			return this.foodAbilityControllers.FindOption(c => c.IsSelected).Map(c => c.SlotIdx);
		} 
		
		public void SetSelectedFoodAbilitySlot(int idx)
		{
			// The index is checked against the number of cells but matched against SlotIdx. An
			// out-of-range index is ignored and the previous selection stays.
			if (0 <= idx && idx <= this.foodAbilityControllers.Count - 1)
			{
				this.selectedSlotIdx.Value = idx;
			}
		}
	}
}
