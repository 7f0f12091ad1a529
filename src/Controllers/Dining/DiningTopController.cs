/*
 * Runs the restaurant screen as a two-step flow: first a monster is chosen, then a meal for it.
 * Awake builds a KitchenService, and Start asks it to refresh kitchen data. Only in that refresh
 * callback are the two child controllers initialised, rendering started and the dining
 * sub-tutorial launched when its saved status is unfinished. One reactive mode value drives both
 * the header text and which child panel is visible, and the return handlers step that mode back or
 * leave for Home.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Tutorial.SubTutorial.Dining;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Managers;
using UniRx;


namespace Selririx.Moefan.Controllers.Dining {
    public class DiningTopController : SelririxMonoBehaviour {

        public SubTutorialDiningController subTutorialDiningController;

        //UI
        [SerializeField] Button returnButton;
        [SerializeField] Text headerTitle;
        [SerializeField] Text headerDescription;
        [SerializeField] DiningSelectMonsterController selectMonsterController;
        [SerializeField] DiningSelectMealController selectMealController;

        //Service
        KitchenService kitchenService;

        enum RestaurantMode {
            SelectMonster,
            SelectMeal
        }

        /// <summary>
        /// Starts at SelectMonster, so the first render after StartRender shows monster selection.
        /// </summary>
        ReactiveProperty<RestaurantMode> restaurantMode = new ReactiveProperty<RestaurantMode> (RestaurantMode.SelectMonster);

        void Awake () {
            var cookingRecipeDao = new CookingRecipeDao ();
            var foodDao = new FoodDao ();
            var userKitchenDao = new UserKitchenDao ();
            var userFoodDao = new UserFoodDao ();
            var missionReadService = new MissionReadService (new UserMissionConfigService (new UserMissionConfigDao ()), new MissionService (new MissionSetLoopDao ()));
            kitchenService = new KitchenService (cookingRecipeDao, foodDao, userKitchenDao, userFoodDao, missionReadService);
        }

        void Start () {
            Framework.ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.Restaurant);
            // This is the first back-key level; while in SelectMonster, ExecReturn loads the Home
            // scene.
            Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(ExecReturn);
            kitchenService.UpdateData (//Userのkitchen情報などを更新　毎回
            () => {
                    // OnSelectMonster is the callback, so choosing a monster switches the mode to
                    // SelectMeal.
                    selectMonsterController.Initialize (OnSelectMonster);
                    selectMealController.Initialize ();
                    selectMealController.OnMealFinish = () => { //料理終了時にモンスター選択だけリセットする
                    selectMonsterController.Reset ();
                };
                    // Placed after both Initialize calls, since subscribing renders at once,
                    // calling the child controllers' Show methods and reading their header texts.
                    StartRender ();
                    var subTutoStatusDao = new SubTutorialStatusDao();
                    var subTutoStatus = subTutoStatusDao.LoadOrNew();
                    if (!subTutoStatus.finishedDining)
                    {
                        this.subTutorialDiningController.StartSubTutorial();
                    }
            },
            null, true);
        }

        void StartRender () {
            // Subscribing delivers the property's current value immediately, so header and body
            // render now and again on each later mode change; DistinctUntilChanged drops a
            // repeated mode.
            restaurantMode.DistinctUntilChanged ().Subscribe ((v) => {
                RenderHeaderText (v);
                RenderMainBodyUI (v);
            });
        }

        void RenderMainBodyUI (RestaurantMode restaurantMode) {
            switch (restaurantMode) {
                case RestaurantMode.SelectMonster:
                    selectMonsterController.Show ();
                    selectMealController.Hide ();
                    break;

                case RestaurantMode.SelectMeal:
                    selectMonsterController.Hide ();
                    // Opens the meal list for the monster chosen in the previous step, read from
                    // the monster controller at the moment the mode switches.
                    selectMealController.Show (selectMonsterController.MaybeSelectedUserMonsterId.Get());
                    break;
            }
        }

        //Controllerからメソッド呼び出し
        public void OnSelectMonster () {
            restaurantMode.Value = RestaurantMode.SelectMeal;
            // Adds a second back-key level, so back now returns to monster selection instead of
            // leaving the scene.
            Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(ExecReturn);
        }

        //画面上で押された場合
        public void OnExecReturn(){

            // Removes one back-key entry before running the same return logic, keeping the
            // back-key stack in step with the level the on-screen button leaves.
            Framework.ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
            ExecReturn();
        }

        void ExecReturn () {
            // Steps back one level: SelectMeal returns to SelectMonster, which re-renders through
            // the subscription, and SelectMonster loads Home.
            switch (restaurantMode.Value) {
                case RestaurantMode.SelectMonster:
                    ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Home);
                    break;

                case RestaurantMode.SelectMeal:
                    restaurantMode.Value = RestaurantMode.SelectMonster;
                    break;
            }
        }

        

        void RenderHeaderText (RestaurantMode restaurantMode) {
            switch (restaurantMode) {
                case RestaurantMode.SelectMonster:
                    headerTitle.text = selectMonsterController.HeaderTitle;
                    headerDescription.text = selectMonsterController.HeaderDescription;
                    break;

                case RestaurantMode.SelectMeal:
                    headerTitle.text = selectMealController.HeaderTitle;
                    headerDescription.text = selectMealController.HeaderDescription;
                    break;
            }
        }
    }
}
