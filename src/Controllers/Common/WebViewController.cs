using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Common {

	public class WebViewAction {

		/// <summary>
		/// Maps each recognised message path to the case number switched on below; a null or
		/// unlisted path makes the constructor throw.
		/// </summary>
		static readonly Dictionary<string, int> pathMap = new Dictionary<string, int> {
			{ "close", 0 },
			{ "scene", 1 },
			{ "monmusu", 2 },
			{ "croprolink", 3 },
			{ "link", 4 }
		};

		static readonly string DefaultHttpMethod = "get";

		public string Path { get; private set; }

		public Dictionary<string, string> Args { get; private set; }

		public WebViewActionType Type { get; private set; }

		public SceneNames SceneName { get; private set; }

		public Uri Uri { get; private set; }

		public string HttpMethod { get; private set; }

		/// <summary>
		/// Args is the caller's dictionary itself, so keys removed below also vanish from the
		/// message's own argument map; what remains is left for the event handlers.
		/// </summary>
		public WebViewAction(string path, Dictionary<string, string> args) {
			this.Path = path;
			this.Args = args;

			Option<string> stageId_;
			Option<string> regidencyMode_;

			int pathIdentifier;
			if (this.Path != null && pathMap.TryGetValue(this.Path, out pathIdentifier)) {
				switch (pathIdentifier) {

					case 0: // "close":
						this.Type = WebViewActionType.ClosingWebView;
						break;

					case 1: // "scene":
						this.Type = WebViewActionType.LoadingScene;
						// The name argument is required and parsed into SceneNames, then removed
						// so it does not stay in Args.
						this.SceneName = Enum<SceneNames>.Parse(this.Args.GetValueOption("name").Get(), true);
						this.Args.Remove("name");
						// An optional stage id is parsed as a long, saved to MemoryStorageManager
						// and dropped from Args; a non-numeric value makes long.Parse throw
						// FormatException.
						stageId_ = this.Args.GetValueOption(MemoryStorageManager.StorageKey.SelectedAreaId);
						if (stageId_.IsDefined()) {
							long stageId = long.Parse(stageId_.Get());
							MemoryStorageManager.Instance.Save<long>(MemoryStorageManager.StorageKey.SelectedAreaId, stageId);
							Args.Remove(MemoryStorageManager.StorageKey.SelectedAreaId);
						}

						regidencyMode_ = this.Args.GetValueOption(MemoryStorageManager.StorageKey.SpecialQuestTransition);
						if (regidencyMode_.IsDefined()) {
							bool regidencyMode = bool.Parse(regidencyMode_.Get());
							MemoryStorageManager.Instance.Save<bool>(MemoryStorageManager.StorageKey.SpecialQuestTransition, regidencyMode);
							Args.Remove(MemoryStorageManager.StorageKey.SpecialQuestTransition);
						}
						break;

					case 2: // "monmusu":
						this.Type = WebViewActionType.ShowMonsterDetail;
						break;

					case 3: // "croprolink":
						this.HttpMethod = this.Args.GetValueOption("_method").GetOrElse(DefaultHttpMethod);
						// The url argument is unescaped before parsing, matching the escaping in
						// ReplaceHtmlATagUri; a malformed result makes the Uri constructor throw.
						Uri croProLinkUri = new Uri(WWW.UnEscapeURL(this.Args.GetValueOption("url").Get()));
						this.Args.Remove("url");
						// A url whose host equals GlobalSetting.Api.Host becomes an API request,
						// any other host an external page; scheme and port are not compared.
						this.Type = (croProLinkUri.DnsSafeHost == GlobalSetting.Api.Host.DnsSafeHost) ?
							WebViewActionType.CroProLinkAndRequestingApi :
							WebViewActionType.CroProLinkAndOpeningUri;
						this.Uri = croProLinkUri;
						break;

					case 4: // "link":
						this.HttpMethod = this.Args.GetValueOption("_method").GetOrElse(DefaultHttpMethod);
						this.Args.Remove("_method");
						Uri linkUri = new Uri(WWW.UnEscapeURL(this.Args.GetValueOption("url").Get()));
						this.Args.Remove("url");
						this.Type = (linkUri.DnsSafeHost == GlobalSetting.Api.Host.DnsSafeHost) ?
							WebViewActionType.RequestingApi :
							WebViewActionType.OpeningUri;
						this.Uri = linkUri;
						break;
				}
			} else {
				throw new InvalidOperationException("Bad WebViewAction path: " + this.Path);
			}
		}

	}

	public class WebViewController : SelririxMonoBehaviour {

		const bool AutoShowWhenLoadComplete = true;

		const bool SetShowSpinnerWhenLoading = false;

		const bool BackButtonEnable = false;

		const int AndroidBackKeyCode = 4;

		public UniWebView uniWebView;

		public int defaultFullWindowWidth = 1920;

		public int defaultFullWindowHeight = 1080;

		int windowMarginTop;

		int windowMarginLeft;

		int windowMarginBottom;

		int windowMarginRight;

		#region UnityMonoBehaviour Methods

		void Awake() {
			this.InitializeUniWebView();
		}

		#endregion

		#region public interface

		/// <summary>
		/// Each event starts with an empty delegate, so raising it needs no null check even when
		/// nothing subscribes.
		/// </summary>
		public event Action<WebViewController, WebViewAction> onReceiveLoadingScene = delegate { };

		public event Action<WebViewController, WebViewAction> onReceiveRequestingApi = delegate { };

		public event Action<WebViewController, WebViewAction> onReceiveOpeningUri = delegate { };

		public event Action<WebViewController, WebViewAction> onReceiveClosingWebView = delegate { };

		public event Action<WebViewController> onReceiveAndroidBackKey = delegate { };

		public event Action<WebViewController, WebViewAction> onReceiveShowMonsterDetail = delegate { };

		public void SetWindowMargin(int top, int left, int bottom, int right) {
			this.windowMarginTop = top;
			this.windowMarginLeft = left;
			this.windowMarginBottom = bottom;
			this.windowMarginRight = right;

			this.uniWebView.insets = new UniWebViewEdgeInsets(top, left, bottom, right);
		}

		public void LoadFromUri(Uri uri) {
			this.uniWebView.Load(uri.OriginalString);
		}

		public void SetHtml(string html, Uri baseUri) {
			// Anchors are rewritten first, then forms, then the window size attributes; the base
			// URI is passed so relative links in the HTML resolve against it.
			string newHtml = this.ReplaceHtmlDataWindowSize(this.ReplaceHtmlFormTagUri(this.ReplaceHtmlATagUri(html)));
			this.uniWebView.LoadHTMLString(newHtml, baseUri.OriginalString);
		}

		public void OpenUri(Uri uri) {
			Application.OpenURL(uri.OriginalString);
		}

		#endregion

		#region Privates

		void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) {
			// An unknown path throws from the WebViewAction constructor before any event is
			// raised.
			WebViewAction action = new WebViewAction(message.path, message.args);
			switch (action.Type) {

				case WebViewActionType.LoadingScene:
					this.onReceiveLoadingScene(this, action);
					break;

				case WebViewActionType.RequestingApi:
					this.onReceiveRequestingApi(this, action);
					break;

				case WebViewActionType.OpeningUri:
					this.onReceiveOpeningUri(this, action);
					break;

				case WebViewActionType.ClosingWebView:
					this.onReceiveClosingWebView(this, action);
					break;

				case WebViewActionType.CroProLinkAndRequestingApi:
					// Both croprolink types send the KPI record first, then raise the same event
					// as the plain link type chosen by the same host check.
					this.SendCroProLink(action);
					this.onReceiveRequestingApi(this, action);
					break;

				case WebViewActionType.CroProLinkAndOpeningUri:
					this.SendCroProLink(action);
					this.onReceiveOpeningUri(this, action);
					break;

				case WebViewActionType.ShowMonsterDetail:
					this.onReceiveShowMonsterDetail(this, action);
					break;

				default:
					throw new System.ComponentModel.InvalidEnumArgumentException();
			}
		}

		void SendCroProLink(WebViewAction action) {
			// All four arguments are read with no default, and eventId must parse as an int or
			// int.Parse throws before the KPI call.
			string userId = action.Args.GetValueOption("userId").Get();
			string parameterName = action.Args.GetValueOption("parameterName").Get();
			string parameterValue = action.Args.GetValueOption("parameterValue").Get();
			string eventId = action.Args.GetValueOption("eventId").Get();
			Debug.Log("UserId[{0}], ParamName[{1}], ParamValue[{2}], EventId[{3}]".Formats(userId, parameterName, parameterValue, eventId));
			KPIManager.Instance.SendCroProLink(userId, parameterName, parameterValue, int.Parse(eventId));
		}

		void InitializeUniWebView() {
			this.uniWebView.OnReceivedKeyCode += (WebViewAction, keyCode) => {
				if (keyCode == AndroidBackKeyCode) {
					this.onReceiveAndroidBackKey(this);
				}
			};
			this.uniWebView.OnReceivedMessage += (w, m) => this.OnReceivedMessage(w, m);
			this.uniWebView.autoShowWhenLoadComplete = AutoShowWhenLoadComplete;
			this.uniWebView.SetShowSpinnerWhenLoading(SetShowSpinnerWhenLoading);
			this.uniWebView.backButtonEnable = BackButtonEnable;
			this.SetWindowMargin(this.windowMarginTop, this.windowMarginLeft, this.windowMarginBottom, this.windowMarginRight);
		}

		string ReplaceHtmlATagUri(string html) {
			// Matches only double-quoted href values right after "<a " that begin with http or
			// https; the lazy .+? stops at the first closing quote. The URL is escaped whole so it
			// travels as the single url value the link action unescapes.
			Regex regex = new Regex("<a href=\"(?<url>https?.+?)\"");
			string newHtml = regex.Replace(html, match => {
				return "<a href=\"uniwebview://link?url={0}\"".Formats(WWW.EscapeURL(match.Groups["url"].Value));
			});
			return newHtml;
		}

		string ReplaceHtmlFormTagUri(string html) {
			Regex regex = new Regex(@"<form action=""(?<url>https?.+?)"" method=""post""(?<props>.*?)>");
			string newHtml = regex.Replace(html, match => {
				return "<form action=\"uniwebview://link\" method=\"get\"{0}><input type=\"hidden\" name=\"_method\" value=\"post\"><input type=\"hidden\" name=\"url\" value=\"{1}\">".Formats(match.Groups["props"].Value, match.Groups["url"].Value);
			});
			return newHtml;
		}

		string ReplaceHtmlDataWindowSize(string html) {
			// Any existing width or height value is overwritten; for example 1920 by 1080 with
			// left and right margins of 100 and top and bottom of 50 gives a width of 1720 and a
			// height of 980.
			Regex regex_width = new Regex(@"data-window-width="".+?""");
			string newHtml_width = regex_width.Replace(html, match => {
				return "data-window-width=\"{0}\"".Formats(this.defaultFullWindowWidth - this.windowMarginLeft - this.windowMarginRight);
			});

			Regex regex_height = new Regex(@"data-window-height="".+?""");
			string newHtml_height = regex_height.Replace(newHtml_width, match => {
				return "data-window-height=\"{0}\"".Formats(this.defaultFullWindowHeight - this.windowMarginTop - this.windowMarginBottom);
			});

			return newHtml_height;
		}

		#endregion
	}
}
