/*
 * Displays the kitchen's level, its experience text and a gauge, either statically through Render
 * or animated from one UserKitchen state to another through RenderAnimation. The animation is
 * driven by UserKitchenExpGaugeController, whose callbacks update the texts, report each level
 * reached and finish with the final state. A looping sound effect plays while the gauge runs, and
 * the soundPlaing and finished flags keep pause and resume from starting it twice or after the
 * end. Initialize must come before RenderAnimation, which otherwise returns without doing
 * anything.
 */
using UnityEngine;
using Selririx.Framework;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Common;
using System;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Controllers.Kitchen
{
	public class KitchenLevelController : SelririxMonoBehaviour
	{
		public UserKitchenExpGaugeController gaugeController;

		public Text levelText;

		public Slider expGauge;

		public Text expText;

		private KitchenLevelDao kitchenLevelDao;

		/// <summary>
		/// Once this is set, later Initialize calls are ignored and the first DAO is kept.
		/// </summary>
		private bool initialized;

		private bool soundPlaing;

		/// <summary>
		/// This is set when the animation ends, so a later ResumeAnimation does not restart the
		/// looping sound.
		/// </summary>
		private bool finished;

		public void Initialize(KitchenLevelDao kitchenLevelDao)
		{
			if (initialized)
			{
				return;
			}
			this.kitchenLevelDao = kitchenLevelDao;
			initialized = true;
		}

		public void Render(UserKitchen userKitchen)
		{
			SetLevelText(userKitchen.level, !userKitchen.NextLevel.IsDefined());
			SetExpText(userKitchen);

			expGauge.minValue = 0.0f;

			if (userKitchen.nextLevel == null)
			{
				// At max level the gauge range is the experience above the current level's
				// threshold, and the gauge is filled. For example, exp 1200 with a level threshold
				// of 1000 gives max 200 and value 200.
				expGauge.maxValue = userKitchen.exp - userKitchen.currentLevel.exp;
				expGauge.value = expGauge.maxValue;
			}
			else
			{
				// Both values are measured from the current level's threshold. For example,
				// thresholds of 1000 and 1500 with exp 1200 give max 500 and value 200.
				expGauge.maxValue = userKitchen.nextLevel.exp - userKitchen.currentLevel.exp;
				expGauge.value = userKitchen.exp - userKitchen.currentLevel.exp;
			}
		}

		public void RenderAnimation(UserKitchen beforeKitchen, UserKitchen afterKitchen, Action<KitchenLevel> onLevelUp, Action onFinish)
		{
			if (!initialized)
			{
				return;
			}
			finished = false;
			// The count-up sound only starts if the starting state is not already at max level.
			if (beforeKitchen.NextLevel.IsDefined())
			{
				PlaySound();
			}

			gaugeController.Initialize(kitchenLevelDao, beforeKitchen, afterKitchen);
			// The first callback refreshes the experience text as the gauge moves. The second also
			// updates the level text and reports the new level through onLevelUp. The third marks
			// the animation finished, stops the sound, shows the afterKitchen values and calls
			// onFinish.
			gaugeController.Progress(1f,
				() =>
				{
					SetExpText(gaugeController.CurrentRate, gaugeController.CurrentLevel, gaugeController.NextLevel);
				}, () =>
				{
					var kitchenLevel = gaugeController.CurrentLevel;
					SetExpText(gaugeController.CurrentRate, kitchenLevel, gaugeController.NextLevel);
					SetLevelText(kitchenLevel.level, !gaugeController.NextLevel.IsDefined());
					onLevelUp(kitchenLevel);
				}, () =>
				{
					finished = true;
					StopSound();
					SetExpText(afterKitchen);
					SetLevelText(afterKitchen.level, !afterKitchen.NextLevel.IsDefined());
					onFinish();
				});
		}

		private void PlaySound()
		{
			// Both checks guard the sound: soundPlaing stops a second loop from stacking, and
			// finished blocks a restart after the animation has ended.
			if (!soundPlaing && !finished)
			{
				AudioManager.PlayForLoopSE(AudioResourceManager.Instance.ReadSE(SEKey.BattleResultCountUpExp));
				soundPlaing = true;
			}
		}

		private void StopSound()
		{
			if (soundPlaing)
			{
				AudioManager.StopLoopedSE(false);
				soundPlaing = false;
			}
		}

		public void PauseAnimation()
		{
			StopSound();

			gaugeController.Pause();
		}

		public void ResumeAnimation()
		{
			PlaySound();

			gaugeController.Resume();
		}

		/// <summary>
		/// 火熱度テキストを更新
		/// </summary>
		private void SetExpText(UserKitchen userKitchen)
		{
			if (userKitchen.nextLevel == null)
			{
				expText.text = "MAX";
			}
			else
			{
				// This uses the same offsets as the gauge, so thresholds of 1000 and 1500 with exp
				// 1200 display "200/500".
				expText.text = "{0}/{1}".Formats(userKitchen.exp - userKitchen.currentLevel.exp, userKitchen.nextLevel.exp - userKitchen.currentLevel.exp);
			}
		}

		private void SetExpText(float rate, KitchenLevel currentLevel, Option<KitchenLevel> nextLevel)
		{
			if (nextLevel.IsDefined())
			{
				var next = nextLevel.Get();
				long max = next.exp - currentLevel.exp;
				// The progress within the level is max times rate, truncated and never below zero.
				// For example, a span of 500 at rate 0.4 shows "200/500".
				var current = Math.Max((long)(max * rate), 0L);
				expText.text = "{0}/{1}".Formats(current, max);
			}
			else
			{
				expText.text = "MAX";
			}
		}

		private void SetLevelText(int level, bool isMax)
		{
			levelText.text = "{0}".Formats(level);
		}
	}
}
