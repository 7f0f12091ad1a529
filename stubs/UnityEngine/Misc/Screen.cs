// Stand-in for Unity's UnityEngine.Screen, SystemInfo and QualitySettings: not Unity; a 640x1136 screen that SetResolution changes, and the host machine's facts.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 1136;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		/// <summary>
		/// Width and height change at once here, while in Unity the switch takes effect only after
		/// the current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel => "Stand-in host (" + Environment.MachineName + ")";
		public static string operatingSystem => RuntimeInformation.OSDescription;
		public static string processorType => RuntimeInformation.ProcessArchitecture + " x" + Environment.ProcessorCount;
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static int graphicsMemorySize => 0;
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
