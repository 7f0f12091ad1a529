// Rewritten from its callers: the game's singleton base; callers also reach its subclasses
// through SceneSelririxMonoBehaviour<T>.Instance, so it shares that instance.
namespace Selririx.Framework
{
	public abstract class SingletonSelririxMonoBehaviour<T> : SceneSelririxMonoBehaviour<T> where T : SelririxMonoBehaviour
	{
	}
}
