// Rewritten from its callers: what a link opened in the web view asks for.
namespace Selririx.Moefan.Controllers.Common
{
	public enum WebViewActionType
	{
		ClosingWebView,
		LoadingScene,
		ShowMonsterDetail,
		RequestingApi,
		OpeningUri,
		CroProLinkAndRequestingApi,
		CroProLinkAndOpeningUri
	}
}
