// Rewritten from its callers: finds the tweens of one group on an object; a null or empty name is the default group.
using System.Collections.Generic;
using System.Linq;
using Selririx.Moefan.Views.Tween.Animation;
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Common
{
	public static class TweenGroup
	{
		public static List<AbstractTween> Find(GameObject holder, string group)
		{
			return holder.GetComponents<AbstractTween>().Where(t => (t.group ?? "") == (group ?? "")).ToList();
		}
	}
}
