using UnityEngine;
using UnityEngine.UI;


using Selririx.Framework;

using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Views.ButtonSound
{
	/// <summary>
	/// Button tap sound.
	/// </summary>
	public class ButtonTapSE :SelririxMonoBehaviour
	{
		/// <summary>
		/// Sound played on every click of the Button on this object.
		/// </summary>
		public SEKey se;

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
			// A Button is required on the same object; without one, GetComponent returns null and
			// the next line throws.
			button = GetComponent<Button> ();
			button.onClick.AddListener (delegate {
				AudioManager.PlayForSE(se);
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
