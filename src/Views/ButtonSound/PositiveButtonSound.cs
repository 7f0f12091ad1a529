using UnityEngine;
using UnityEngine.UI;


using Selririx.Framework;

using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Views.ButtonSound
{
	public class PositiveButtonSound : SelririxMonoBehaviour
	{
		private Button button;

		/// <summary>
		/// Static, so the clip is read once and shared by every instance of this class.
		/// </summary>
		private static AudioClip audioClip;
		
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
			// Only the first instance to start loads the clip; the others reuse it.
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
