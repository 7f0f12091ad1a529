/*
 * Looks up food master records by id and, for eatable foods only, builds a description from the
 * ability group's text followed by the food's own text.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Services
{
	public class FoodService
	{
		private FoodDao foodDao;
		
		public FoodService (FoodDao foodDao)
		{
			this.foodDao = foodDao;
		}
		
		public Option<Food> FindFoodOption(long foodId)
		{
			return foodDao.FindById (foodId);
		}
		
		/// <summary>
		/// For example, group text "A" and food text "B" become "A B". A food that is not eatable
		/// gives None.
		/// </summary>
		public Option<string> GetFoodDescriptionOption (Food food)
		{
			if (food.IsEatable ()) {
				var foodDescription = "{0} {1}".Formats(
					food.foodAbilityGroup.description,
					food.description);
				
				return new Some<string> (foodDescription);
			} else {
				return new None<string> ();
			}
		}
	}
}
