// Stand-in for BestHTTP.Caching (HTTPCacheService, HTTPCacheMaintananceParams; the misspellings are the real names): not BestHTTP; nothing is cached, so maintenance has nothing to remove.
using System;

namespace BestHTTP.Caching
{
	public sealed class HTTPCacheMaintananceParams
	{
		public HTTPCacheMaintananceParams(TimeSpan deleteOlder, ulong maxCacheSize)
		{
			DeleteOlder = deleteOlder;
			MaxCacheSize = maxCacheSize;
		}

		public TimeSpan DeleteOlder { get; private set; }
		public ulong MaxCacheSize { get; private set; }
	}

	public static class HTTPCacheService
	{
		public static void BeginMaintainence(HTTPCacheMaintananceParams maintananceParam) { }
	}
}
