/*
 * Runs the first home-screen tutorial: it hides the emote character's player object, plays the
 * tutorial_home1_01 talk, and then guides taps on the main quest button and the go-to-main-quest
 * button, where closing the second sets the status to Quest1. The container objects are passed
 * directly rather than through lambdas, so they must exist when StartTutorial builds the chain.
 */
using UnityEngine;
using Selririx.Moefan.Controllers.Home;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UniRx;

namespace Selririx.Moefan.Controllers.Tutorial.Home1
{
	///
	///  メインUIチュートリアル
	/// 
	public class TutorialHome1Controller : TutorialSimpleController
	{
		HomeStageController homeStageController;

		/// <summary>
		/// チュートリアル開始
		/// </summary>
		public void StartTutorial (HomeStageController homeStageController)
		{
			this.homeStageController = homeStageController;
			// Nothing in this class re-enables this object.
			this.homeStageController.emoteCharacterPanelController.player.gameObject.SetActive (false);
			
			// 吹き出し1
			Observable.FromCoroutine(() => this.StartTalk ("Home1/tutorial_home1_01", true))
			// メインクエスト
			.SelectMany(this.StartLimitedTap(
				container.MainQuestGameObject,
				container.MainQuestButton,
				c => {
				// 矢印を表示
				c.ShowArrowPosition = ArrowPosition.Bottom;
				}
			))
			// 次の項目へボタン
			.SelectMany(this.StartLimitedTap(
				container.GoMainQuestGameObject,
				container.GoMainQuestButton,
				c => {
					// 矢印を表示
					c.ShowArrowPosition = ArrowPosition.Top;
					// クエストのチュートリアルへ移行
					c.onClose += () => {
						// ユーザーのチュートリアル状態更新
						UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.Quest1);
					};
				}
			))
			.Subscribe () 
			.AddTo (this);
		}
	}
}
