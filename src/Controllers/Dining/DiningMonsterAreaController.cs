/*
 * Gives one entry point to the monster half of the dining screen. Initialize hands the chosen
 * monster to the status panel and then to the character view. Reading and writing the selected
 * food-ability slot, and the flag that says whether one is selected, are both forwarded to the
 * status panel. Callers therefore never reach the two child controllers directly.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Controllers;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UniRx;

namespace Selririx.Moefan.Controllers.Dining
{
    public class DiningMonsterAreaController : SelririxMonoBehaviour
    {

        /* ------------------------------------------
		 * SerializeFields
		 * ------------------------------------------ */
        [SerializeField] private DiningMonsterStatusController statusController;
        /// <summary>
        /// Only Initialize uses this controller; the slot selection comes only from
        /// statusController.
        /// </summary>
        [SerializeField] private DiningMonsterCharaController charaController;

        /* ------------------------------------------
		 * privates
		 * ------------------------------------------ */
        private UserMonsterDao userMonsterDao;
        
        /* ------------------------------------------
		 * Reactive Properties
		 * ------------------------------------------ */
        public ReadOnlyReactiveProperty<bool> IsSelectedSomeFoodAbility
        { get {return this.statusController.IsSelectedSomeFoodAbility; } }
        
        /* ------------------------------------------
		 * UnityEvents
		 * ------------------------------------------ */
        private void Awake()
        {
            this.userMonsterDao = new UserMonsterDao();
        }
        
        /* ------------------------------------------
		 * publics
		 * ------------------------------------------ */
        public void Initialize(UserMonster selectedUserMonster)
        {
            this.statusController.Initialize(selectedUserMonster);
            this.charaController.Initialize(selectedUserMonster);
        }
        
        /// <summary>
        /// Forwarded unchanged, so the result is None when no slot cell of the status panel is
        /// flagged selected.
        /// </summary>
        public Option<int> GetSelectedFoodAbilitySlotIdxOption()
        {
            return this.statusController.GetSelectedFoodAbilitySlotIdxOption();
        }
        
        /// <summary>
        /// The status panel ignores indices outside its slot list and keeps the current selection.
        /// </summary>
        public void SetSelectedFoodAbilitySlot(int idx)
        {
            this.statusController.SetSelectedFoodAbilitySlot(idx);
        }
    }
}
