/*
 * Tracks which wave of a battle is current and presents the start of each wave. Intialize sets the
 * counter, or ApplyBattleSession sets it when resuming, and NextWave advances it up to MaxWave.
 * The first-wave and last-wave checks built on that counter decide which start effect Show plays
 * and which BGM PlayBattleBGM picks. The configuration and quest id stored at setup are read only
 * by the BGM lookup. Show is a coroutine that keeps yielding until its effect's wait has passed.
 */
using UnityEngine;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using TextFx.LegacyContent;
using Selririx.Moefan.Views.Battle;

namespace Selririx.Moefan.Controllers.Battle
{
	public class BattleWaveController : SelririxMonoBehaviour
	{
		//--------------------------------------------------------------------
		#region Public Field

		/// <summary>
        /// 現在のウェーブ数
        /// </summary>
		public int CurrentWave { get; private set; }

		/// <summary>
        /// 最大ウェーブ数
        /// </summary>
		public int MaxWave { get; private set; }

		/// <summary>
        /// 特殊エリアバトル
        /// </summary>
		public bool IsSpecialArea { get; private set; }

        //ゲーム開始エフェクト
		public GameObject gameStartTextFx;

        //アウェーゲームエフェクト
        public GameObject waveStartTextFx;

        //ボスバトル開始エフェクト
        public GameObject bossWarningFx;

		//三国無双
		private Configuration configuration;

		/// <summary>
		/// An override's questId must equal this value for that override's BGM to be used.
		/// </summary>
		private long questId;

        /// <summary>
        /// When false, the last wave gets the ordinary first-wave or wave-start effect instead of
        /// the boss effect.
        /// </summary>
        private bool useBossEncounterEffect;

		//--------------------------------------------------------------------
        #endregion Public Field
		//--------------------------------------------------------------------

		//--------------------------------------------------------------------
		#region MonoBehaviour

		void Start()
        {

        }
		#endregion MonoBehaviour
		//--------------------------------------------------------------------

		//--------------------------------------------------------------------
		#region Public
		//--------------------------------------------------------------------
        public void Intialize(Configuration configuration, long questId, int maxWave, bool isSpecialArea, bool useBossEncounterEffect = true)
        {
            // Waves count from 1, and IsFirstWave relies on this starting value.
            this.CurrentWave = 1;
			this.configuration= configuration;
			this.questId = questId;
            this.MaxWave = maxWave;
            this.IsSpecialArea = isSpecialArea;
            this.useBossEncounterEffect = useBossEncounterEffect;
        }
		public void ApplyBattleSession(BattleSession battleSession)
		{
			// Replaces the counter with the session's wave, for example resuming at wave 2, so
			// Show and PlayBattleBGM treat the battle as being at that wave.
			this.CurrentWave = battleSession.wave;
		}

		/// <summary>
        /// 次のウェーブへ進む
        /// </summary>
        public bool NextWave()
        {
            // Refuses to step past the final wave. With MaxWave 3, a CurrentWave of 3 returns
            // false and stays 3, while a CurrentWave of 2 becomes 3 and returns true.
            if (MaxWave <= CurrentWave)
            {
                return false;//ウェーブ
            }

            CurrentWave++;

            return true;
        }

		public bool IsFirstWave()
        {
            return CurrentWave == 1;
        }

        public bool IsLastWave()
        {
            return MaxWave == CurrentWave;
        }

        public void MarkEnd()
        {
            this.gameObject.SetActive(false);
        }
        #endregion Public
        //--------------------------------------------------------------------
        #region Public Runtime
        /// <summary>
        /// 開始ウェーブ
        /// </summary>
        public IEnumerator Show()
        {
            // The boss check comes first, so a one-wave battle (MaxWave 1) shows the boss effect
            // rather than the start effect unless the boss effect is turned off.
            if (this.IsLastWave() && useBossEncounterEffect)
            {
                //ボスエフェ
                bossWarningFx.SetActive(true);
                // Steps the boss coroutine by hand and yields each of its values again, so this
                // coroutine lasts as long as the boss effect before hiding it.
                var iter = bossWarningFx.GetComponent<BossBattleController>().DoEncountEffect();
                while (iter.MoveNext())
                {
                    yield return iter.Current;
                }
                bossWarningFx.SetActive(false);
            }
            else if (this.IsFirstWave())
            {
                //ゲーム開始エフェ
                var fx = (GameObject)GameObject.Instantiate(gameStartTextFx);
                var effectManagers = fx.GetComponentsInChildren<EffectManager>();
				foreach(var em in effectManagers)
				{
					// Only text objects that already start with "BATTLE" are rewritten, for
					// example to "BATTLE1/3" when MaxWave is 3.
					if(em.Text.StartsWith ("BATTLE"))
					{
						em.SetText(string.Format("BATTLE{0}/{1}",CurrentWave,MaxWave),false);
					}
				}
               
                var second = fx.GetComponent<EffectSecond>().effectSecond;
                // Resumes one second before the effect's length runs out, for example after 2
                // seconds when effectSecond is 3.
                yield return new WaitForSeconds(second - 1);


            }
            else
            {
                //アウェーエフェ
                GameObject fx = (GameObject)GameObject.Instantiate(waveStartTextFx);
				EffectManager effectManager = fx.GetComponentInChildren<EffectManager>();
				// Only the first EffectManager found among the children gets the wave text here.
				effectManager.SetText(string.Format("BATTLE{0}/{1}",CurrentWave,MaxWave),false);
                var second = fx.GetComponent<EffectSecond>().effectSecond;
                // Waits half the effect's length, for example 2 seconds when effectSecond is 4.
                yield return new WaitForSeconds(second / 2);
            }
        }

        /// <summary>
        /// バトルBGM再生
        /// </summary>
        public void PlayBattleBGM()
        {
            //ここから三国無双
			bool isBossBattle = this.IsLastWave();
			Configuration.BGMOverride bgmOverride = null;
			// With no override list, the lookup is skipped and the standard BGM plays.
			if(configuration.bgmOverrides != null)
			{
				//三国無双に該当するものがあるか
				bgmOverride = configuration.bgmOverrides.Find((b)=>{
					// An override matches only when its quest id equals this battle's and its boss
					// or mob kind agrees with whether this is the last wave. The first match found
					// is used.
					if(isBossBattle)
					{
						return b.IsBossBattle() && b.questId == this.questId;
					}
					else
					{
						return b.IsMobBattle() && b.questId == this.questId;
					}
				});

			}
			//三国無双差し替えBGMあり
			if(bgmOverride != null)
			{
				AudioManager.PlayForBGMByBGMOverride(bgmOverride);
			}
			else
			{
				//ここから通常バトルBGM
	            if (!isBossBattle && this.IsSpecialArea == false)
	            {
	                AudioManager.PlayForBGMByBGMKey(BGMKey.BattleMob1);
	            }
	            else if (!isBossBattle && this.IsSpecialArea)
	            {
	                AudioManager.PlayForBGMByBGMKey(BGMKey.BattleMob2);
	            }
	            else if (isBossBattle && this.IsSpecialArea == false)
	            {
	                AudioManager.PlayForBGMByBGMKey(BGMKey.BattleBoss1);
	            }
	            else if (isBossBattle && this.IsSpecialArea)
	            {
	                AudioManager.PlayForBGMByBGMKey(BGMKey.BattleBoss2);
	            }
			}
        }

		public IEnumerator Appear()
		{
			// Waits a single frame and does nothing else.
			yield return null;
		}

		public IEnumerator Disappear()
		{
			yield return null;
		}
		#endregion Public Runtime
		//--------------------------------------------------------------------
	}//endclass
}
