// Rewritten from its callers: the help overlay (help/ categories from the server).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.GameConfig {
	/// <summary>
	/// ヘルプウィンドウ: サーバーのヘルプをカテゴリごとに表示する。
	/// MemoryStorage の HelpCategory が指定されていればそのカテゴリを直接開く。
	/// </summary>
	public class HelpWindowController : OverlayWindowContentController {
		/// <summary>
		/// 閉じるボタン押下時の処理
		/// </summary>
		public new Action onCloseListener = () => { };

		/// <summary>
		/// カテゴリボタン（Button と Text を持つ）のプレハブと並べる場所
		/// </summary>
		public GameObject categoryButtonPrefab;
		public GameObject categoryList;

		/// <summary>
		/// 選んだカテゴリの表示
		/// </summary>
		public GameObject tipsPanel;
		public Text categoryText;
		public Text tipsText;

		private void Start() {
			// The back key runs onCloseListener and closes, the same as OnClose apart from
			// removing the action.
			AndroidBackKeyManager.Instance.PushBackKeyAction(() => { onCloseListener(); Close(); });
			// The window always starts on the category list, hidden tips panel included.
			OnBack();
			// Read once on open. It is used below as an option value, so nothing matches when it
			// is absent.
			var category = MemoryStorageManager.Instance.PopLoad<string>(MemoryStorageManager.StorageKey.HelpCategory);
			var request = new HelpApiRequest();
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataList<Help>>(res => {
				var helps = res.GetApiResponse().Data.entry;
				foreach (var help in helps) {
					// A copy per iteration gives each button's listener its own help.
					var h = help;
					var button = Instantiate(categoryButtonPrefab);
					button.name = h.category;
					categoryList.AppendChild(button, false);
					button.GetComponent<Text>().text = h.category;
					button.GetComponent<Button>().onClick.AddListener(() => ShowCategory(h));
				}
				// Opens the first help whose category equals the stored one; with no match, the
				// category list stays shown.
				var found = helps.Find(h => category.Exists(c => c == h.category));
				if (found != null) {
					ShowCategory(found);
				}
			});
			request.Send();
		}

		/// <summary>
		/// カテゴリ一覧に戻る
		/// </summary>
		public void OnBack() {
			tipsPanel.SetActive(false);
			categoryList.SetActive(true);
		}

		public void OnClose() {
			// The listener runs before the window closes.
			onCloseListener();
			Close();
			AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
		}

		private void ShowCategory(Help help) {
			categoryList.SetActive(false);
			tipsPanel.SetActive(true);
			categoryText.text = help.category;
			// Each tip is its title and body on separate lines, with a blank line between tips.
			// For example, two tips give "A\nx\n\nB\ny".
			tipsText.text = string.Join("\n\n", help.tips.Select(t => t.title + "\n" + t.body).ToArray());
		}
	}
}
