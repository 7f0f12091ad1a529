/*
 * Feeds each curve value into one EmotePlayer variable chosen by actionTarget. The enum's position
 * is used as an index into the player's variableList, so the two orders must match. The value is
 * clamped to that variable's min and max before SetVariable is called with its label.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
	public class EmotePartsCurveTween : AbstractCurveTween
	{
		
		public enum EmoteVariables
		{
			move_UD,
			move_LR,
			head_UD,
			head_LR,
			head_slant,
			body_UD,
			body_LR,
			body_slant,
			face_eye_UD,
			face_eye_LR,
			face_eye_open,
			face_eyebrow,
			face_mouth,
			face_talk,
			face_tears,
			face_cheek,
			act_sp,
			fade_a,
			fade_b,
			fade_c,
			fade_x,
			fade_y,
			fade_z
		}
	

		public EmoteVariables actionTarget;
		
		private EmotePlayer emotePlayer;
		
		
		protected override void InitPlay()
		{
			emotePlayer = target.GetComponent<EmotePlayer>();
		}
		
		
		
		protected override void ApplyAnimation(float curveValue)
		{
			SetVariableValue((int)this.actionTarget, curveValue);
		}

		
		
		private void SetVariableValue(int index, float value) {
			
			List<EmotePlayer.Variable> variableList = emotePlayer.variableList;
			
			EmotePlayer.Variable v = variableList[index];
			if (value > v.maxValue) value = v.maxValue;
			if (value < v.minValue) value = v.minValue;
			emotePlayer.SetVariable(v.label, value, 0, 0);

			
		}
	}
}
