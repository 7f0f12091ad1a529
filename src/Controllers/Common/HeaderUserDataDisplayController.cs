/*
 * Redraws the header's player status once per second from UserDataManager. It shows the level,
 * progress toward the next level, the quest point gauge and count, the date point hearts, and
 * countdowns to the next quest point and date point recovery. StartDisplay starts a coroutine that
 * loops without end and rewrites every field on each pass. Each countdown text is hidden while no
 * recovery time is defined.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Date;

namespace Selririx.Moefan.Controllers.Common {
	
	/// <summary>
	/// ヘッダーユーザーデータ表示を担当するコンポーネント
	/// </summary>
	public class HeaderUserDataDisplayController : SelririxMonoBehaviour {
		/// <summary>
		/// レベル表示用のテキスト
		/// </summary>
		[SerializeField] private Text levelText;

		/// <summary>
		/// 経験値ゲージの増減を担当するスクリプトへの参照
		/// </summary>
		[SerializeField] private Slider expGauge;

		/// <summary>
		/// クエストポイントゲージの増減を担当するスクリプトへの参照
		/// </summary>
		[SerializeField] private Slider questPointGauge;

		/// <summary>
		/// クエストポイント表示用のテキスト
		/// </summary>
		[SerializeField] private Text questPointText;

		/// <summary>
		/// クエストポイントの回復時間を表示する場所
		/// </summary>
		[SerializeField] private Text questPointRecoverTimeText;

		/// <summary>
		/// デートポイント(ハート)の増減を担当するスクリプトへの参照
		/// </summary>
		[SerializeField] private DatePointHeartsController datePointHeartsController;

		/// <summary>
		/// デートポイントの回復時間を表示する場所
		/// </summary>
		[SerializeField] private Text datePointRecoverTimeText;
		
		/// <summary>
		/// スレッドが絡む待ちのロックオブジェクト
		/// </summary>
		private object lockObject = new object();


		/// <summary>
		/// 魔王情報領域の描画を開始する
		/// </summary>
		public void StartDisplay() {
			// Each call starts its own loop.
			StartCoroutine(StartDisplayCoroutine());
		}

		/// <summary>
		/// 魔王情報領域の描画を開始するコルーチン
		/// </summary>
		private IEnumerator StartDisplayCoroutine() {
			while (true) {
				// Each redraw runs while holding lockObject, so other code that locks the same
				// object waits for it.
				lock (lockObject) {
					UpdateDisplay();
				}
				// The one-second wait is what makes the countdowns tick down.
				yield return new WaitForSeconds(1.0f);
			}
		}

		/// <summary>
		/// 魔王情報領域を更新する
		/// </summary>
		private void UpdateDisplay() {
			User user = UserDataManager.Instance.CurrentUser;

			// Pads the level to three characters, so level 5 shows as "  5".
			levelText.text = string.Format("{0,3}", user.currentLevel.level);

			expGauge.maxValue = 1.0f;
			expGauge.minValue = 0.0f;
			// The gauge stays full when NextLevel holds no level.
			expGauge.value = 1.0f; // maxレベルのときは固定
			user.NextLevel.Each(l => {
				// Progress within the current level. Example: level start 100, next level 300,
				// user 150 gives (150-100)/(300-100) = 0.25.
				expGauge.value = (float)((double)(user.exp - user.currentLevel.exp) / (double)(l.exp - user.currentLevel.exp));
			});

			questPointGauge.maxValue = (float)user.currentLevel.maxQuestPoint;
			questPointGauge.minValue = 0;
			questPointGauge.value = (float)user.questPoint;

			// DisplayableStaminaMax is shown over the level's maxQuestPoint, each padded to width
			// 3.
			questPointText.text = string.Format("{0,3}/{1,3}", user.DisplayableStaminaMax, user.currentLevel.maxQuestPoint);
			var seconds = UserDataManager.Instance.NextQuestPointRecoverySeconds;
			if (seconds.IsDefined()) {
				questPointRecoverTimeText.enabled = true;
				var span = System.TimeSpan.FromSeconds(seconds.Get());
				// Shows only the minutes and seconds parts; 754 seconds shows as 12:34.
				questPointRecoverTimeText.text = string.Format("{0:D2}:{1:D2}", span.Minutes, span.Seconds);
			} else {
				questPointRecoverTimeText.enabled = false;
			}

			// The heart display gets the raw date point value.
			datePointHeartsController.SetDatePoints(user.datePoint);
			var nextDatePointRecoverySeconds = UserDataManager.Instance.NextDatePointRecoverySeconds;
			if (nextDatePointRecoverySeconds.IsDefined()) {
				datePointRecoverTimeText.enabled = true;
				var span = System.TimeSpan.FromSeconds(nextDatePointRecoverySeconds.Get());
				// Shows hours, minutes and seconds; 3725 seconds shows as 01:02:05.
				datePointRecoverTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);
			} else {
				datePointRecoverTimeText.enabled = false;
			}
		}
	}
}
