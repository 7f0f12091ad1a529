// Stand-in for BestHTTP's HTTPResponse: not BestHTTP; the status, headers (names case-insensitive), body and, for a streaming request, the fragments that arrived since the last callback.
using System;
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		internal List<byte[]> fragments;

		public int StatusCode { get; internal set; }
		public byte[] Data { get; internal set; }
		public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);
		public bool IsStreamingFinished { get; internal set; }

		internal void AddHeader(string name, IEnumerable<string> values)
		{
			if (!headers.TryGetValue(name, out var list)) {
				headers[name] = list = new List<string>();
			}
			list.AddRange(values);
		}

		public bool HasHeader(string name) => headers.ContainsKey(name);

		public List<string> GetHeaderValues(string name) => headers.TryGetValue(name, out var list) ? list : null;

		public string GetFirstHeaderValue(string name) => headers.TryGetValue(name, out var list) && list.Count > 0 ? list[0] : null;

		// The fragments since the last call (null if none); each is handed out once.
		public List<byte[]> GetStreamedFragments()
		{
			var result = fragments;
			fragments = null;
			return result;
		}
	}
}
