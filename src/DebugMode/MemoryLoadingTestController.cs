/*
 * Debug screen for loading monster emote data by a typed monster id. `Start` sets up the file and
 * memory storage managers and applies config. Then the buttons either read the data synchronously,
 * read it asynchronously and report completion, or read it and feed the bytes to `emotePlayer`.
 * Progress is shown as a rolling log in `messageText`.
 */
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Managers;

using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Text;

namespace Selririx.Moefan.DebugMode
{
	public class MemoryLoadingTestController : SelririxMonoBehaviour
	{
		public Text messageText;
		public InputField monsterIdInputField;
		public EmotePlayer emotePlayer;

		private List<string> messages;
		private bool initialied;

		readonly int MaxMessageLength = 100;

		private void Start() {
			Initialize();
		}

		public void HandleGoToTop()
		{
			ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Boot);
		}

		/// <summary>
		/// Each handler stops with a message until `Initialize` has run or while the field is
		/// empty. A non-numeric entry makes `long.Parse` throw.
		/// </summary>
		public void HandleOnClickSyncLoadData()
		{
			if(!initialied) {
				AddMessage("please wait initialized.");
				return;
			}
			string str = monsterIdInputField.text;
			if(str  == null || str == string.Empty) {
				AddMessage("please input monster id.");
				return;
			}
			long monsterId = long.Parse(str);

			AddMessage("start load data. :" + monsterId);
			MonsterResourceManager.Instance.ReadEmote(monsterId, false);
		}

		public void HandleOnClickLoadData()
		{
			if(!initialied) {
				AddMessage("please wait initialized.");
				return;
			}
			string str = monsterIdInputField.text;
			if(str  == null || str == string.Empty) {
				AddMessage("please input monster id.");
				return;
			}
			long monsterId = long.Parse(str);

			AddMessage("start load data. :" + monsterId);
			MonsterResourceManager.Instance.AnSyncReadEmote(monsterId, false, (byte[] bytes) => {
				AddMessage("complete load data.");
			});
		}

		public void HandleOnClickLoadEmote()
		{
			if(!initialied) {
				AddMessage("please wait initialized.");
				return;
			}
			string str = monsterIdInputField.text;
			if(str  == null || str == string.Empty) {
				AddMessage("please input monster id.");
				return;
			}
			long monsterId = long.Parse(str);
			
			AddMessage("start load emote. :" + monsterId);
			// The callback receives the loaded bytes and passes them straight to the player.
			MonsterResourceManager.Instance.AnSyncReadEmote(monsterId, false, (byte[] bytes) => {
				AddMessage("complete load emote.");
				emotePlayer.LoadData(bytes);
			});
		}
		
		private void Initialize()
		{
			// The list must exist before the first `AddMessage` call just below.
			messages = new List<string> (this.MaxMessageLength);
			AddMessage("program started.");
			
			FileStorageManager.CreateInstance();
			MemoryStorageManager.CreateInstance();

			// Frame rate and resolution are applied only after the storage managers are created.
			// The handlers open once `initialied` is set.
			SceneSelririxMonoBehaviour<ApplicationConfigManager>.Instance.ApplyFrameRate();
			SceneSelririxMonoBehaviour<ApplicationConfigManager>.Instance.ApplyResolution();

			initialied = true;
			AddMessage("initialize complete.");
		}

		/// <summary>
		/// Keeps at most `MaxMessageLength` entries by dropping the oldest. For example, at 100
		/// entries the count 100 exceeds 99, so index 0 goes before the new one is added. The text
		/// is rebuilt with the newest message first.
		/// </summary>
		private void AddMessage(string message)
		{
			if (messages.Count > MaxMessageLength - 1) {
				messages.RemoveAt (0);
			}
			
			messages.Add (message);

			StringBuilder stringBuilder = new StringBuilder ();
			for (int i = messages.Count - 1; i >= 0; i--) {
				stringBuilder.AppendLine(messages[i]);
			}
			
			messageText.text = stringBuilder.ToString();
		}
		
	}
}
