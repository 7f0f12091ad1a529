/*
 * Guides the user from the gacha result to the monster list. It plays a Gacha1Result/Explain1
 * talk, shows an overlay on the menu button without a black board, switches to the Gacha menu
 * layout, and then runs limited taps on the Monsters button and the MonsterList button. The last
 * step reports the GachaDrawEnded KPI event and sets the status to MonsterList1, the same status
 * IsTutorial tests.
 */
using UnityEngine;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data.Dao;
using UniRx;

namespace Selririx.Moefan.Controllers.Tutorial.Gacha1Result
{
	///
	///  ガチャ結果チュートリアルコントローラー
	/// 
	public class TutorialGachaResultController : TutorialSimpleController
	{
		// メニュー表示オーバーレイ
		public GameObject showMenuOverlay;
		/// <summary>
		/// Kept from the overlay setup so that the next limited tap step can close it.
		/// </summary>
		LimitedTapOverlayController showMenuOverlayController;

		/// <summary>
		/// チュートリアル中か
		/// </summary>
		/// <returns><c>true</c> if this instance is tutorial; otherwise, <c>false</c>.</returns>
		public bool IsTutorial ()
		{
			if (UserDataManager.Instance.CurrentUser.tutorialStatus == User.TutorialStatus.MonsterList1) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// 说明教程
		/// </summary>
		public void StartExplainTutorial()
		{
			string prefix = "Gacha1Result";

			Observable.FromCoroutine(() => this.StartTalk("{0}/Explain1".Formats(prefix), true, null, null, false))
			.SelectMany(this.StartOverlay(
				this.showMenuOverlay, 
				this.showMenuOverlay.GetComponent<UnityEngine.UI.Button>(), 
				c => {
					// ブラックボードを表示しない
					c.ShowBlackBoard = false;
					// カメラのデプス
					c.SetCameraDepth(this.limitedTapCameraDepth);
					// 限定タップオーバーレイコントローラーを保持しておく
					this.showMenuOverlayController = c;
				}
			))
			.SelectMany(this.ShowMenu())
			.SelectMany(this.StartLimitedTapLazily(
				() => this.container.MonstersGameObject, 
				() => this.container.MonstersButton, 
				c => {
					// The menu overlay from the first step is closed here, while the Monsters tap
					// is being set up.
					this.showMenuOverlayController.Close();
					// 矢印表示位置を上に
					c.ShowArrowPosition = ArrowPosition.Top;
				}
			))
			.SelectMany(this.StartLimitedTapLazily(
				() => this.container.MonsterListGameObject, 
				() => this.container.MonsterListButton, 
				c => {
					// 矢印表示位置を上に
					c.ShowArrowPosition = ArrowPosition.Top;
				}
			))
			.SelectMany(this.FinishTutorial())
			.Subscribe() 
			.AddTo(this);
		}

		/// <summary>
		/// メニュー表示
		/// </summary>
		/// <returns>The menu.</returns>
		IEnumerator ShowMenu()
		{
			GlobalMenuManager.Instance.ShowLayout(GlobalMenuManager.Layout.Gacha);
			// Gives the menu layout one second before the next tap step begins.
			yield return new WaitForSeconds (1.0f);
		}

		/// <summary>
		/// チュートリアル終了
		/// </summary>
		/// <returns>The tutorial.</returns>
		IEnumerator FinishTutorial() {
			// KPIレポート送信
			TutorialReportStatusDao tutorialReportStatusDao = new TutorialReportStatusDao();
			// The KPI event is sent only when MarkStatus returns true; the status update below
			// runs either way.
			if(tutorialReportStatusDao.MarkStatus(TutorialReportStatus.ReportStatus.GachaDrawEnded)) {
				KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.GachaDrawEnded.ToString());
			}
			// ユーザーのチュートリアル状態更新
			UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.MonsterList1);
			yield return null;
		}
	}
}
