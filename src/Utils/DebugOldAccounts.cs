// Written from its caller (SelririxDebug.ChangeAccount): the debug overlay that switches to one of the old accounts kept by OldAccountDao.
using System.Collections.Generic;
using UnityEngine.UI;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Utils
{
	/// <summary>
	/// Shows one old account at a time; Next steps through them, Change makes the shown one the
	/// current account and goes back to the title to log in with it.
	/// </summary>
	public class DebugOldAccounts : OverlayWindowContentController {

		public Text accountText;

		private List<Account> accounts;
		private int index = 0;

		private void Start() {
			accounts = new OldAccountDao().Load().GetOrElse(new List<Account>());
			Render();
		}

		public void OnNextButton() {
			if (accounts.Count > 0) {
				index = (index + 1) % accounts.Count;
			}
			Render();
		}

		public void OnChangeButton() {
			if (accounts.Count == 0) {
				return;
			}
			new AccountDao().Save(accounts[index]);
			Close();
			SceneManager.Instance.Load(SceneNames.Title);
		}

		private void Render() {
			accountText.text = accounts.Count == 0 ? "No old accounts" : "{0}/{1}\n{2}".Formats(index + 1, accounts.Count, accounts[index].username);
		}
	}
}
