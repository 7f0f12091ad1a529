/*
 * Pairs a SimpleUser with an isFriend flag.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class UserQuestHelper
	{
		public bool isFriend;
		
		public global::Selririx.Moefan.Models.Entities.SimpleUser user;
		
		public UserQuestHelper()
		{
		}
	}
}
