/*
 * Carries the updated kitchen together with the food that was received.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class CookingReceiveResult
    {
        public UserKitchen kitchen;

        public UserFood receivedUserFood;
    }
}
