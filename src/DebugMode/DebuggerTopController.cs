using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine.UI;
using UnityEngine;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.DebugMode
{
	/// <summary>
	/// Debug menu screen. Each `GoTo` method loads a test or check scene by name with
	/// `Application.LoadLevel`, and another method copies the stored ad id to the clipboard.
	/// </summary>
	public class DebuggerTopController : SelririxMonoBehaviour
	{
		public Text adIdText;
		
		private string adId;
		private bool adTrackEnabled;

		private void Start() {
			// The label is filled with an empty id and tracking set to false, not with the values
			// of the `adId` and `adTrackEnabled` fields.
			adIdText.text = "広告ID: {0} トラッキング: {1}".Formats(string.Empty, false);
		}
		
		public void GoToMemoryLoadingTest()
		{
			Application.LoadLevel("MemoryLoadingTest");
		}

		public void GoToMonsterTest()
		{
			Application.LoadLevel("MonsterTest");
		}
		
		public void GoToMonsterPositionCheck()
		{
			Application.LoadLevel("MonsterPositionCheck");
		}

		public void GoToEffectCheck()
		{
			Application.LoadLevel("EffectCheck");
		}

		public void GoToEffectTest()
		{
			Application.LoadLevel("EffectTest");
		}
		
		public void GoToBackgroundCheck()
		{
			Application.LoadLevel("BackgroundCheck");
		}

		public void CopyAdIdToClip()
		{
			SceneSelririxMonoBehaviour<ClipboardManager>.Instance.SetClipBoard(adId);
		}

		public void GoToSoundCheck()
		{
			Application.LoadLevel("SoundCheck");
		}
	}
}
