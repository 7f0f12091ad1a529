// Rewritten from its callers: one step of the battle's effect sequence, a coroutine to run and whether it has ended.
using System.Collections;

namespace Selririx.Moefan.Views.Battle
{
	public interface Effect
	{
		IEnumerator Execute();

		bool IsFinished();
	}
}
