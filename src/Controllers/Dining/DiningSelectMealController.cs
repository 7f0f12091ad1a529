/*
 * Runs the meal-selection panel. It waits until both a food-ability slot on the monster side and a
 * food on the food side are selected, asks for confirmation in an overlay, and on confirmation has
 * the dining service perform the meal. When the service reports completion, the screen fades out
 * and the meal direction plays. The panel is then rebuilt for the updated monster with the same
 * slot selected, and the screen fades back in. Show and Hide slide the panel along local X.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Controllers;
using Selririx.Moefan.Controllers.Dining.MealDirection;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UniRx;

namespace Selririx.Moefan.Controllers.Dining
{
	public class DiningSelectMealController : SelririxMonoBehaviour
	{
		/* ------------------------------------------
		 * Constant strings
		 * ------------------------------------------ */
		[SerializeField] string headerTitle = "料理の選択";

		public string HeaderTitle
		{
			get { return headerTitle; }
		}
        
		[SerializeField]
		string headerDescription = "モン娘が食べる大魔界料理を選んで下さい。";

		public string HeaderDescription
		{
			get { return headerDescription; }
		}

		/* ------------------------------------------
		 * SerializeFields
		 * ------------------------------------------ */
        [SerializeField] private DiningMonsterAreaController monsterAreaController;
        [SerializeField] private DiningFoodAreaController foodAreaController;
        
        [SerializeField] private GameObject overlayDiningEatConfirmPrefab;
        
        public GameObject mealDirectionPrefab;

		/* ------------------------------------------
		 * Outside events
		 * ------------------------------------------ */
		public System.Action OnMealFinish { private get; set; }

		/* ------------------------------------------
		 * privates
		 * ------------------------------------------ */
		private float hiddenLocalPositionX = -3000f;
		/// <summary>
		/// Never assigned here, so Show moves the panel to local X 0 while Hide moves it to -3000.
		/// </summary>
		private float shownLocalPositionX;
		
		private UserMonster selectedUserMonster;
		
		private DiningService diningService;
		private MonsterParameterDao monsterParameterDao;
		private UserMonsterDao userMonsterDao;
        
		/* ------------------------------------------
		 * UnityEvents
		 * ------------------------------------------ */
		private void Awake()
		{
            this.diningService = new DiningService(new UserFoodDao(), new FoodDao(), new FoodAbilityDao(), new UserDiningConfigDao(), new UserMonsterDao());			
			this.monsterParameterDao = new MonsterParameterDao(new ConfigurationDao());
			this.userMonsterDao = new UserMonsterDao();
		}
		
		private void Start()
		{
			var isSelectedSomeFood = this.foodAreaController.IsSelectedSomeFood.DistinctUntilChanged().ToReadOnlyReactiveProperty();
			
			// CombineLatest emits only after both sides have a value, and after that on every
			// change of either side. EatFood runs each time both are true, for example when a food
			// is picked while a slot is already selected.
			this.monsterAreaController.IsSelectedSomeFoodAbility.DistinctUntilChanged().CombineLatest(isSelectedSomeFood, 
				(v1, v2) => v1 && v2)
				.Where(v => v).Subscribe(_ => this.EatFood());
        }
        
		/* ------------------------------------------
		 * Public methods
		 * ------------------------------------------ */
		public void Initialize()
		{
			this.foodAreaController.Initialize();
		}

		private void RefreshSelectMealView(long userMonsterId, int userMonsterSlotIdx)
		{
			this.Initialize();

			// The slot index is saved before Show because Show reinitializes the monster area,
			// which picks a default slot. SetFoodAbilitySlotFromMemory then reads this value back
			// and reselects the slot just eaten into.
			ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(
				MemoryStorageManager.StorageKey.UserMonsterSlotIdxForDining, userMonsterSlotIdx);
			
			this.Show(userMonsterId);
		}
		
		public void Show(long selectedUserMonsterId)
		{
			this.selectedUserMonster = this.userMonsterDao.FindById(selectedUserMonsterId).GetOrException();
			
			this.monsterAreaController.Initialize(this.selectedUserMonster);
			
			// This must follow monsterArea.Initialize. A stored slot overrides the default just
			// chosen; with nothing stored, the default stays.
			this.SetFoodAbilitySlotFromMemory();

			this.SetLocalPositionX(this.shownLocalPositionX);
		}
		
		/* ------------------------------------------
		 * Privates
		 * ------------------------------------------ */
		private void SetFoodAbilitySlotFromMemory()
		{
            Option<int> maybeEntranceSlotIdx =
                ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<int>(
                    MemoryStorageManager.StorageKey.UserMonsterSlotIdxForDining);
			maybeEntranceSlotIdx.ForEach(idx => this.monsterAreaController.SetSelectedFoodAbilitySlot(idx));
		}
		
		public void Hide()
		{
			this.SetLocalPositionX(this.hiddenLocalPositionX);
		}
        

		/* ------------------------------------------
         * Eat
         * ------------------------------------------ */
		private void EatFood()
		{
			int foodAbilitySlotIdx = this.monsterAreaController.GetSelectedFoodAbilitySlotIdxOption().GetOrException();
			Food food = this.foodAreaController.GetSelectedFood().GetOrException();
			UserFood userFood = this.foodAreaController.GetSelectedUserFood().GetOrException();

			// The slot's current ability id decides the flow: empty and normal slots go through
			// the confirmation overlay, and any other kind throws.
			long foodAbilityId = this.selectedUserMonster.foodAbilityIds[foodAbilitySlotIdx];
			FoodAbility.FoodAbilityIdKind kind = FoodAbility.GetFoodAbilityIdKind(foodAbilityId);
            
            System.Action execEatingFood = () => this.ExecEatingFood(this.selectedUserMonster, foodAbilitySlotIdx, userFood, food);

			switch (kind)
			{
				case FoodAbility.FoodAbilityIdKind.Empty:
				case FoodAbility.FoodAbilityIdKind.Normal:
					var eatConfirmController =
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<DiningEatConfirmWindowController>(
							this.overlayDiningEatConfirmPrefab);
					eatConfirmController.Initialize(this.selectedUserMonster, foodAbilitySlotIdx, food);
					// Confirming runs the meal with the values captured above. Cancelling clears
					// the food selection, which drops the combined flag to false, so a later food
					// pick triggers EatFood again.
					eatConfirmController.onExecEating += execEatingFood;
					eatConfirmController.onCancel += this.CancelEatingFood;
					break;
				default:
					throw new System.ComponentModel.InvalidEnumArgumentException("Cannot eat for (userMonsterId:{0}, foodAbilitySlotIdx:{1})"
						.Formats(this.selectedUserMonster.id, foodAbilitySlotIdx));
			}
		}

		private void CancelEatingFood()
		{
			this.foodAreaController.UnselectFood();
		}
		
		private void ExecEatingFood(UserMonster userMonster, int foodAbilitySlotIdx, UserFood userFood, Food food)
		{
			System.Action<DiningEat> eatCompleteDirection = diningEat =>
			{
				// foodAbilitySpaceNo counts from 1 while foodAbilityIds counts from 0, so space 2
				// maps to index 1.
				var abilityIndex = diningEat.foodAbilitySpaceNo - 1;
				long foodAbilityId = diningEat.afterUserMonster.foodAbilityIds[abilityIndex];
                var ability = this.diningService.FindFoodAbility(foodAbilityId).Get();
                
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.5f, () =>
				{
					// The global layout is cleared while the meal direction plays and set to
					// MonsterList after the fade-in.
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.None);
					GameObject instance = Instantiate(this.mealDirectionPrefab);
					MealDirectionController mealDirectionController = instance.GetComponent<MealDirectionController>();
					mealDirectionController.Initialize(userMonster.monster, ability, food);
					mealDirectionController.Render(() =>
					{
						// The panel is rebuilt for the post-meal monster before the direction
						// object is destroyed and before the fade-in, so the refreshed view is
						// what appears.
						this.RefreshSelectMealView(diningEat.afterUserMonster.id, abilityIndex);
						if (OnMealFinish != null)
						{
							OnMealFinish();
						}
						Destroy(instance);
                        
						ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(0.5f, () =>
						{
							ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.MonsterList);
						});
					});
				});
			};
			this.diningService.EatFood(userMonster, foodAbilitySlotIdx, userFood, eatCompleteDirection, null);
		}
	}
}
