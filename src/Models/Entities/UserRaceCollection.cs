/*
 * Pairs a race string with its maxLoveLevel integer.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class UserRaceCollection
	{
		public string race;
		
		public int maxLoveLevel;
		
		public UserRaceCollection()
		{
		}
	}
}
