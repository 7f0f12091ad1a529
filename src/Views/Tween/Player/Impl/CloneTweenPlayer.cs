// Rewritten from its callers: plays a group on a copy of its object placed beside it, so plays can overlap; each copy is destroyed when its play ends.
using Selririx.Moefan.Views.Tween.Common;
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Player.Impl
{
	public class CloneTweenPlayer : AbstractTweenPlayer
	{
		public void Play(string group)
		{
			var clone = (GameObject)Instantiate(gameObject, transform.parent);
			PlayTweens(TweenGroup.Find(clone, group), () => Destroy(clone));
		}
	}
}
