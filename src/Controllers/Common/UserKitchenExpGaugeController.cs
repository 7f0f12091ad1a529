/*
 * Animates the kitchen experience gauge from a before-state to an after-state on top of
 * ExpGaugeController. Initialize computes the experience gained and both fill rates and hands them
 * to the base. It also exposes the current and next kitchen level. Progress updates RestExp during
 * the animation. On each level-up it looks up the new current and next levels through the DAO
 * before notifying the caller. A kitchen already at max level skips the base animation and drains
 * RestExp on a full gauge.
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
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Controllers.Common
{	
	public class UserKitchenExpGaugeController : ExpGaugeController {

		public long GotExp { private set; get; }
		public long RestExp { private set; get; }

		private KitchenLevelDao kitchenLevelDao;
		/// <summary>
		/// Starts as the before-state level and is replaced with the DAO's record on each level-up.
		/// The caller can read it from onLevelUp.
		/// </summary>
		public KitchenLevel CurrentLevel { private set; get; }
		/// <summary>
		/// Empty when no level exists above CurrentLevel.
		/// </summary>
		public Option<KitchenLevel> NextLevel { private set; get; }

		UserKitchen beforeKitchen;
		UserKitchen afterKitchen;
		
		public void Initialize(KitchenLevelDao kitchenLevelDao,UserKitchen beforeKitchen, UserKitchen afterKitchen)
		{
			this.kitchenLevelDao = kitchenLevelDao;
			this.beforeKitchen = beforeKitchen;
			this.afterKitchen = afterKitchen;

			GotExp = this.afterKitchen.exp - this.beforeKitchen.exp;
			RestExp = GotExp;

			CurrentLevel = beforeKitchen.currentLevel;
			NextLevel = beforeKitchen.NextLevel;
		
			float beforeRate = this.CalcRate (this.beforeKitchen);
			float afterRate = this.CalcRate (this.afterKitchen);

			int beforeLevel = this.beforeKitchen.currentLevel.level;
			int afterLevel = this.afterKitchen.currentLevel.level;
			
			// The final flag is true when the after-state kitchen has no next level.
			this.Initialize (beforeRate, afterRate, beforeLevel, afterLevel, !afterKitchen.NextLevel.IsDefined ());
		}

		float CalcRate(UserKitchen kitchen)
		{
			Option<KitchenLevel> optionalNextLevel = kitchen.NextLevel;
			
			if (optionalNextLevel.IsDefined ()) {
				
				KitchenLevel currentLevel = kitchen.currentLevel;
				KitchenLevel nextLevel = optionalNextLevel.Get ();
				
				// Example: level start 0, next level at 50, kitchen exp 20 gives 20/50 = 0.4. It
				// returns 0 when there is no next level.
				return (float)(kitchen.exp - currentLevel.exp) / (float)(nextLevel.exp - currentLevel.exp);
			}
			
			return 0.0f;
		}

		public void Progress(float levelUpSeconds, Action onProgress, Action onLevelUp, Action onFinish)
		{
			// This checks the before-state, so only a kitchen that starts at max level takes the
			// drain path.
			if(!this.beforeKitchen.NextLevel.IsDefined()){
				StartCoroutine(this.ProgressMaxLevel(levelUpSeconds, onProgress, onFinish));
				return;
			}
			
			base.Progress(levelUpSeconds, (float c) => {
				
				this.RestExp = (long)(this.GotExp * c);
				onProgress();
				
			}, (int l) => {
				
				// The level reported by the base must exist in the DAO, because Get is called on
				// the result. The next level is looked up as one above it and may be empty.
				this.CurrentLevel = this.kitchenLevelDao.FindByLevel(l).Get ();
				this.NextLevel = this.kitchenLevelDao.FindByLevel(this.CurrentLevel.level + 1);
				onLevelUp();
				
			}, () => {
				
				onFinish();
				
			});
		}

		
		private IEnumerator ProgressMaxLevel(float levelUpSeconds, Action onProgress, Action onFinish)
		{	
			slider.value = 1.0f;
			
			var totalAddedRate = 0.0f;
			
			while(true){
				
				var addRate = Time.deltaTime / levelUpSeconds;
				totalAddedRate = totalAddedRate + addRate;
				
				// totalAddedRate reaches 1 after about levelUpSeconds of frame time. RestExp is
				// clamped to 0, which ends the loop.
				long totalAddedExp = (long)(this.GotExp * totalAddedRate);
				this.RestExp = this.GotExp - totalAddedExp;
				if(this.RestExp < 0){
					this.RestExp = 0;
				}
				onProgress();

				// Checked after onProgress, so the caller sees the final 0 before onFinish runs.
				if(this.RestExp == 0){
					break;
				}

				yield return new WaitForEndOfFrame();
			}
			
			onFinish();
		}
	}
}
