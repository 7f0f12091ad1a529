/*
 * Manages a story dialogue window: it shows a speaker name and a line of talk, fades the window in
 * and out with tween players, and moves the window to one of three anchor positions. DisplayOn is
 * the main entry point. It replaces the nickname placeholder, shows or hides the name panel, and
 * then either fades the window in or swaps the text directly. The private display flag records
 * whether a fade-in is current. That flag decides which of the two paths DisplayOn takes, and
 * FadeOut clears it again.
 */
using UnityEngine;
using UnityEngine.UI;

using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common.Story
{
	public class StoryTalkPanelController : SelririxMonoBehaviour {

		public BasicTweenPlayer panelAnimationPlayer;
		public BasicTweenPlayer namePanelAnimationPlayer;
		public BasicTweenPlayer nameAnimationPlayer;
		public BasicTweenPlayer textAnimationPlayer;
		public BasicTweenPlayer nextArrowAnimationPlayer;

		public UnityEngine.UI.Text tellerName;
		public UnityEngine.UI.Text talk;
		public GameObject windowObject;
		public GameObject namePanelObject;

		/// <summary>
		/// Scene anchors whose world positions Move copies onto the window; only their positions
		/// are read.
		/// </summary>
		public GameObject positionTop;
		public GameObject positionCenter;
		public GameObject positionBottom;

		public enum PanelPosition
		{
			Top,
			Center,
			Bottom,
		}
		
		/// <summary>
		/// True after FadeIn and false after FadeOut. While it is false, the next DisplayOn fades
		/// in before showing text.
		/// </summary>
		private bool display;
		/// <summary>
		/// The newest text passed to DisplayOn. The fade-in callback reads it when the fade ends,
		/// so a call made during the fade still shows its own text.
		/// </summary>
		private string latestTalk;

	    void Awake()
	    {

		}

		void Start()
		{

		}

		void Update () 
		{

		}

		public void TurnDisplay(bool on)
		{
			windowObject.SetActive (on);
			// When the window turns on, the arrow tween is stopped with looping off, then
			// restarted as a looping "Flash".
			if (on) {
				nextArrowAnimationPlayer.loop = false;
				nextArrowAnimationPlayer.StopCurrent ();
				nextArrowAnimationPlayer.loop = true;
				nextArrowAnimationPlayer.Play ("Flash");
			}
		}

		public void Move(PanelPosition panelPosition)
		{
			Vector3 position;
			switch(panelPosition)
			{
			case PanelPosition.Top:
				position = positionTop.transform.position;
				break;
			case PanelPosition.Center:
				position = positionCenter.transform.position;
				break;
			case PanelPosition.Bottom:
				position = positionBottom.transform.position;
				break;
			default:
				// Reached only for a value outside the three named members, such as an integer
				// cast to PanelPosition.
				throw new System.NotSupportedException ("panelPosition: " + panelPosition);
			}
			windowObject.transform.position = position;
		}
		
		string ReplaceUserNickname(string text)
		{
			string userName = ApplicationSelririxMonoBehaviour<Managers.UserDataManager>.Instance.CurrentUser.GetNickname ();	
			// Replaces every "${name}" occurrence with the current user's nickname; text without
			// the placeholder is returned unchanged.
			return text.Replace ("${name}", userName); 
		}

		public void DisplayOn(string name, string text)
		{

			windowObject.SetActive (true);

			text = ReplaceUserNickname (text);

			// A null or empty name hides the name panel. The activeSelf check below then skips
			// writing the name, and the fade methods skip the name tweens.
			if (name == null || name == string.Empty) {
				namePanelObject.SetActive (false);
			} else {
				namePanelObject.SetActive (true);
			}
			if (namePanelObject.activeSelf) {
				tellerName.text = name;
			}
			latestTalk = text;
			// If the window is hidden, the text is applied only when the fade-in ends. If it is
			// already showing, the text is swapped at once with no animation.
			if (!display) {
				FadeIn (() => {
					talk.text = latestTalk;;
				});
			} else {
				talk.text = text;
			}
		}

		public void FadeIn(System.Action callback)
		{	

			windowObject.SetActive (true);
			display = true;

			panelAnimationPlayer.StopCurrent ();
			panelAnimationPlayer.Play ("FadeIn");

			if (namePanelObject.activeSelf) {
				namePanelAnimationPlayer.StopCurrent ();
				namePanelAnimationPlayer.Play ("FadeIn");
				nameAnimationPlayer.StopCurrent ();
				nameAnimationPlayer.Play ("FadeIn");
			}
			textAnimationPlayer.StopCurrent ();
			// The arrow starts flashing only after the text fade-in completes, and the caller's
			// callback runs after that.
			textAnimationPlayer.Play ("FadeIn", () => {
				nextArrowAnimationPlayer.StopCurrent();
				nextArrowAnimationPlayer.loop = true;
				nextArrowAnimationPlayer.Play("Flash");
				callback();
			});	
		}


		public void FadeOut(System.Action callback)
		{		
			// Keeps the window active so the fade-out tweens can play; FadeOut never deactivates
			// it.
			windowObject.SetActive (true);
			display = false;

			nextArrowAnimationPlayer.loop = false;
			nextArrowAnimationPlayer.StopCurrent ();
			nextArrowAnimationPlayer.Play ("FadeOut");
			panelAnimationPlayer.StopCurrent ();
			panelAnimationPlayer.Play ("FadeOut");

			if (namePanelObject.activeSelf) {
				namePanelAnimationPlayer.StopCurrent ();
				namePanelAnimationPlayer.Play ("FadeOut");
				nameAnimationPlayer.StopCurrent ();
				nameAnimationPlayer.Play ("FadeOut");
			}
			textAnimationPlayer.StopCurrent ();
			// Both texts are cleared only when the text fade-out ends, so the words stay visible
			// while fading.
			textAnimationPlayer.Play ("FadeOut", () => {
				if (namePanelObject.activeSelf) {
					tellerName.text = string.Empty;
				}
				talk.text = string.Empty;
				callback();
			});			
		}



	}
}
