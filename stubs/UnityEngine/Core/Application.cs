// Stand-in for Unity's UnityEngine.Application: not Unity; scene loads go to the Engine's loader, the data folder is the setting GAME_DATA_DIR (default ./data), and the device answers as a Japanese Android phone on Wi-Fi.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		// Stand-in only: the last URL passed to OpenURL, and whether Quit was called.
		public static string LastOpenedURL { get; private set; }

		public static bool QuitRequested { get; private set; }

		public static int targetFrameRate { get; set; } = -1;

		public static string loadedLevelName => Engine.CurrentScene;

		public static int loadedLevel => Engine.sceneOrder.IndexOf(Engine.CurrentScene);

		public static string persistentDataPath {
			get {
				var path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				return Directory.CreateDirectory(string.IsNullOrEmpty(path) ? "data" : path).FullName;
			}
		}

		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

		public static SystemLanguage systemLanguage => SystemLanguage.Japanese;

		public static void LoadLevel(string name)
		{
			Engine.RequestLoad(name, false, null);
		}

		public static void LoadLevel(int index)
		{
			LoadLevel(index >= 0 && index < Engine.sceneOrder.Count ? Engine.sceneOrder[index] : null);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			var operation = new AsyncOperation();
			Engine.RequestLoad(name, false, operation);
			return operation;
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.RequestLoad(name, true, null);
		}

		public static void OpenURL(string url)
		{
			LastOpenedURL = url;
		}

		public static void Quit()
		{
			QuitRequested = true;
			Engine.SendAll("OnApplicationQuit", false);
		}

		internal static void Reset()
		{
			LastOpenedURL = null;
			QuitRequested = false;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	// The namespace is imported but nothing in it is used; a public SceneManager here would clash with the game's own.
	internal static class SceneManagementNamespace
	{
	}
}
