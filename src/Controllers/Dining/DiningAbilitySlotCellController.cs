/*
 * Shows one food-ability slot: its name, level, description and selection highlight. Initialize
 * clears the slot's flags and level, then sorts the id into locked, empty or normal. Only empty
 * and normal slots are selectable. Selection lives in a reactive property, and Start subscribes to
 * it so the highlight image follows every change. Awake builds the DiningService that normal slots
 * use to look up their ability, so Awake must run before Initialize is given a normal id.
 */
using System.ComponentModel;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Dining
{
    public class DiningAbilitySlotCellController : SelririxMonoBehaviour
    {
        [SerializeField]
        private FoodAbilityCellController foodAbilityCellController;
        [SerializeField]
        private Text slotNameText;
        [SerializeField]
        private Text levelText;
        [SerializeField]
        private Text descriptionText;
        [SerializeField]
        private Image selectedImage;
        /// <summary>
        /// The index is zero-based, and the label shows it plus one: index 0 is labelled "スロット1".
        /// </summary>
        [SerializeField]
        private int slotIdx;
        [SerializeField]
        private Button selectButton;

        DiningService diningService;

        /// <summary>
        /// Stays None until a normal ability sets a level. While it is None, IsMaxFoodAbilityLevel
        /// is false.
        /// </summary>
        Option<int> maybeFoodAbilityLevel = new None<int>();
        ReactiveProperty<bool> isSelected = new ReactiveProperty<bool>(false);

        public int SlotIdx
        {
            get { return slotIdx; }
        }

        public Button SelectButton
        {
            get { return selectButton; }
        }

        public bool IsSelectable
        {
            // A locked slot sets neither flag, so it is never selectable.
            get { return IsFoodAbilityEmpty || IsFoodAbilityNormal; }
        }

        public bool IsFoodAbilityEmpty { get; private set; }

        public bool IsFoodAbilityNormal { get; private set; }

        public bool IsMaxFoodAbilityLevel
        {
            get
            {
                // True only when a level is present and at or above FoodAbility.MaxLevel.
                return maybeFoodAbilityLevel.Exists(l => l >= FoodAbility.MaxLevel);
            }
        }

        public bool IsSelected
        {
            get { return isSelected.Value; }
            set { isSelected.Value = value; }
        }

        void Awake()
        {
            diningService = new DiningService(
                new UserFoodDao(),
                new FoodDao(),
                new FoodAbilityDao(),
                new UserDiningConfigDao(),
                new UserMonsterDao());
        }

        void Start()
        {
            // DistinctUntilChanged means TurnSelected runs only when the value actually flips.
            isSelected
                .DistinctUntilChanged()
                .Subscribe(v =>
                {
                    TurnSelected(v);
                });
        }

        void TurnSelected(bool on)
        {
            selectedImage.enabled = on;
        }

        public void Initialize(long foodAbilityId)
        {
            slotNameText.text = "スロット{0}".Formats(slotIdx + 1);
            // Clearing flags and level first stops a reused cell from keeping the state of the id
            // it showed before.
            IsFoodAbilityEmpty = false;
            IsFoodAbilityNormal = false;
            maybeFoodAbilityLevel = new None<int>();
            SetFoodAbility(foodAbilityId);
        }

        void SetFoodAbility(long foodAbilityId)
        {
            // The ability view is cleared before the branch decides whether to lock it or fill it.
            foodAbilityCellController.Reset();

            switch (FoodAbility.GetFoodAbilityIdKind(foodAbilityId))
            {
                case FoodAbility.FoodAbilityIdKind.Locked:
                    InitializeAsLocked();
                    break;
                case FoodAbility.FoodAbilityIdKind.Empty:
                    InitializeAsEmpty();
                    break;
                case FoodAbility.FoodAbilityIdKind.Normal:
                    // GetOrException throws if the service has no ability for this id.
                    var foodAbility = diningService.FindFoodAbility(foodAbilityId).GetOrException();
                    var name = foodAbility.name;
                    // Cuts the name before "Lv": "Power Lv3" becomes "Power " and keeps the
                    // trailing space. A name that starts with "Lv" (index 0) or has no "Lv" (index
                    // -1) is kept whole.
                    var index = name.IndexOf("Lv");
                    if (index > 0)
                    {
                        name = name.Substring(0, index);
                    }
                    // For a normal slot the ability name replaces the "スロットN" label set in
                    // Initialize.
                    slotNameText.text = "{0}".Formats(name);
                    InitializeAsFoodAbility(foodAbility);
                    break;
                default:
                    // Any other kind throws, so an unknown id kind never leaves the slot half
                    // filled.
                    throw new InvalidEnumArgumentException();
            }
        }

        void InitializeAsLocked()
        {
            foodAbilityCellController.Locked = true;
            descriptionText.text = "スロット未解放\n" +
                "(覚醒で解放できます)";
            levelText.text = string.Empty;
        }

        void InitializeAsEmpty()
        {
            descriptionText.text = "空き";
            levelText.text = string.Empty;
            // Locked slots never set this flag, which is what keeps them out of IsSelectable.
            IsFoodAbilityEmpty = true;
        }

        void InitializeAsFoodAbility(FoodAbility foodAbility)
        {
            foodAbilityCellController.SetFoodAbility(foodAbility);
            SetFoodAbilityLevel(foodAbility.level);
            descriptionText.text = foodAbility.description;
            IsFoodAbilityNormal = true;
        }

        void SetFoodAbilityLevel(int level)
        {
            maybeFoodAbilityLevel = new Some<int>(level);
            // The max check reads the level stored just above, so the colour matches the new
            // level: yellow at max, white otherwise.
            levelText.color = IsMaxFoodAbilityLevel ? Color.yellow : Color.white;
            levelText.text = "Lv.{0}".Formats(maybeFoodAbilityLevel.GetOrException());
        }
    }
}
