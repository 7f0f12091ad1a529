// Stand-in for UniWebView (UniWebView, UniWebViewMessage, UniWebViewEdgeInsets; global namespace): not UniWebView; nothing is drawn or fetched: the component keeps the URL or HTML it was told to load and raises OnReceivedMessage / OnReceivedKeyCode when a test or the host hands it a message (stand-in-only SendMessageFromPage, SendKeyCode).
using System;
using System.Collections.Generic;
using UnityEngine;

public struct UniWebViewEdgeInsets
{
	public int top, left, bottom, right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

// A page's message "uniwebview://path?key=value&...": scheme, path and the unescaped arguments.
public class UniWebViewMessage
{
	public string rawMessage { get; private set; }
	public string scheme { get; private set; }
	public string path { get; private set; }
	public Dictionary<string, string> args { get; private set; }

	public UniWebViewMessage(string rawMessage)
	{
		this.rawMessage = rawMessage;
		args = new Dictionary<string, string>();
		int colon = rawMessage.IndexOf("://", StringComparison.Ordinal);
		scheme = colon < 0 ? "" : rawMessage.Substring(0, colon);
		var rest = colon < 0 ? rawMessage : rawMessage.Substring(colon + 3);
		int query = rest.IndexOf('?');
		path = Uri.UnescapeDataString(query < 0 ? rest : rest.Substring(0, query)).TrimEnd('/');
		if (query < 0) {
			return;
		}
		foreach (var pair in rest.Substring(query + 1).Split('&', StringSplitOptions.RemoveEmptyEntries)) {
			int eq = pair.IndexOf('=');
			var key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
			args[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
		}
	}
}

public class UniWebView : MonoBehaviour
{
	public event Action<UniWebView, UniWebViewMessage> OnReceivedMessage;
	public event Action<UniWebView, int> OnReceivedKeyCode;

	public string url;
	public string htmlString;
	public string baseUrl;
	public bool autoShowWhenLoadComplete;
	public bool backButtonEnable = true;
	public bool showSpinnerWhenLoading = true;
	public UniWebViewEdgeInsets insets;

	public void Load(string aUrl)
	{
		url = aUrl;
		htmlString = null;
		baseUrl = null;
	}

	public void LoadHTMLString(string htmlString, string baseUrl)
	{
		url = null;
		this.htmlString = htmlString;
		this.baseUrl = baseUrl;
	}

	public void SetShowSpinnerWhenLoading(bool show) => showSpinnerWhenLoading = show;

	// Stand-in only: as if the loaded page navigated to url (e.g. "uniwebview://close" or "uniwebview://scene?name=Title").
	public void SendMessageFromPage(string url) => OnReceivedMessage?.Invoke(this, new UniWebViewMessage(url));

	// Stand-in only: as if a key was pressed while the web view had focus (Android back is 4).
	public void SendKeyCode(int keyCode) => OnReceivedKeyCode?.Invoke(this, keyCode);
}
