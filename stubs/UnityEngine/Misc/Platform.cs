// Stand-in for Unity's MissingReferenceException, AndroidJavaObject and CrashLog.CrashReporting: not Unity; there is no Java VM (calls on Java objects do nothing) and no crash-report service.
using System;

namespace UnityEngine
{
	public class MissingReferenceException : SystemException
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public void Call(string methodName, params object[] args) { }
		public void Dispose() { }
	}
}

namespace UnityEngine.CrashLog
{
	public static class CrashReporting
	{
		public static void Init(string cloudProjectId, string appVersion = "", string appName = "") { }
	}
}

namespace UnityEngine.Networking { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Assertions { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Serialization { internal static class NamespacePlaceholder { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespacePlaceholder { } }
