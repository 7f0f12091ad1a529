// Stand-in for TextFx (TextFx.LegacyContent.EffectManager and its animation data, TextFx.TextFxNative): not TextFx; keeps the text and the animation settings callers set, and a played animation calls back on the next frame (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TextFx
{
	public class TextFxNative : MonoBehaviour
	{
		public Font font;
		public TextFxAnimationManager AnimationManager = new TextFxAnimationManager();

		public void SetFont(Font font) => this.font = font;
	}

	[Serializable]
	public class TextFxAnimationManager
	{
		public void PlayAnimation(Action animationCompleteCallback = null) => LegacyContent.EffectManager.AfterFrame(animationCompleteCallback);
	}
}

namespace TextFx.LegacyContent
{
	public class EffectManager : MonoBehaviour
	{
		public string text = "";
		public List<LetterAnimation> animations = new List<LetterAnimation>();

		public string Text => text;

		public void SetText(string new_text, bool force_all_letters_setup = false) => text = new_text ?? "";

		// Animations and actions are made on first use, as the prefab that held them is not there.
		public LetterAnimation GetAnimation(int index)
		{
			while (animations.Count <= index) {
				animations.Add(new LetterAnimation());
			}
			return animations[index];
		}

		public void PlayAnimation(Action animation_callback = null) => AfterFrame(animation_callback);

		internal static void AfterFrame(Action callback)
		{
			if (callback != null) {
				Engine.Post(callback);
			}
		}
	}

	[Serializable]
	public class LetterAnimation
	{
		public List<LetterAction> actions = new List<LetterAction>();

		public LetterAction GetAction(int index)
		{
			while (actions.Count <= index) {
				actions.Add(new LetterAction());
			}
			return actions[index];
		}
	}

	[Serializable]
	public class LetterAction
	{
		public ActionVector3Progression m_end_pos = new ActionVector3Progression();
	}

	[Serializable]
	public class ActionVector3Progression
	{
		public Vector3[] Values = new Vector3[1];
	}
}
