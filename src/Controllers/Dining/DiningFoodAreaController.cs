/*
 * Runs the food list of the dining screen, with rarity tabs and a single selected food. Awake
 * builds the service and the reactive state: a selected id where -1 means none, a flag derived
 * from that id, and the tab rarity loaded from saved settings. Start wires tab clicks to the tab
 * rarity. Each rarity change switches the active tab, filters the cells, clears the selection and
 * saves the rarity. Initialize rebuilds the cells from eatable user foods and hooks their clicks.
 * The two getters then read the selection.
 */
using System.Linq;
using Selririx.Framework;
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
    public class DiningFoodAreaController : SelririxMonoBehaviour
    {
        [SerializeField]
        private System.Collections.Generic.List<DiningFoodTabController> tabControllers;
        [SerializeField]
        private GameObject foodListContent;
        [SerializeField]
        private GameObject foodCellPrefab;

        /// <summary>
        /// InitializeFoodCells replaces this list as a whole. Click handlers attach to whichever
        /// cells are in it when StartRenderFoodCells runs.
        /// </summary>
        System.Collections.Generic.List<DiningFoodCellController> foodCellControllers = new System.Collections.Generic.List<DiningFoodCellController>();
        ReactiveProperty<int> currentTabFoodRarity;
        ReactiveProperty<long> selectedFoodId;

        public ReadOnlyReactiveProperty<bool> IsSelectedSomeFood { get; private set; }

        DiningService diningService;

        void Awake()
        {
            diningService = new DiningService(
                new UserFoodDao(),
                new FoodDao(),
                new FoodAbilityDao(),
                new UserDiningConfigDao(),
                new UserMonsterDao());
            // -1 means nothing is selected. IsSelectedSomeFood is true for any id of 0 or more.
            selectedFoodId = new ReactiveProperty<long>(-1);
            IsSelectedSomeFood = selectedFoodId.Select(v => v >= 0).ToReadOnlyReactiveProperty();
            // Starts at the saved rarity. The subscription in Start receives this value as its
            // first emission.
            currentTabFoodRarity = new ReactiveProperty<int>(diningService.LoadTabRarity());
        }

        void Start()
        {
            tabControllers.ForEach(t =>
            {
                t.TabButton.OnClickAsObservable()
                    .Where(_ => !t.IsActive)
                    .Subscribe(_ =>
                    {
                        AudioManager.PlayForSE(SEKey.CommonPositiveTap);
                        currentTabFoodRarity.Value = t.FoodRarity;
                    });
            });

            currentTabFoodRarity
                .DistinctUntilChanged()
                .Subscribe(rarity =>
                {
                    // Selection is cleared after filtering, so a food hidden by the new tab cannot
                    // stay selected. The rarity is saved last.
                    TurnTabsOff();
                    TurnTabOn(rarity);

                    TurnFoodCellsOff();
                    TurnFoodCellOn(rarity);

                    UnselectFood();

                    diningService.SaveTabRarity(rarity);
                });

            selectedFoodId
                .DistinctUntilChanged()
                .Subscribe(foodId =>
                {
                    // All highlights are cleared, then only the cell with the matching id is
                    // marked. For -1 no cell matches, so none is highlighted.
                    TurnFoodCellsSelectedOff();
                    TurnFoodCellSelectedOn(foodId);
                });
        }

        public void UnselectFood()
        {
            selectedFoodId.Value = -1;
        }

        void StartRenderFoodCells()
        {
            foodCellControllers.ForEach(c =>
            {
                c.SelectButton.OnClickAsObservable()
                    .Where(_ => !c.IsSelected)
                    .Subscribe(_ =>
                    {
                        AudioManager.PlayForSE(SEKey.CommonPositiveTap);
                        selectedFoodId.Value = c.Food.id;
                    });
            });
        }

        public void Initialize()
        {
            // If the saved rarity equals the current one, DistinctUntilChanged stops the tab
            // subscription from firing. That is why the cells are filtered explicitly below.
            currentTabFoodRarity.Value = diningService.LoadTabRarity();

            InitializeFoodCells();
            StartRenderFoodCells();

            // This is needed because the cells are built after the tab subscription last ran, so
            // they start without any active state.
            TurnFoodCellsOff();
            TurnFoodCellOn(currentTabFoodRarity.Value);

            UnselectFood();
        }

        void TurnFoodCellOn(int foodRarity)
        {
            foodCellControllers
            .Filter(
                c => foodRarity == 2 ?
                    (c.Food.rarity == 1 || c.Food.rarity == 2) :
                    c.Food.rarity == foodRarity
            )
                .ForEach(c => { c.IsActive = true; });
        }

        void TurnFoodCellsOff()
        {
            foodCellControllers.ForEach(c => { c.IsActive = false; });
        }

        void TurnFoodCellsSelectedOff()
        {
            foodCellControllers.ForEach(c => { c.IsSelected = false; });
        }

        void TurnFoodCellSelectedOn(long foodId)
        {
            foodCellControllers
                .FindOption(c => c.Food.id == foodId)
                .ForEach(c => { c.IsSelected = true; });
        }

        void InitializeFoodCells()
        {
            foreach (Transform t in foodListContent.transform)
            {
                // Old cells are destroyed before the list is rebuilt, so reopening does not
                // duplicate entries.
                Destroy(t.gameObject);
            }

            foodCellControllers = diningService.LoadEatableUserFoods()
                .Map(userFood =>
                {
                    var food = diningService.FindFood(userFood.foodId);
                    var obj = InstantiateAsChild(foodCellPrefab);
                    var controller = obj.GetComponent<DiningFoodCellController>();
                    controller.Initialize(food, userFood);
                    // The cell is reparented with worldPositionStays false, so it takes the list's
                    // local layout.
                    controller.gameObject.transform.SetParent(foodListContent.transform, false);
                    return controller;
                });
        }

        void TurnTabOn(int foodRarity)
        {
            tabControllers
                .FindOption(
                    t => foodRarity == 2 ?
                    (t.FoodRarity == 1 || t.FoodRarity == 2) :
                    t.FoodRarity == foodRarity
                )
                .ForEach(t => { t.IsActive = true; });
        }

        void TurnTabsOff()
        {
            tabControllers.ForEach(t => { t.IsActive = false; });
        }

        public Option<Food> GetSelectedFood()
        {
            // Returns None when nothing is selected (-1) or when no cell has the selected id.
            return foodCellControllers
                .FindOption(c => c.Food.id == selectedFoodId.Value)
                    .Map(c => c.Food);
        }

        public Option<UserFood> GetSelectedUserFood()
        {
            return foodCellControllers
                .FindOption(c => c.Food.id == selectedFoodId.Value)
                    .FlatMap(c => c.MaybeUserFood);
        }
    }
}
