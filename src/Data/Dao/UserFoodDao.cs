/*
 * Keeps the user's food stock as a list, merged by food id.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using UniLinq;

namespace Selririx.Moefan.Data.Dao
{
	public class UserFoodDao : DaoListBase<UserFood>
	{
		
		public UserFoodDao() : base("UserFood.dat"){}
		
		/// <summary>
		/// Rebuilds the list with the given entry in place of each entry with the same food id,
		/// dropping it when its count is zero or less. If no entry matches, nothing is added.
		/// </summary>
		public void Update(UserFood userFood)
		{
			var newList = new List<UserFood>();
			SelectAll().ForEach(uf =>
			{
				if (uf.foodId == userFood.foodId)
				{
					if (userFood.itemCount > 0L) newList.Add(userFood);
				}
				else
				{
					newList.Add(uf);
				}
			});
			Save(newList);
		}
		
		/// <summary>
		/// Adds each incoming count to the existing entry for that food, or appends a copy, then
		/// saves once. For example, a stock of 4 plus 2 and 3 for the same food gives 9.
		/// </summary>
		public void AddItemCount(List<UserFood> userFoods)
		{
			var all = SelectAll();
			foreach (var added in userFoods)
			{
				var food = all.Find(f => f.foodId == added.foodId);
				if (food == null)
				{
					all.Add(new UserFood(added.foodId, added.itemCount));
				}
				else
				{
					food.itemCount += added.itemCount;
				}
			}
			
			Save(all);
		}
		
	}
}
