/*
 * Runs one touch minigame in which taps and swipes on the character fill a love gauge, and the
 * character answers with an emotion, an optional voice and a balloon line. Initialize places the
 * camera and background, shifts the touch areas and empties the gauge. Play then speaks the first
 * entry line and starts accepting touches. DateOsawariTouchController reports each tap or swipe
 * with its area to AddLoveValue, which chooses what to say. Speak plays that line and clears the
 * speaking flag when its balloon ends. The callback given to Play runs only after the gauge is
 * full and the last line has ended.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using UnityEngine;
using UnityEngine.UI;
using OsawariJson = Selririx.Moefan.Services.DateTransactionService.OsawariJson;
using OsawariPosition = Selririx.Moefan.Controllers.Date.DateOsawariTouchController.OsawariPosition;

namespace Selririx.Moefan.Controllers.Date
{
	public class DateOsawariController : SelririxMonoBehaviour
	{
		//おさわり：タップとスワイプで親愛ゲージを満たすと終わる
		public Camera osawariCamera;
		public SpriteRenderer backgroundRenderer;
		public DateOsawariTouchController touchController;
		public TalkBalloonController talkBalloonController;
		public Slider loveGauge;
		/// <summary>
		/// Gauge capacity. Stage splits it into thirds, and reaching it ends the game.
		/// </summary>
		public float maxLoveValue = 10f;

		public float swipeAddLoveValue;
		public float tapAddLoveValue;

		private StoryCharacterController character;
		private OsawariJson osawariJson;
		private Monster monster;
		private Action callback;
		private float loveValue;
		/// <summary>
		/// True from Play until the gauge fills. AddLoveValue drops any touch that arrives outside
		/// that span, including touches made before Play.
		/// </summary>
		private bool playing;
		/// <summary>
		/// True while a balloon is shown. Only the random reactions wait for it; entry lines are
		/// spoken even over a line that is still showing.
		/// </summary>
		private bool speaking;

		// The touch areas move with the character by zoomInMoveY, as the character is shown zoomed in.
		public void Initialize(GameObject character, OsawariJson osawariJson, Monster monster, Sprite backgroundSprite, Vector3 position = default(Vector3), float cameraDepth = 0)
		{
			this.character = character.GetComponent<StoryCharacterController>();
			this.osawariJson = osawariJson;
			this.monster = monster;
			osawariCamera.transform.position = position;
			osawariCamera.depth = cameraDepth;
			backgroundRenderer.sprite = backgroundSprite;

			var touchRect = osawariJson.character.touchRect;
			var moveY = osawariJson.character.position.zoomInMoveY;
			foreach (var rect in new[] { touchRect.all, touchRect.face, touchRect.bust }) {
				// This assignment only compiles if Rect is a reference type, so the rects held
				// inside osawariJson are themselves shifted before the touch areas are sized from
				// them.
				rect.y -= moveY;
			}
			touchController.Initialize(touchRect);
			touchController.onTap = p => AddLoveValue(p, tapAddLoveValue, false);
			touchController.onSwipe = p => AddLoveValue(p, swipeAddLoveValue, true);

			loveValue = 0;
			loveGauge.minValue = 0;
			loveGauge.maxValue = maxLoveValue;
			loveGauge.value = 0;
		}

		// callback runs once the gauge is full and the last entry line has been spoken.
		public void Play(Action callback)
		{
			this.callback = callback;
			playing = true;
			Speak(osawariJson.word.entry.first, null);
		}

		// The gauge has three stages; passing into the next one speaks the next entry line, otherwise
		// a random reaction of the touched area, operation and stage is spoken unless a line is on.
		private void AddLoveValue(OsawariPosition position, float value, bool swipe)
		{
			if (!playing) return;
			// Stage is read before the add, so a stage change can be detected below, and the
			// reaction belongs to the stage in which the touch began.
			int stage = Stage();
			// The value is clamped to the maximum. For example, with a maximum of 10, 9.5 plus 1
			// gives 10, which ends the game.
			loveValue = Mathf.Min(loveValue + value, maxLoveValue);
			loveGauge.value = loveValue;
			var entry = osawariJson.word.entry;
			if (loveValue >= maxLoveValue) {
				playing = false;
				Speak(entry.fourth, callback);
			} else if (Stage() != stage) {
				// If one add jumps straight from stage 0 to stage 2, only the third line is
				// spoken.
				Speak(Stage() == 1 ? entry.second : entry.third, null);
			} else if (!speaking) {
				var reaction = osawariJson.word.reaction;
				var set = position == OsawariPosition.Face ? reaction.face : position == OsawariPosition.Bust ? reaction.bust : reaction.all;
				var stages = swipe ? set.swipe : set.touch;
				var actions = stage == 0 ? stages.first : stage == 1 ? stages.second : stages.third;
				// Random.Range with int arguments excludes its upper bound, so this picks any
				// index of actions.
				Speak(actions[UnityEngine.Random.Range(0, actions.Length)], null);
			}
		}

		private int Stage()
		{
			// Examples with a maximum of 10: 3.4 gives 1.02, which is stage 1; 6.7 gives 2.01,
			// which is stage 2; a full gauge gives 3, which is held to 2.
			return Mathf.Min(2, (int)(loveValue * 3 / maxLoveValue));
		}

		private void Speak(OsawariJson.Action action, Action onEnd)
		{
			// The flag is set before the balloon opens and is cleared in the balloon's end
			// callback before onEnd runs, so onEnd already sees it cleared.
			speaking = true;
			character.PlayEmotion(action.timeLine);
			if (action.voice != null) {
				AudioManager.PlayForVoice(MonsterResourceManager.Instance.ReadVoice(monster.GetImageId(), action.voice));
			}
			talkBalloonController.DisplayOn(monster.name, action.talk, () => {
				speaking = false;
				if (onEnd != null) onEnd();
			});
		}
	}
}
