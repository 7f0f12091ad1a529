// Rewritten from its callers: the overlay that shows notice and banner pages in the web view.
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Managers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Common.Overlay
{
  /// <summary>
  /// Shows a notice or banner page in a web view over the current screen. Pages on the game API
  /// host are fetched with the user's token and handed to the web view as HTML; the page's links
  /// (close, scene, link) are answered here.
  /// </summary>
  public class OverlayWebViewWindowController : OverlayWindowContentController
  {
    public WebViewController webViewController;
    public int marginTop;
    public int marginLeft;
    public int marginBottom;
    public int marginRight;

    public event Action onClose = () => { };

    private bool closed;

    //==================================================

    public void Initialize(string url)
    {
      webViewController.SetWindowMargin(marginTop, marginLeft, marginBottom, marginRight);
      webViewController.onReceiveClosingWebView += (view, action) => OnClose();
      webViewController.onReceiveAndroidBackKey += view => OnClose();
      webViewController.onReceiveOpeningUri += (view, action) => view.OpenUri(action.Uri);
      webViewController.onReceiveRequestingApi += (view, action) => Load(action.Uri, action.HttpMethod, action.Args);
      webViewController.onReceiveLoadingScene += (view, action) =>
      {
        OnClose();
        ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(action.SceneName);
      };
      ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(OnClose);
      Load(new Uri(url), "get", new Dictionary<string, string>());
    }

    public void OnClose()
    {
      // The page's close link, the back key and the close button may all arrive; only the first
      // one closes.
      if (closed)
      {
        return;
      }
      closed = true;
      ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
      Close();
      onClose();
    }

    private void Load(Uri uri, string method, Dictionary<string, string> parameters)
    {
      if (uri.DnsSafeHost != GlobalSetting.Api.Host.DnsSafeHost)
      {
        webViewController.LoadFromUri(uri);
        return;
      }
      var request = new WebViewApiRequest(uri, method, parameters);
      request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<string>(res =>
      {
        if (closed)
        {
          return;
        }
        var response = res.GetApiResponse();
        if (response.IsRedirect())
        {
          Load(response.GetLocation(), "get", new Dictionary<string, string>());
        }
        else
        {
          webViewController.SetHtml(response.Data, uri);
        }
      });
      request.Send();
    }
  }
}
