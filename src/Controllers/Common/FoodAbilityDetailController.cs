/*
 * Shows a meal-direction ability view as a closable popup. Initialize stores the ability and an
 * optional close callback. Show passes the ability to the inner view and displays it, and OnClose
 * runs the callback and then destroys this object.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Dining.MealDirection;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Common
{
    public class FoodAbilityDetailController : SelririxMonoBehaviour
    {
        public MealDirectionAbilityController mealDirectionAbilityController;
        private FoodAbility foodAbility;
        private Action closeAction;

        /// <summary>
        /// Must be called before Show, which reads the stored ability.
        /// </summary>
        public void Initialize(FoodAbility foodAbility, Action closeAction = null)
        {
            this.closeAction = closeAction;
            this.foodAbility = foodAbility;
        }

        public void Show()
        {
            mealDirectionAbilityController.Initialize(foodAbility);
            mealDirectionAbilityController.Show();
        }

        public void OnClose()
        {
            if (closeAction != null)
            {
                closeAction();
            }
            Destroy(gameObject);
        }
    }
}
