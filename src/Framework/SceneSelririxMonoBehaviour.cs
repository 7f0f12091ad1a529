// Rewritten from its callers: the game's scene-lifetime singleton base.
namespace Selririx.Framework
{
	public abstract class SceneSelririxMonoBehaviour<T> : SelririxMonoBehaviour where T : SelririxMonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get { return CreateInstance(); }
		}

		// The live instance, or a new one that goes with the scene.
		public static T CreateInstance()
		{
			return SingletonInstance.Get(ref instance, false);
		}
	}
}
