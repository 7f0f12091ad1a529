/*
 * Result of registering a serial code, holding one user present.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class SerialCodeRegisterResult : BaseEntity
	{
		public UserPresent userPresent = null;
	}
}
