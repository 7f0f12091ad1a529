/*
 * Drives a talk balloon that shows a speaker name and a series of text pages. DisplayOn stores the
 * pages and shows the first one, fading the balloon in first if it is hidden. Each click on
 * readButton advances one page; reading past the last page ends reading and runs the stored
 * callback. With autoClose, a coroutine waits a fixed time and then waits further while voice
 * audio plays. After that it fades the balloon out and finishes reading.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Common
{
	public class TalkBalloonController : SelririxMonoBehaviour 
	{
		public BasicTweenPlayer panelAnimationPlayer;
		public BasicTweenPlayer namePanelAnimationPlayer;
		public BasicTweenPlayer nameAnimationPlayer;
		public BasicTweenPlayer textAnimationPlayer;

		public UnityEngine.UI.Text tellerName;
		public UnityEngine.UI.Text talk;

		public UnityEngine.UI.Button readButton;

		public bool autoClose = true;
		/// <summary>
		/// Base wait before auto-close. WaitSpeaking then adds displayAddSeconds steps for as long
		/// as voice audio is playing.
		/// </summary>
		public float displaySeconds = 3.0f;
		private float displayAddSeconds = 1.0f;

		private bool display;
		private string[] talks;
		/// <summary>
		/// Index of the next page to show; it runs from 0 up to talks.Length.
		/// </summary>
		private int index;
		private System.Action callback;
		/// <summary>
		/// True between DisplayOn applying its pages and ReadFinish. While it is false, reads do
		/// nothing and the tap sound is not played.
		/// </summary>
		private bool reading;

		private Quaternion defaultPanelRotation;

		void Awake()
		{
			// Captures the starting rotation so FlipPanelHorizontally can reset to it instead of
			// adding rotations together.
			defaultPanelRotation = panelAnimationPlayer.transform.rotation;
		}

		void Start()
		{
			if (readButton != null) {
				readButton.onClick.AddListener (() => {
					this.OnClickedRead ();
				});
			}
		}

		void Update ()
		{

		}

		private void OnClickedRead()
		{
			if(reading){
				Managers.AudioManager.PlayForSE (Managers.SEKey.CommonMessageWindowTap);
			}
			ReadText ();
		}

		private void ReadText()
		{
			lock (talk) {

				if (!reading) {
					return;
				}
				// Example with two pages: DisplayOn shows page 0 and sets index to 1. The first
				// click shows page 1 and sets index to 2. The next click calls ReadFinish.
				if (index >= talks.Length) {
					ReadFinish ();
				} else {
					talk.text = talks [index];
					index++;
				}
			}
		}

		private void ReadFinish()
		{
			reading = false;
			if (callback != null) {
				callback ();
			}
		}
		
		public void SetTalkAlignment(TextAnchor textAnchor)
		{
			lock (talk) {

				talk.alignment = textAnchor;		
			}
		}

		public void DisplayOn(string name, string text, System.Action callback = null)
		{
			DisplayOn (name, new string[]{ text }, callback);
		}

		/// <summary>
		/// When the balloon is hidden, text must hold at least one entry, because text[0] is read.
		/// </summary>
		public void DisplayOn(string name, string[] text, System.Action callback = null)
		{

			lock (talk) {

				if (autoClose) {
					// Cancels any pending auto-close from an earlier call, so the new pages get a
					// full display time.
					StopAllCoroutines ();
				}
				
				System.Action action = () => {

					display = true;

					talks = text;
					index = 0;
					this.callback = callback;
					reading = true;

					if (name == null || name == string.Empty) {
						tellerName.gameObject.SetActive (false);
					} else {
						tellerName.gameObject.SetActive (true);
						tellerName.text = name;
					}
					
					// Shows only the first page. Later pages need readButton clicks, even with
					// autoClose on.
					ReadText ();

					if (autoClose) {
						StartCoroutine (WaitSpeaking (() => {
							DisplayOff(() => {
								ReadFinish();
							});
						}));
					}
				};

				// If already shown, the new pages apply at once. Otherwise both labels are cleared
				// and the pages apply when the text fade-in ends.
				if (display) {
					action ();
				} else {
					tellerName.text = string.Empty;
					talk.text = string.Empty;
					PlayFadeIn (action, text [0]);
				}
			}
		}
		
		public void DisplayOff(System.Action callback = null)
		{
			lock (talk) {

				System.Action action = () => {

					display = false;
					tellerName.text = string.Empty;
					talk.text = string.Empty;

					if (callback != null) {
						callback ();
					}
				};
				
				PlayFadeOut (action);
			}
		}

		public void FlipPanelHorizontally(bool flipped)
		{
			panelAnimationPlayer.transform.rotation = this.defaultPanelRotation;
			
			if (flipped) {
				panelAnimationPlayer.transform.Rotate(Vector3.up * 180.0f);
			}
		}

		/// <summary>
		/// Example: displaySeconds 3 with voice playing until 4.5 seconds. The voice is checked at
		/// 3 and at 4 seconds and is still playing both times. It has stopped at 5 seconds, so the
		/// callback runs at about 5 seconds.
		/// </summary>
		private IEnumerator WaitSpeaking(System.Action callback)
		{
			yield return new WaitForSeconds (displaySeconds);
			while (AudioManager.IsVoicePlaying()) {
				yield return new WaitForSeconds (displayAddSeconds);
			}
			callback ();
		}
			
		private void PlayFadeIn(System.Action callback, string text)
		{
			panelAnimationPlayer.StopCurrent ();
			panelAnimationPlayer.Play ("FadeIn");
			// The name tween players are optional and are skipped when null or inactive.
			if (namePanelAnimationPlayer != null && namePanelAnimationPlayer.gameObject.activeSelf) {
				namePanelAnimationPlayer.StopCurrent ();
				namePanelAnimationPlayer.Play ("FadeIn");
			}
			if (nameAnimationPlayer != null && nameAnimationPlayer.gameObject.activeSelf) {
				nameAnimationPlayer.StopCurrent ();
				nameAnimationPlayer.Play ("FadeIn");
			}
			textAnimationPlayer.StopCurrent ();
			textAnimationPlayer.Play ("FadeIn", callback);
		}

		private void PlayFadeOut(System.Action callback)
		{		
			panelAnimationPlayer.StopCurrent ();
			panelAnimationPlayer.Play ("FadeOut");
			if (namePanelAnimationPlayer != null && namePanelAnimationPlayer.gameObject.activeSelf) {
				namePanelAnimationPlayer.StopCurrent ();
				namePanelAnimationPlayer.Play ("FadeOut");
			}
			if (nameAnimationPlayer != null && nameAnimationPlayer.gameObject.activeSelf) {
				nameAnimationPlayer.StopCurrent ();
				nameAnimationPlayer.Play ("FadeOut");
			}
			textAnimationPlayer.StopCurrent ();
			textAnimationPlayer.Play ("FadeOut", callback);
		}

	}
}
