// Stand-in for BestHTTP's HTTPRequest, HTTPManager and their enums and delegates: not BestHTTP; sends over one shared HttpClient and delivers progress, streamed fragments and the finished callback on the engine's main loop (Engine.Post); while a request is in flight the engine's busy check answers true.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	/// <summary>
	/// Send copies the method, the form fields (skipped on GET) and the headers into an
	/// HttpRequestMessage. Headers the request-header collection refuses are put on the content,
	/// which is made empty if there is none. HTTPManager.Begin then tags the message with its
	/// HTTPRequest, so the shared client's connect callback can read that request's ConnectTimeout
	/// and mark it timed out. Run reads the reply in chunks on the thread pool and posts progress
	/// and any fragments. Once Run ends it posts the final state and callback, and only then lowers
	/// the in-flight count.
	/// </summary>
	public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

	public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

	public static class HTTPManager
	{
		public static TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
		public static TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(60);

		static int inFlight;
		static readonly HttpRequestOptionsKey<HTTPRequest> Owner = new HttpRequestOptionsKey<HTTPRequest>("BestHTTP.Request");
		internal static readonly HttpClient Client = CreateClient();

		static HttpClient CreateClient()
		{
			Engine.AddBusyCheck(() => Volatile.Read(ref inFlight) > 0);
			// No cookies are sent or stored, unlike BestHTTP, whose cookie jar keeps Set-Cookie
			// values by default and sends them back on later requests.
			var handler = new SocketsHttpHandler {
				UseCookies = false,
				// The connect timeout is the request's own: a connect that runs out marks it ConnectionTimedOut.
				ConnectCallback = async (context, token) => {
					context.InitialRequestMessage.Options.TryGetValue(Owner, out var owner);
					using (var limit = CancellationTokenSource.CreateLinkedTokenSource(token)) {
						limit.CancelAfter(owner?.ConnectTimeout ?? ConnectTimeout);
						var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
						try {
							await socket.ConnectAsync(context.DnsEndPoint, limit.Token).ConfigureAwait(false);
							return new NetworkStream(socket, true);
						} catch (OperationCanceledException) when (!token.IsCancellationRequested) {
							socket.Dispose();
							if (owner != null) {
								owner.connectTimedOut = true;
							}
							throw new TimeoutException("connect timed out");
						} catch {
							socket.Dispose();
							throw;
						}
					}
				},
			};
			return new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
		}

		internal static void Begin(HttpRequestMessage message, HTTPRequest request)
		{
			message.Options.Set(Owner, request);
			Interlocked.Increment(ref inFlight);
		}

		internal static void End() => Interlocked.Decrement(ref inFlight);
	}

	public class HTTPRequest
	{
		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		CancellationTokenSource cancel;
		volatile bool aborted;
		internal volatile bool connectTimedOut;

		public HTTPRequest(Uri uri) : this(uri, null) { }

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			Callback = callback;
			ConnectTimeout = HTTPManager.ConnectTimeout;
		}

		public Uri Uri { get; private set; }
		public HTTPMethods MethodType { get; set; } = HTTPMethods.Get;
		public OnRequestFinishedDelegate Callback { get; set; }
		public OnDownloadProgressDelegate OnProgress { get; set; }
		public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
		public TimeSpan ConnectTimeout { get; set; }
		/// <summary>
		/// Never read: nothing is cached here, so this flag changes nothing. In BestHTTP it keeps
		/// the request from using or filling the response cache.
		/// </summary>
		public bool DisableCache { get; set; }
		public bool UseStreaming { get; set; }
		public int StreamFragmentSize { get; set; } = 4 * 1024;

		public void AddHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

		public void SetHeader(string name, string value)
		{
			headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			AddHeader(name, value);
		}

		// Form fields go in an application/x-www-form-urlencoded body, except on GET.
		public void AddField(string fieldName, string value, Encoding e) => fields.Add(new KeyValuePair<string, string>(fieldName, value));

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Queued;
			cancel = new CancellationTokenSource();
			var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
			if (MethodType != HTTPMethods.Get && fields.Count > 0) {
				message.Content = new FormUrlEncodedContent(fields);
			}
			foreach (var h in headers) {
				if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value)) {
					message.Content = message.Content ?? new ByteArrayContent(new byte[0]);
					message.Content.Headers.Remove(h.Key);
					message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			HTTPManager.Begin(message, this);
			Task.Run(() => Run(message));
			return this;
		}

		public void Abort()
		{
			if (State > HTTPRequestStates.Processing) {
				return;
			}
			aborted = true;
			cancel?.Cancel();
		}

		async Task Run(HttpRequestMessage message)
		{
			var response = new HTTPResponse();
			var body = new MemoryStream();
			var stateAtEnd = HTTPRequestStates.Finished;
			cancel.CancelAfter(HTTPManager.RequestTimeout);
			try {
				using (var reply = await HTTPManager.Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token).ConfigureAwait(false)) {
					response.StatusCode = (int)reply.StatusCode;
					foreach (var h in reply.Headers) {
						response.AddHeader(h.Key, h.Value);
					}
					foreach (var h in reply.Content.Headers) {
						response.AddHeader(h.Key, h.Value);
					}
					int total = (int)(reply.Content.Headers.ContentLength ?? -1), done = 0;
					var chunk = new byte[81920];
					using (var stream = await reply.Content.ReadAsStreamAsync(cancel.Token).ConfigureAwait(false)) {
						int read;
						while ((read = await stream.ReadAsync(chunk, 0, chunk.Length, cancel.Token).ConfigureAwait(false)) > 0) {
							body.Write(chunk, 0, read);
							done += read;
							if (OnProgress != null) {
								int d = done;
								Engine.Post(() => OnProgress?.Invoke(this, d, total));
							}
							if (UseStreaming && body.Length >= StreamFragmentSize) {
								var fragment = body.ToArray();
								body.SetLength(0);
								Engine.Post(() => Deliver(HTTPRequestStates.Processing, response, fragment, false));
							}
						}
					}
				}
			} catch (Exception e) {
				stateAtEnd = aborted ? HTTPRequestStates.Aborted
					: connectTimedOut ? HTTPRequestStates.ConnectionTimedOut
					: e is OperationCanceledException ? HTTPRequestStates.TimedOut
					: HTTPRequestStates.Error;
				if (stateAtEnd == HTTPRequestStates.Error) {
					UnityEngine.Debug.LogWarning("HTTPRequest " + Uri + ": " + e.Message);
				}
			} finally {
				message.Dispose();
			}
			var rest = body.ToArray();
			if (stateAtEnd != HTTPRequestStates.Finished) {
				response = null;
			} else if (!UseStreaming) {
				response.Data = rest;
			}
			// Posted before the count drops, so the engine sees either a request in flight or posted work.
			Engine.Post(() => Deliver(stateAtEnd, response, UseStreaming ? rest : null, true));
			HTTPManager.End();
		}

		void Deliver(HTTPRequestStates state, HTTPResponse response, byte[] fragment, bool last)
		{
			State = state;
			if (response != null && UseStreaming) {
				response.fragments = fragment != null && fragment.Length > 0 ? new List<byte[]> { fragment } : null;
				response.IsStreamingFinished = last;
			}
			Callback?.Invoke(this, response);
		}
	}
}
