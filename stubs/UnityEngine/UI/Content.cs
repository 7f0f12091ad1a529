// Stand-in for the parts of a Unity UI scene that the game's objects would carry (a slider's fill, a scroll view's content): not Unity; made on first use as a child placeholder that answers GetComponent<T> by adding T.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	internal static class Content
	{
		internal static RectTransform Child(Component owner, string name)
		{
			var go = new GameObject(name) { prefabPlaceholder = true, fillPath = new HashSet<System.Type>() };
			var rt = go.AddComponent<RectTransform>();
			rt.SetParent(owner.transform, false);
			return rt;
		}
	}
}
