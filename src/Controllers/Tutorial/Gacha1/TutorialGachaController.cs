/*
 * Drives two gacha tutorial steps as UniRx chains of coroutines from TutorialSimpleController,
 * each step starting when the previous one completes. StartExplainTutorial plays the
 * Gacha1/Explain1 talk. Its ShowMagicStone command creates the magic stone under the main canvas,
 * plus an overlay whose close sets the status to MonsterSelect1 and loads TutorialMonsterSelect1;
 * after the talk, the stone is removed and the finish callback runs. StartGachaExecTutorial locks
 * swiping, guides taps on the first panel's left execute button and then on the popup button found
 * by tag, and sets the status to Gacha1. The magic stone, its overlay controller and the popup
 * button are fields handed between the chain's steps.
 */
using UnityEngine;
using System.Collections;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Gacha;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine.UI;
using UniRx;

namespace Selririx.Moefan.Controllers.Tutorial.Gacha1
{
	///
	///  ガチャチュートリアル コントローラー
	/// 
	public class TutorialGachaController : TutorialSimpleController
	{
		public Canvas mainUICanvas;
		public GameObject magicStonePrefab;
		public GameObject retryBannerPrefab;

		// マジックストーン
		GameObject magicStoneObject;
		LimitedTapOverlayController magicStoneOverlayController;

		// ガチャやり直し
		GameObject retryBannerObject;
		LimitedTapOverlayController retryBannerOverlayController;

		// 必殺スタート開始ボタン
		GameObject popupWindowButton1Object;

		// 説明チュートリアル終了コールバック
		System.Action onFinishExplainTutorial;

		/// <summary>
		/// チュートリアル中か
		/// </summary>
		/// <returns><c>true</c>, if tutorial was ised, <c>false</c> otherwise.</returns>
		public bool IsTutorial ()
		{
			var currentUser = UserDataManager.Instance.CurrentUser;
			// ユーザーの進行ステータスが [ガチャ チュートリアル1] なら
			if (currentUser.tutorialStatus == User.TutorialStatus.Gacha1) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// 説明チュートリアル終了状態
		/// </summary>
		/// <value><c>true</c> if is finish explain tutorial; otherwise, <c>false</c>.</value>
		public bool IsFinishExplainTutorial { get; private set; }

		/// <summary>
		/// 説明チュートリアル
		/// </summary>
		public void StartExplainTutorial(System.Action onFinish = null)
		{
			// コールバック
			this.onFinishExplainTutorial = onFinish;

			string prefix = "Gacha1";

			// 初期化
			this.InitExplainTutorial ();

			// Calling HideMagicStone() and FinishExplainTutorial() below only creates their
			// iterators; their bodies run, in that order, after the talk completes.
			Observable.FromCoroutine(() => this.StartTalk("{0}/Explain1".Formats(prefix), true, command => {
				// Only the command tagged ShowMagicStone acts; other commands are ignored.
				if (command.tag == "ShowMagicStone") {
					this.StartCoroutine(this.ShowMagicStone ());
					// StartCoroutine runs ShowMagicStone up to its first yield, so
					// magicStoneObject is already set when StartOverlay reads it through the
					// lambda.
					this.StartCoroutine(this.StartOverlay (
						() => magicStoneObject,  c => {
							// デプス設定
							c.SetCameraDepth (this.globalMenuCameraDepth);
							// マジックストーンオーバーレイコントローラー生成
							this.magicStoneOverlayController = c;
							// 1クリック時
							c.onClose += () => {
								// チュートリアル状態さ最後まで行ったのでモンスター一覧1へ更新
								UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.MonsterSelect1);
								// チュートリアルゲーム編成1へ
								SceneManager.Instance.Load(SceneNames.TutorialMonsterSelect1);
							};
						}
					));
				}
			}, null, true))
			.SelectMany(this.HideMagicStone())
			.SelectMany(FinishExplainTutorial())
			.Subscribe()
			.AddTo(this);
		}

		/// <summary>
		/// 説明チュートリアル初期化
		/// </summary>
		void InitExplainTutorial () {
			this.IsFinishExplainTutorial = false;
		}

		/// <summary>
		/// マジックストーン表示
		/// </summary>
		/// <returns>The magic stone.</returns>
		IEnumerator ShowMagicStone ()
		{
			magicStoneObject = GameObject.Instantiate (magicStonePrefab);
			this.mainUICanvas.gameObject.AppendChild (magicStoneObject);
			yield return null;
		}

		/// <summary>
		/// ガチャやり直し（現在は使用しない）
		/// </summary>
		/// <returns>The magic stone.</returns>
		IEnumerator ShowRetryBanner ()
		{
			// マジックストーンバナー非表示
			magicStoneOverlayController.Close ();
			Destroy(magicStoneObject);

			retryBannerObject = GameObject.Instantiate (retryBannerPrefab);
			this.mainUICanvas.gameObject.AppendChild (retryBannerObject);
			yield return null;
		}

		/// <summary>
		/// マジックストーン非表示
		/// </summary>
		/// <returns>The magic stone.</returns>
		IEnumerator HideMagicStone ()
		{
			// Needs magicStoneOverlayController, which is set only in the overlay setup of the
			// ShowMagicStone command.
			magicStoneOverlayController.Close ();
			Destroy(magicStoneObject);
			yield return null;
		}

		/// <summary>
		/// 説明チュートリアル終了
		/// </summary>
		/// <returns>The finish explain tutorial.</returns>
		IEnumerator FinishExplainTutorial ()
		{
			if (this.onFinishExplainTutorial != null) {
				this.onFinishExplainTutorial ();
			}
			// Set after the callback, so the callback still sees IsFinishExplainTutorial as false.
			this.IsFinishExplainTutorial = true;
			yield return null;
		}

		/// <summary>
		/// ガチャチュートリアル実行
		/// </summary>
		public void StartGachaExecTutorial(GachaDisplayGroupPanelsController gachaDisplayGroupPanelsController) {
			GachaDisplayGroupPanelController gachaPanel = gachaDisplayGroupPanelsController.GetFirstDisplayGroupPanel();

			// ページスワイプ無効
			gachaDisplayGroupPanelsController.LockSwipe();

			// The popup button targets are passed as lambdas because SetPositiveButton assigns
			// popupWindowButton1Object only later in the same chain.
			Observable.FromCoroutine(this.Init)
			.SelectMany(this.StartLimitedTapLazily(
				() => gachaPanel.execButtonLeft.gameObject,
				() => gachaPanel.execButtonLeft,
				c => {
					// 矢印表示位置を上に
					c.ShowArrowPosition = ArrowPosition.Top;
				}
			))
			.SelectMany(SetPositiveButton())
			.SelectMany(StartLimitedTapLazily(
				() => popupWindowButton1Object.gameObject,
				() => popupWindowButton1Object.GetComponent<Button>(),
				c => {
					// 矢印表示位置を上に
					c.ShowArrowPosition = ArrowPosition.Top;
				}
			))
			.SelectMany(this.ExecGachaTutorial())
			.Subscribe()
			.AddTo(this);
		}

		/// <summary>
		/// はじめるボタンを取得する
		/// </summary>
		/// <returns>The dialog.</returns>
		IEnumerator SetPositiveButton()
		{
			// FindGameObjectWithTag returns null when no object has the tag; the half-second wait
			// follows the lookup, before the tap step starts.
			popupWindowButton1Object = GameObject.FindGameObjectWithTag ("PopupWindowButton1");
			yield return new WaitForSeconds (0.5f);
		}

		/// <summary>
		/// ガチャ実行クリック待ち
		/// </summary>
		/// <returns>The gacha tutorial.</returns>
		IEnumerator ExecGachaTutorial ()
		{
			// チュートリアル状態更新
			UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.Gacha1);
			yield return null;
		}

		/// <summary>
		/// ガチャチュートリアルを終了しチュートリアル進行状態をガチャ結果1にする
		/// </summary>
		public void FinishGachaTutorial ()
		{
			// チュートリアル状態更新
			UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.Gacha1Result);
		}
	}
}
