/*
 * Runs the second home-screen tutorial. The emote character's player object is hidden and talk 01
 * plays, then the option button is highlighted by an overlay whose camera sits one depth below the
 * story player camera. Talk 02 plays, StartUnmarkMenu closes that overlay, talk 03 plays, and a
 * limited tap on the gacha button without a black board follows. Closing that last tap sets the
 * status to Gacha1. menuLimitedTapOverlayController carries the option overlay from its setup to
 * StartUnmarkMenu.
 */
using UnityEngine;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Home;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UniRx;

namespace Selririx.Moefan.Controllers.Tutorial.Home2
{
	///
	///  メインUIチュートリアル
	/// 
	public class TutorialHome2Controller : TutorialSimpleController
	{
		// ストーリー再生コントローラー
		StoryPlayerController storyPlayerController;

		HomeStageController homeStageController;

		// メニューオーバーレイ
		LimitedTapOverlayController menuLimitedTapOverlayController;

		/// <summary>
		/// チュートリアル開始
		/// </summary>
		public void StartTutorial (HomeStageController homeStageController)
		{
			this.homeStageController = homeStageController;
			this.homeStageController.emoteCharacterPanelController.player.gameObject.SetActive (false);
			
			// 吹き出し1
			Observable.FromCoroutine(() => this.StartTalk ("Home2/tutorial_home2_01", true))
			// オプションボタンを光らせて吹き出し
			.SelectMany(this.StartOverlay(
				container.OptionGameObject,
				container.OptionButton, 
				c => {
					// カメラのデプス
					c.SetCameraDepth(this.storyPlayerCameraDepth - 1);
					// 限定タップオーバーレイコントローラーを保持しておく
					this.menuLimitedTapOverlayController = c;
					// 矢印表示位置を上に
					this.menuLimitedTapOverlayController.ShowArrowPosition = ArrowPosition.Top;
				}
			))
			// 吹き出し2
			.SelectMany(this.StartTalk ("Home2/tutorial_home2_02", true))
			// 光らせるのを元に戻す
			.SelectMany(this.StartUnmarkMenu())
			// 吹き出し3
			.SelectMany(this.StartTalk ("Home2/tutorial_home2_03", false))
			// ガチャボタンを光らせないと操作できない状態にして吹き出し
			.SelectMany(this.StartLimitedTap(
				container.GachaGameObject,
				container.GachaButton, 
				c => {
					Debug.Log("!!!");
					c.ShowBlackBoard = false;
					// 矢印表示位置を上に
					c.ShowArrowPosition = ArrowPosition.Top;
					// ガチャチュートリアルへ移行
					c.onClose += () => {
						// ユーザーのチュートリアル状態更新
						UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.Gacha1);
					};
				}
			))
			.Subscribe () 
			.AddTo (this);
		}

		/// <summary>
		/// Needs menuLimitedTapOverlayController, which only the option overlay setup assigns, so
		/// this step must run after that one.
		/// </summary>
		IEnumerator StartUnmarkMenu() {
			menuLimitedTapOverlayController.Close ();
			yield return null;
		}
	}
}
