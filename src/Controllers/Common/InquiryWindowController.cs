/*
 * Controls the inquiry overlay window. Its close button and the back key both run its close
 * listener and close the overlay. A help button opens a help overlay. A mailer button builds a
 * prefilled support mail from account, nickname, device, version, language and market details. The
 * mail text is URL-escaped into a mailto link and passed to Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.GameConfig;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;

namespace Selririx.Moefan.Controllers.Common {
	/// <summary>
	/// お問い合わせウィンドウを制御するコンポーネント。
	/// </summary>
	public class InquiryWindowController : OverlayWindowContentController {

		/// <summary>
		/// ヘルプ画面のプレハブの参照
		/// </summary>
		public GameObject helpPrefab;

		/// <summary>
		/// 閉じるボタン押下時の処理
		/// </summary>
		public new Action onCloseListener = () => { };
		
		/// <summary>
		/// Use this for initialization
		/// </summary>
		private void Start() {
			// Registers a back-key action for this window; OnClose removes it again.
			AndroidBackKeyManager.Instance.PushBackKeyAction(() =>
			{
				// A back-key press runs the same close steps as the button, without the explicit
				// DeleteFirstBackKeyAction call.
				DoCloseProcess();
			});
		}
		
		/// <summary>
		/// 閉じるボタン押下時の処理
		/// </summary>
		public void OnClose() {
			// The close button and the back key share one path; the button also removes the back-key action.
			DoCloseProcess();
			// This still runs after Close, because Destroy only takes effect at the end of the
			// frame.
			AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
		}
		
		/// <summary>
		/// 終了時処理の関数化
		/// </summary>
		private void DoCloseProcess()
		{
			// This is the field declared in this class, which hides the base event. Close() then
			// also raises the base class event, so listeners on either one run.
			onCloseListener();
			Close();
		}

		/// <summary>
		/// [ヘルプ]ボタンを押して、ヘルプを開く。
		/// </summary>
		public void OpenHelp() {
			// The help window opens through GlobalMenuManager, not under this window.
			HelpWindowController helr = GlobalMenuManager.Instance.OpenOverlay<HelpWindowController>(helpPrefab);
			// Assigns an empty close listener, so closing help runs no extra steps here.
			helr.onCloseListener = () => {
				// なにもしない
				// (ウィンドウ２つ開けてないので背景の表示も制御不要）
			};
		}
		
		/// <summary>
		/// [メーラー]ボタンを押して、メーラー設定を開く
		/// </summary>
		public void OpenMailer() {
			
			// Uri.EscapeDataString keeps newlines and Japanese text intact in the mailto query; a
			// newline becomes %0A.
			String mailAdress = StringExtensions.Formats("mailto:{0}?body={1}", GlobalSetting.SupportMailAdress, Uri.EscapeDataString(CreateMailBody()));

			Application.OpenURL(mailAdress);
		}
		
		/// <summary>
		/// ボディー要素を生成
		/// </summary>
		public string CreateMailBody()
		{
			// Placeholders {0} to {11} are filled in order by the Formats call at the end. The
			// blank lines after the first line leave room for the user's message.
			string body =
			"お問い合わせ内容：\n" +
			"\n" +
			"\n" +
			"----------------------------\n" +
			"以下の情報はお問い合わせに必要な情報です。\n" +
			"書き換えたり削除しないでください。\n" +
			"----------------------------\n" +
			"お問い合わせ日時: {0}\n" +
			"引き継ぎID: {1}\n" +
			"魔王名: {2}\n" +
			"OS: {3}\n" +
			"デバイスタイプ: {4}\n" +
			"システムメモリ: {5}\n" +
			"ビデオメモリ: {6}\n" +
			"CPU: {7}\n" +
			"アプリバージョン: {8}({9})\n" +
			"言語: {10}\n" +
			"マーケット: {11}\n";

			// If neither account record loads, the ID stays empty and the resource version stays
			// 0.
			String uuid = String.Empty;
			long resourceVersion = 0;
			
			// データの参照は、UserDataManagerでなくDaoになるのは仕方ないかも
			AccountDao accountDao = new AccountDao();
			// A stored account comes first and supplies both the ID and the resource version.
			Option<Account> account = accountDao.Load();
			if (account.IsDefined())
			{
				Account newAccount = account.Get();
				uuid = newAccount.username;
				resourceVersion = newAccount.resourceVersion;
			}
			else
			{
				// The backup account only supplies the username, so the resource version stays 0.
				BackupAccountDao backupAccountDao = new BackupAccountDao();
				Option<BackupAccount> backupAccount = backupAccountDao.Load();
				
				if (backupAccount.IsDefined())
				{
					BackupAccount backupNewAccount = backupAccount.Get();
					uuid = backupNewAccount.username;
				}
			}

			String username = String.Empty;
			// GetNickname is called only when nickname is non-null; otherwise the name slot stays
			// empty.
			if (UserDataManager.Instance.CurrentUser.nickname != null) {
				username = UserDataManager.Instance.CurrentUser.GetNickname();
			}

			String OSType = SystemInfo.deviceModel;
			// The market slot always gets this fixed name.
			String marketType = "Google Play";

			DateTime nowTime = DateTime.Now;
			// Pads each part to two digits, so 9:07:03 becomes 09:07:03.
			String timeStamp = StringExtensions.Formats("{0}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}", nowTime.Year,nowTime.Month,nowTime.Day,nowTime.Hour,nowTime.Minute,nowTime.Second);
			
			// The argument order must match the placeholders. resourceVersion fills {9}, inside
			// the parentheses after the app version.
			return StringExtensions.Formats(body,
				timeStamp,
				uuid,
				username,
				SystemInfo.operatingSystem,
				OSType,
				SystemInfo.systemMemorySize.ToString(),
				SystemInfo.graphicsMemorySize.ToString(),
				SystemInfo.processorType,
				GlobalSetting.ApplicationVersion,
				resourceVersion.ToString(),
				Application.systemLanguage.ToString(),
				marketType
			);
		}
	}
}
