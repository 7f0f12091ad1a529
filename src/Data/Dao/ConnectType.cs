// Rewritten from its callers: the server a debug build connects to (stored by name).
namespace Selririx.Moefan.Data.Dao
{
	public enum ConnectType
	{
		Release,
		Stage,
		_Debug,
		Debug2,
		Test
	}
}
