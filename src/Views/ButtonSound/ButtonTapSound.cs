using UnityEngine;
using UnityEngine.UI;


using Selririx.Framework;

using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Views.ButtonSound
{
	/// <summary>
	/// Plays audioClip on click, and falls back to the common positive tap sound when no clip is
	/// assigned.
	/// </summary>
	public class ButtonTapSound : SelririxMonoBehaviour
	{
		public AudioClip audioClip;
		
		private Button button;
		
		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake ()
		{ 
			
		}
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start ()
		{
			// The fallback is read once per instance in Start, so a clip assigned later in the
			// inspector is kept.
			if(audioClip == null){
				audioClip = AudioResourceManager.Instance.ReadSE(SEKey.CommonPositiveTap);
			}
			
			button = GetComponent<Button> ();
			button.onClick.AddListener (() => {
				AudioManager.PlayForSE(audioClip);
			});
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update ()
		{
			
		}
	}
}
