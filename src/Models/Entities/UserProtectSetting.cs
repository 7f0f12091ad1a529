/*
 * Holds three rarity flags, rarity4 through rarity6, as plain booleans.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class UserProtectSetting : global::Selririx.Moefan.Models.Entities.BaseEntity
	{
		public bool rarity4;
		
		public bool rarity5;
		
		public bool rarity6;
		
		public UserProtectSetting()
		{
		}
	}
}
