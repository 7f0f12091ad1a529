/*
 * How many of one food the user holds; the second constructor sets both fields.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class UserFood : BaseEntity
    {
        public long foodId;
        public long itemCount;
		
		public UserFood(){}
		
		public UserFood(long foodId, long itemCount)
		{
			this.foodId = foodId;
			this.itemCount = itemCount;
		}
    }
}
