// Written from its caller (DiningSelectMealController.EatFood): asks before a monster eats a food into an ability slot.
using System;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Dining
{
	public class DiningEatConfirmWindowController : OverlayWindowContentController
	{
		public Text descriptionText;

		/// <summary>
		/// Both events start with empty handlers, so they can be raised without a null check.
		/// </summary>
		public event Action onExecEating = () => { };
		public event Action onCancel = () => { };

		public void Initialize(UserMonster userMonster, int foodAbilitySlotIdx, Food food)
		{
			// The back key closes the window and cancels, just as the cancel button does, but
			// without running CloseWindow.
			AndroidBackKeyManager.Instance.PushBackKeyAction(() =>
			{
				Close();
				onCancel();
			});
			// The ability in the chosen slot is looked up by id, and "空き" is shown when no ability
			// matches.
			var current = new FoodAbilityDao().Find(a => a.id == userMonster.foodAbilityIds[foodAbilitySlotIdx]).Map(a => a.name).GetOrElse("空き");
			// The slot index is zero-based, so it is shown plus one; index 0 appears as スロット1.
			descriptionText.text = "{0}に{1}を食べさせますか？\n\nスロット{2}: {3}".Formats(userMonster.monster.name, food.name, foodAbilitySlotIdx + 1, current);
		}

		public void OnExecButton()
		{
			CloseWindow();
			onExecEating();
		}

		public void OnCancelButton()
		{
			CloseWindow();
			onCancel();
		}

		/// <summary>
		/// Used by both buttons: closes the window and removes the first registered back key
		/// action.
		/// </summary>
		void CloseWindow()
		{
			Close();
			AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
		}
	}
}
