using UnityEngine;

namespace TapjoyUnity.Internal
{
	/// <summary>
	/// Tapjoy Unity Initialization
	/// </summary>
	public sealed class TapjoyUnityInit : MonoBehaviour
	{
		/// <summary>
		/// Runs in Awake so the Android binding is installed before other components' Start.
		/// </summary>
		void Awake () 
		{
			// AndroidのInstall処理を登録しました
			ApiBindingAndroid.Install ();
		}
	}
}
