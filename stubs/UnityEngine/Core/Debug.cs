// Stand-in for Unity's UnityEngine.Debug: not Unity; writes to standard error. GAME_LOG=0 silences Debug.Log (warnings and errors still show).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			if (Environment.GetEnvironmentVariable("GAME_LOG") != "0") {
				Console.Error.WriteLine(message);
			}
		}

		/// <summary>
		/// The context is ignored by all these overloads; Unity uses it to point at the object in
		/// the editor console.
		/// </summary>
		public static void Log(object message, Object context)
		{
			Log(message);
		}

		public static void LogWarning(object message)
		{
			Console.Error.WriteLine("Warning: " + message);
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("Exception: " + exception);
		}

		public static void LogException(Exception exception, Object context)
		{
			Console.Error.WriteLine("Exception in " + context + ": " + exception);
		}
	}
}
