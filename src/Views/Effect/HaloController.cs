using UnityEngine;

using Selririx.Framework;

using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Views.Effect
{
	/// <summary>
	/// Plays the BasicTweenPlayer on the same object once, at Start, using animationContainer.
	/// </summary>
	public class HaloController : SelririxMonoBehaviour
	{
		private BasicTweenPlayer player;
		
		public GameObject animationContainer;
		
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
			// Needs a BasicTweenPlayer on the same object, or Play is called on null.
			player = GetComponent<BasicTweenPlayer>();
			
			var prop = new Tween.Player.AbstractTweenPlayer.PlayProperty();
			prop.AnimationContainer = animationContainer;
			
			player.Play(prop);
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update ()
		{
			
		}
	}
}
