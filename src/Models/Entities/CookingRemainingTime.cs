/*
 * Remaining cooking seconds and the stone count needed, sent together.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class CookingRemainingTime
    {
        public long cookingEndRemainingSeconds;
        public long needStone;
    }
}
