/*
 * Animates the user experience gauge from a before-state to an after-state on top of
 * ExpGaugeController. Initialize works out the experience gained and each state's fill rate within
 * its level, then passes the rates and levels to the base. Progress forwards to the base animation
 * and reports RestExp as it changes. When the before-state user has no next level, it instead
 * drains RestExp over time on a full gauge.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Common
{	
	public class UserExpGaugeController : ExpGaugeController {

		public long GotExp { private set; get; }
		public long RestExp { private set; get; }

		User beforeUser;
		User currentUser;
		User afterUser;

		public void Initialize(User beforeUser, User afterUser)
		{
			this.beforeUser = beforeUser;
			this.afterUser = afterUser;

			this.currentUser = this.beforeUser;
			// GotExp is the total experience gained; RestExp starts equal to it.
			this.GotExp = this.afterUser.exp - this.currentUser.exp;
			this.RestExp = this.GotExp;

			float beforeRate = this.CalcRate (this.beforeUser);
			float afterRate = this.CalcRate (this.afterUser);

			int beforeLevel = this.beforeUser.currentLevel.level;
			int afterLevel = this.afterUser.currentLevel.level;
			
			// The last argument is true when the after-state user has no next level.
			this.Initialize (beforeRate, afterRate, beforeLevel, afterLevel, !afterUser.NextLevel.IsDefined ());
		}

		float CalcRate(User user)
		{
			Option<UserLevel> optionalNextLevel = user.NextLevel;
			
			if (optionalNextLevel.IsDefined ()) {
				
				UserLevel currentLevel = user.currentLevel;
				UserLevel nextLevel = optionalNextLevel.Get ();
				
				// Example: level start 100, next level at 300, user exp 150 gives
				// (150-100)/(300-100) = 0.25. It returns 0 at the max level.
				return (float)(user.exp - currentLevel.exp) / (float)(nextLevel.exp - currentLevel.exp);
			}

			return 0.0f;
		}

		public void Progress(float levelUpSeconds, Action<long> onProgress, Action<long> onLevelUp, Action onFinish)
		{
			if(!this.beforeUser.NextLevel.IsDefined()){
				StartCoroutine(this.ProgressMaxLevel(levelUpSeconds, onProgress, onFinish));
				return;
			}

			base.Progress(levelUpSeconds, (float c) => {

				// RestExp is GotExp scaled by the value the base reports, truncated to a whole
				// number.
				this.RestExp = (long)(this.GotExp * c);
				onProgress(this.RestExp);
				
			}, (int l) => {
				
				onLevelUp(l);
				
			}, () => {
				
				onFinish();
				
			});
		}

		private IEnumerator ProgressMaxLevel(float levelUpSeconds, Action<long> onProgress, Action onFinish)
		{	
			slider.value = 1.0f;

			var totalAddedRate = 0.0f;

			// Example: GotExp 100, levelUpSeconds 2 and frames of 0.5 seconds give 0.25 per frame.
			// RestExp goes 75, 50, 25, 0, so it finishes on the fourth frame. With GotExp 0, it
			// finishes on the first pass.
			while(true){

				var addRate = Time.deltaTime / levelUpSeconds;
				totalAddedRate = totalAddedRate + addRate;

				long totalAddedExp = (long)(this.GotExp * totalAddedRate);
				this.RestExp = this.GotExp - totalAddedExp;
				if(this.RestExp < 0){
					this.RestExp = 0;
				}
				onProgress(this.RestExp);

				if(this.RestExp == 0){
					break;
				}

				yield return new WaitForEndOfFrame();
			}

			onFinish();
		}
	}
}
