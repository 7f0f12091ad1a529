// Rewritten from its callers: the game's application-lifetime singleton base.
using UnityEngine;

namespace Selririx.Framework
{
	public abstract class ApplicationSelririxMonoBehaviour<T> : SelririxMonoBehaviour where T : SelririxMonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get { return CreateInstance(); }
		}

		// The live instance, or a new one kept across scene loads.
		public static T CreateInstance()
		{
			return SingletonInstance.Get(ref instance, true);
		}
	}

	internal static class SingletonInstance
	{
		// Finds a live T, else adds T to a new GameObject named after it; the field is set before
		// Awake runs, so Awake may read Instance. A destroyed instance counts as absent.
		public static T Get<T>(ref T instance, bool keepAcrossLoads) where T : SelririxMonoBehaviour
		{
			if (instance != null) {
				return instance;
			}
			var live = Object.FindObjectsOfType<T>();
			if (live.Length > 0) {
				return instance = live[0];
			}
			var go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			instance = go.AddComponent<T>();
			if (keepAcrossLoads) {
				Object.DontDestroyOnLoad(go);
			}
			go.SetActive(true);
			return instance;
		}
	}
}
