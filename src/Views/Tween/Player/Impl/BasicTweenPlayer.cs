// Rewritten from its callers: plays the tweens on its own object by group name, or those of a container applied to this object.
using System;
using System.Linq;
using Selririx.Moefan.Views.Tween.Animation;
using Selririx.Moefan.Views.Tween.Common;

namespace Selririx.Moefan.Views.Tween.Player.Impl
{
	public class BasicTweenPlayer : AbstractTweenPlayer
	{
		/// <summary>
		/// Plays the default group (tweens with no group name).
		/// </summary>
		public void Play(Action callback = null)
		{
			Play((string)null, callback);
		}

		public void Play(string group, Action callback = null)
		{
			PlayTweens(TweenGroup.Find(gameObject, group), callback);
		}

		/// <summary>
		/// Plays every tween of the container, whatever its group, each retargeted to this object.
		/// </summary>
		public void Play(PlayProperty property)
		{
			var tweens = property.AnimationContainer.GetComponents<AbstractTween>().ToList();
			tweens.ForEach(t => t.Target = gameObject);
			PlayTweens(tweens, null);
		}
	}
}
