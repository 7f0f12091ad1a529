using UnityEngine;
using System;

namespace TapjoyUnity
{
	/// <summary>
	/// This class is the sample for offer wall content.
	/// </summary>
	public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks 
	{
		// TapjoyのGetFyberUserId()内処理がAndroid、iOSの両方を含んでいたのでオーバーライドしました。
		// getDevideId()で利用されているのですが、返却用の処理が未実装のため、
		// ここでオーバーライドしました。
		public override string GetFyberUserId() 
		{
			// Returns an empty string on every platform.
			return String.Empty;
		}
	}
}
