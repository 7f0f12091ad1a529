/*
 * Wraps a single UserProtectSetting in the userProtectSetting field.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class UserProtectSettingInfo
	{
		public global::Selririx.Moefan.Models.Entities.UserProtectSetting userProtectSetting;
		
		public UserProtectSettingInfo()
		{
		}
	}
}
