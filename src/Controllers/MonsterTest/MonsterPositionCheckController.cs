/*
 * Runs a test sequence for one monster's date scenes and reports where its touch areas sit. OnPlay
 * builds a fixed list of (monster id, level) entries, and every step that reads a scenario takes
 * the next entry through GetDateScenario, so the steps use up entries in the order they run. The
 * first pass shows a background, a logo and a two-phase transition, then plays the before and
 * after stories with no touch scene. The second pass plays the before story, the touch scene with
 * the tester's Y offsets added, and the after story, then reloads the scene. Control moves through
 * completion callbacks and coroutines, so the order of calls inside each callback decides what
 * plays next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Services;
using Selririx.Moefan.Models.Entities;
using static Selririx.Moefan.Services.DateTransactionService;
using ICSharpCode.SharpZipLib.BZip2;

using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.MonsterTest
{
	public class MonsterPositionCheckController : Selririx.Framework.SelririxMonoBehaviour {

		/// <summary>
		/// Pairs a monster id with a level, which together pick the before, touch and after
		/// scenario resources to read.
		/// </summary>
		private class DateScenario {
			public long monsterId;
			public int level;

			public DateScenario(long monsterId, int level) {
				this.monsterId = monsterId;
				this.level = level;
			}
		}

		public UnityEngine.GameObject storyPlayerPrefab;
		public UnityEngine.GameObject osawariPrefab;
		public UnityEngine.GameObject loveMaxPrefab;
		public UnityEngine.Sprite backgroundSprite;

		public Vector3 storyPlayerPosition;
		public Vector3 osawariPlayerPosition;
		public float storyPlayerCameraDepth;
		public float osawariPlayerCameraDepth;

		public InputField monsterIdText;
		public Button playButton;

		public EMTransition transition;

		public GameObject initialBackgroundContainer;
		public GameObject dateLoadingHeartPrefab;
		public GameObject dateLoadingTextPrefab;

		public InputField positionHeadX;
		public InputField positionHeadW;
		public InputField positionHeadY;
		public InputField positionHeadH;

		public InputField positionBodyX;
		public InputField positionBodyW;
		public InputField positionBodyY;
		public InputField positionBodyH;

		public InputField positionBustX;
		public InputField positionBustW;
		public InputField positionBustY;
		public InputField positionBustH;

		/// <summary>
		/// Receives the tab-separated rectangle text built by SetCurrentForCopy.
		/// </summary>
		public Text copyAndPeast;


		public InputField osawariJsonZoomInMoveYText;

		public InputField osawariJsonZoomUpMoveYText;

		/// <summary>
		/// Shows the zoom-in Y offset after the typed offset has been added to the value read from
		/// the scenario.
		/// </summary>
		public Text osawariJsonZoomInMoveYResultText;

		public Text osawariJsonZoomUpMoveYResultText;

		private GameObject storyPlayerObject;
		private GameObject osawariObject;
		private StoryPlayerController storyPlayerController;
		private DateOsawariController osawariController;

		private Selririx.Moefan.Data.Dao.ConfigurationDao configurationDao;

		public DateSpotLogoController logoController;

		/// <summary>
		/// Filled once by CreateDateScenario and read in order; dateScenarioListIndex points at the
		/// entry the next GetDateScenario call returns.
		/// </summary>
		private List<DateScenario> dateScenarioList = new List<DateScenario>();
		private int dateScenarioListIndex = 0;
		private bool isFirst = true; // 初回かどうかのフラグ(魔界編初回はタイトルとか表示するので、ロゴ表示とかタイトルシーン再生とか再生できるようにするため)
		/// <summary>
		/// Set to true by CreateDateScenario, and required before PlayOsawariAfterScenario will
		/// start a second pass.
		/// </summary>
		private bool hasLevelUpScenario = false;
		/// <summary>
		/// The deserialized touch-scene data with the tester's Y offsets already added, handed to
		/// the touch controller.
		/// </summary>
		OsawariJson osawariJson;

		/// <summary>
		/// Created on the first pass only and destroyed when the loading overlay appears in
		/// PlayScenarioFromTransition.
		/// </summary>
		private GameObject initialBackgroundObj;


		void Start() {
			// Must exist before GoToOsawari runs, since that step loads the configuration through
			// it.
			configurationDao = new Selririx.Moefan.Data.Dao.ConfigurationDao();
		}

		private long GetMonsterId() {
			// long.Parse throws a FormatException on empty or non-numeric input and an
			// OverflowException outside the long range, so a bad id stops OnPlay before any scene
			// is created.
			return long.Parse(monsterIdText.text);
		}

		public void OnPlay() {

			// Hides the id field and button, so the entered id cannot change while
			// CreateDateScenario reads it.
			this.monsterIdText.gameObject.SetActive(false);
			this.playButton.gameObject.SetActive(false);

			// 魔界編シナリオなので、その数分のシナリオ数を数える
			this.CreateDateScenario();

			// Set before the first step so that PlayOsawariBeforeStory takes the logo and
			// transition branch.
			isFirst = true;

			// 再生
			this.PlayOsawariBeforeStory();
		}

		private void PlayOsawariBeforeStory() {

			// ストーリープレイヤー作成
			this.CreateStoryPlayer();

			// ストーリー再生
			DateScenario dateScenario = this.GetDateScenario();
			// Takes the next list entry; on the first pass this is entry 0 (level 0), and on the
			// second it is entry 2 (level 3).
			var storyJson = Selririx.Moefan.Managers.MonsterResourceManager.Instance.ReadDateOsawariBeforeScenario(dateScenario.monsterId , dateScenario.level);
			var story = JsonFx.Json.JsonReader.Deserialize<Story>(storyJson.ToString());
			storyPlayerController.Initialize(story, storyPlayerPosition, storyPlayerCameraDepth);
			storyPlayerController.SetBackgroundArea (1L, "boss");
			storyPlayerController.SetBGMKey(Selririx.Moefan.Managers.BGMKey.Date);
			storyPlayerController.SetDisplay(true, false);

			// 1回目は画面をホワイトアウトしてから再生し始める
			// ロゴとかを表示したかったから
			if (isFirst) {
				// A background is instantiated into the container so the logo has something behind
				// it; it is removed later in PlayScenarioFromTransition.
				var prefab = Selririx.Moefan.Managers.QuestResourceManager.Instance.ReadAreaBackground (1L, "normal");
				initialBackgroundObj = Instantiate<GameObject>(prefab);
				this.initialBackgroundContainer.AppendChild (initialBackgroundObj);

				// 暫定で魔界名とかは固定でそれっぽく
				this.logoController.Initialize ("仮魔界", "仮の説明");

				Selririx.Moefan.Managers.GlobalMenuManager.Instance.FadeIn (1.0f, () => {
					this.logoController.Render (() => {
						Debug.Log("logo render ...");
						this.OnLogoRendered();
					});
				});
			} else {
				Selririx.Moefan.Managers.GlobalMenuManager.Instance.FadeIn (1.0f, () => {
					this.PlayOsawariBeforeStoryEnterOsawari ();
				});
			}
		}

		/// <summary>
		/// Hides the logo and plays the transition with flip false; the one listener added here
		/// fires on both transition plays, and OnTransitionAction tells them apart by flip.
		/// </summary>
		private void OnLogoRendered() {
			Debug.Log ("logo render completed...");
			this.logoController.gameObject.SetActive (false);

			this.transition.flip = false;
            this.transition.onTransitionComplete.AddListener (() => {
                Debug.Log ("transition completed...");
            	this.OnTransitionAction();
			});
			this.transition.Play();
		}

		/// <summary>
		/// With flip still false this is the first completion, which starts the loading overlay.
		/// PlayScenarioFromTransition sets flip to true and plays again, so the second completion
		/// enters the story.
		/// </summary>
		private void OnTransitionAction() {
			if (!this.transition.flip) {
				Debug.Log ("transition completed 1...");
				StartCoroutine (this.PlayScenarioFromTransition());
			} else {
				Debug.Log ("transition completed 2...");
				this.PlayOsawariBeforeStoryEnterOsawari ();
			}
		}

		/// <summary>
		/// Swaps the first-pass background for the loading heart and text, keeps them up for 4
		/// seconds, then plays the transition again with a flipped curve.
		/// </summary>
		private IEnumerator PlayScenarioFromTransition() {

			Destroy(this.initialBackgroundObj);
			this.gameObject.AppendChild( Instantiate<GameObject>(dateLoadingHeartPrefab) );
			this.gameObject.AppendChild( Instantiate<GameObject>(dateLoadingTextPrefab) );

			yield return new WaitForSeconds(4);

			this.transition.flip = true;
			this.transition.FlipAnimationCurve();
			this.transition.Play();
		}

		private void PlayOsawariBeforeStoryEnterOsawari() {

			// ストーリーキャラ表示
			// ここキャラが出現するのは仕様。ストーリーの背景を維持したままお触りだと不都合
			storyPlayerController.CharactersFadeIn (() => {

				// 話しかけるシナリオ再生
				storyPlayerController.Play(() => {

					// On the first pass the touch scene is skipped and the after story follows at
					// once. Later passes fade the UI, restore the story layout and enter the touch
					// scene.
					if (this.isFirst) {
						this.PlayOsawariAfterStory();
					} else {

						storyPlayerController.FadeOutUI (() => {

							// ストーリー配置を最初の状態に戻す
							storyPlayerController.SetDisplay(true, true);

							// お触り開始
							this.GoToOsawari();

						});
					}

				});
			});
		}

		private void PlayOsawariAfterStory() {

			// On the first pass the existing story player is reused through ResetStory. Later
			// passes rebuild it, because the touch scene has replaced the earlier display.
			if (isFirst) {
				// 1回目はレベルが1になるので再構成はしない（Storyだと落ちるので。。^^;)
			} else {
				this.CreateStoryPlayer();
			}

			// First pass: entry 1 (level 0). Second pass: the touch scene has already taken entry
			// 3, so this is entry 4 (level 3), and the index then stays clamped at 4.
			DateScenario dateScenario = this.GetDateScenario();
			var storyJson = Selririx.Moefan.Managers.MonsterResourceManager.Instance.ReadDateOsawariAfterScenario(dateScenario.monsterId , dateScenario.level);
			var story = JsonFx.Json.JsonReader.Deserialize<Story>(storyJson.ToString());
			storyPlayerController.SetBGMKey(Selririx.Moefan.Managers.BGMKey.Date);

			// 1回目は再利用する
			if (isFirst) {

				storyPlayerController.ResetStory(story);
				this.PlayOsawariAfterScenario();

			} else {

				// 独立

				// ストーリー初期化
				storyPlayerController.Initialize(story, storyPlayerPosition, storyPlayerCameraDepth);
				storyPlayerController.SetBackgroundArea (1L, "boss");

				Selririx.Moefan.Managers.GlobalMenuManager.Instance.FadeIn (1.0f, () => {
					// 再生
					this.PlayOsawariAfterScenario();
				});
			}
		}

		private void PlayOsawariAfterScenario() {

			storyPlayerController.Play(() => {

				storyPlayerController.FadeOutUI(() => {
					Selririx.Moefan.Managers.GlobalMenuManager.Instance.FadeOut (1.0f, () => {
						// レベルアップシナリオがあり、まだお触りシナリオが残っている場合
						if (this.hasLevelUpScenario && this.HasNextDateScenario()) {
							// 2回目以降
							isFirst = false;
							this.PlayOsawariBeforeStory();
						}
						else {
							// お触り終わりなのでデートボーナスを閲覧しに行く
							this.GotoDateBonusResult();
						}
					});
				});
			});
		}

		// お触り終わったのでデートボーナスを閲覧しに行く
		private void GotoDateBonusResult() {

			// Ends the sequence here: no further step is started after this scene load.
			Application.LoadLevel("MonsterPositionCheck");
		}

		// お触りへ
		private void GoToOsawari() {
			// BGM再生
            var clip = Selririx.Moefan.Managers.StoryResourceManager.Instance.ReadBgm(Selririx.Moefan.Managers.BGMResourceKey.Osawari);
			Selririx.Moefan.Managers.AudioManager.PlayForBGM(clip);

			// お触り
			this.CreateOsawari();
			// Read before CreateOsawari's controller is initialized, so the story's center
			// character must already have faded in during PlayOsawariBeforeStoryEnterOsawari.
			GameObject centerCharacter = this.storyPlayerController.GetStoryCharacterObject(Selririx.Moefan.Models.Entities.Story.Character.Position.Center);

			// 再生
			DateScenario dateScenario = this.GetDateScenario();
			// Takes the next entry; on the second pass this is entry 3 (level 3).
			var osawariJson = Selririx.Moefan.Managers.MonsterResourceManager.Instance.ReadDateOsawariScenario(dateScenario.monsterId , dateScenario.level);

			// お触りデータから怪物情報をを照会するため、怪物を作る
			Monster monster = new Monster ();
			monster.id = dateScenario.monsterId;

			// json作成
			this.osawariJson = JsonFx.Json.JsonReader.Deserialize<Selririx.Moefan.Services.DateTransactionService.OsawariJson>(osawariJson.ToString());

			// 入力されたYオフセット分足す
			this.osawariJson.character.position.zoomInMoveY += float.Parse(osawariJsonZoomInMoveYText.text);
			this.osawariJson.character.position.zoomUpMoveY += float.Parse(osawariJsonZoomUpMoveYText.text);

			Debug.LogWarning ("=======> 【ズームイン】結果Y座標オフセット:{0}".Formats (this.osawariJson.character.position.zoomInMoveY));
			Debug.LogWarning ("=======> 【ズームアップ】結果Y座標オフセット:{0}".Formats (this.osawariJson.character.position.zoomUpMoveY));

			this.osawariJsonZoomInMoveYResultText.text = "{0}".Formats (this.osawariJson.character.position.zoomInMoveY);
			this.osawariJsonZoomUpMoveYResultText.text = "{0}".Formats (this.osawariJson.character.position.zoomUpMoveY);


			// 最初の好感度等を仕込む
			Configuration configuration = this.configurationDao.LoadOrException (null);
			// The love values are assigned before Initialize so the controller has them when
			// touching starts.
			osawariController.swipeAddLoveValue = configuration.swipeAdditionalLoveValue;
			osawariController.tapAddLoveValue = configuration.tapAdditionalLoveValue;

			// お触り初期化
			osawariController.Initialize(centerCharacter, this.osawariJson, monster, backgroundSprite, osawariPlayerPosition, osawariPlayerCameraDepth);

			// お触りシーンに突入したシナリオからのスタート、である場合はレベルUPシナリオ再生
			StartCoroutine(this.LevelUpScenarioOsawari());
		}

		/// <summary>
		/// [暫定版] レベルUPシナリオ再生
		/// </summary>
		private IEnumerator LevelUpScenarioOsawari() {
			// Created at the prefab's own position and rotation, then parented under the touch
			// controller's object.
			var loveMax = Instantiate(this.loveMaxPrefab, this.loveMaxPrefab.transform.position, this.loveMaxPrefab.transform.rotation)as GameObject;
			this.osawariController.gameObject.AppendChild (loveMax);

			// gscriptからのパクり仕様
			yield return new WaitForSeconds (1.50f);

			// お触りタッチを有効化する
			this.osawariController.Play (() => {

				// ストーリーに戻った時に一瞬消したテキストを再表示
				this.storyPlayerController.SetDisplay (true, true);

				// お触り削除
				this.DestroyOsawari ();

				// 行動後シナリオ
				PlayOsawariAfterStory ();
			});

			// フェードインかかるまで待つ
			yield return new WaitForSeconds (1.40f);
			Destroy(loveMax);


            // 画面全体のパネル
            //-------------------------------
            foreach (GameObject _gameObject in GameObject.FindGameObjectsWithTag("CollisionPanel"))
            {
                // Makes each collision panel half transparent so the touch areas can be seen over
                // the character.
                var image = _gameObject.GetComponent<Image>().color;
                image.a = 0.5f;
                _gameObject.GetComponent<Image>().color = image;

				RectTransform rect = _gameObject.GetComponent<RectTransform>();
				Vector2 sizeDelta = rect.sizeDelta;
				Vector2 anchoredPosition = rect.anchoredPosition;

				{
					string name = _gameObject.name;

					// Panels are matched by exact object name: "All" fills the body fields, "Face"
					// the head fields and "Bust" the bust fields. Panels with any other name are
					// left out.
					if (name == "All") {
						this.positionBodyX.text = "{0}".Formats (anchoredPosition.x);
						this.positionBodyW.text = "{0}".Formats (sizeDelta.x);
						this.positionBodyY.text = "{0}".Formats (anchoredPosition.y);
						this.positionBodyH.text = "{0}".Formats (sizeDelta.y);

					} else if (name == "Face") {
						this.positionHeadX.text = "{0}".Formats (anchoredPosition.x);
						this.positionHeadW.text = "{0}".Formats (sizeDelta.x);
						this.positionHeadY.text = "{0}".Formats (anchoredPosition.y);
						this.positionHeadH.text = "{0}".Formats (sizeDelta.y);

					} else if (name == "Bust") {
						this.positionBustX.text = "{0}".Formats (anchoredPosition.x);
						this.positionBustW.text = "{0}".Formats (sizeDelta.x);
						this.positionBustY.text = "{0}".Formats (anchoredPosition.y);
						this.positionBustH.text = "{0}".Formats (sizeDelta.y);
					}
				}
            }

			this.SetCurrentForCopy ();
		}

		/// <summary>
		/// Re-reads every CollisionPanel rectangle into the input fields and rebuilds the copy
		/// text, without changing panel alpha.
		/// </summary>
		public void UpdateTouchPosition () {
			foreach (GameObject _gameObject in GameObject.FindGameObjectsWithTag("CollisionPanel"))
			{
				RectTransform rect = _gameObject.GetComponent<RectTransform>();
				Vector2 sizeDelta = rect.sizeDelta;
				Vector2 anchoredPosition = rect.anchoredPosition;

				{
					string name = _gameObject.name;

					if (name == "All") {
						this.positionBodyX.text = "{0}".Formats (anchoredPosition.x);
						this.positionBodyW.text = "{0}".Formats (sizeDelta.x);
						this.positionBodyY.text = "{0}".Formats (anchoredPosition.y);
						this.positionBodyH.text = "{0}".Formats (sizeDelta.y);

					} else if (name == "Face") {
						this.positionHeadX.text = "{0}".Formats (anchoredPosition.x);
						this.positionHeadW.text = "{0}".Formats (sizeDelta.x);
						this.positionHeadY.text = "{0}".Formats (anchoredPosition.y);
						this.positionHeadH.text = "{0}".Formats (sizeDelta.y);

					} else if (name == "Bust") {
						this.positionBustX.text = "{0}".Formats (anchoredPosition.x);
						this.positionBustW.text = "{0}".Formats (sizeDelta.x);
						this.positionBustY.text = "{0}".Formats (anchoredPosition.y);
						this.positionBustH.text = "{0}".Formats (sizeDelta.y);
					}
				}
			}

			this.SetCurrentForCopy ();
		}

		/// <summary>
		/// Builds three rows in the order body, head, bust. Each row is X, Y, W, H split by tabs
		/// and ends with CRLF. Example: body x=0, y=-120, w=300, h=600 becomes "0\t-120\t300\t600".
		/// </summary>
		private void SetCurrentForCopy () {
			string headString = "{0}\t{1}\t{2}\t{3}".Formats(positionHeadX.text, positionHeadY.text, positionHeadW.text, positionHeadH.text);
			string bodyString = "{0}\t{1}\t{2}\t{3}".Formats(positionBodyX.text, positionBodyY.text, positionBodyW.text, positionBodyH.text);
			string bustString = "{0}\t{1}\t{2}\t{3}".Formats(positionBustX.text, positionBustY.text, positionBustW.text, positionBustH.text);

			copyAndPeast.text = "{0}\r\n{1}\r\n{2}\r\n".Formats (bodyString, headString, bustString);
		}

		public void OnTapCopyButton() {
		}

		public void OnTapZoomInResult() {
		}

		public void OnTapZoomOutResult() {
		}


		/// <summary>
		/// 開始したシナリオに合わせてシナリオのリストを作る
		/// </summary>
		private void CreateDateScenario() {

			//////////////////////////////////////
			// まずは共通シナリオ
			//////////////////////////////////////
			this.dateScenarioList.Add(new DateScenario(this.GetMonsterId(), 0));

			// Lv.0を作ったので、2回目を作る(同一Lv.0)
			this.dateScenarioList.Add(new DateScenario(this.GetMonsterId(), 0));


			//////////////////////////////////////
			// レベルアップシナリオなのでレベルアップシナリオの印
			//////////////////////////////////////
			this.hasLevelUpScenario = true;


			//////////////////////////////////////
			// 固有シナリオ
			//////////////////////////////////////
			int next = 3; // シナリオに登場するレベルに数値を設定

			// Three level-3 entries follow the two level-0 ones. The second pass uses them in
			// order: before story, touch scene, after story.
			this.dateScenarioList.Add(new DateScenario(this.GetMonsterId(), next));
			this.dateScenarioList.Add(new DateScenario(this.GetMonsterId(), next));
			this.dateScenarioList.Add(new DateScenario(this.GetMonsterId(), next));
		}

		/// <summary>
		/// 再生するシナリオを吐き出す
		/// </summary>
		private DateScenario GetDateScenario() {
			// Returns the current entry, then moves forward. Once past the end the index is
			// clamped to the last entry, so further calls keep returning it. An empty list throws
			// ArgumentOutOfRangeException.
			DateScenario _dateScenario = this.dateScenarioList [this.dateScenarioListIndex];
			this.dateScenarioListIndex++;
			if (this.dateScenarioListIndex >= this.dateScenarioList.Count) {
				this.dateScenarioListIndex = this.dateScenarioList.Count - 1;
			}
			return _dateScenario;
		}


		private void CreateStoryPlayer() {
			if (storyPlayerObject != null) {
				// The previous player is destroyed before a new one replaces it, so only one story
				// player stays in use and storyPlayerController always points at the newest one.
				Destroy(storyPlayerObject);
			}
			storyPlayerObject = this.InstantiateAsChild(storyPlayerPrefab);
			storyPlayerController = storyPlayerObject.GetComponent<StoryPlayerController>();
		}

		private void CreateOsawari() {
			// As with the story player, any earlier touch-scene object is destroyed before a new
			// one is created.
			if (osawariObject != null) {
				Destroy(osawariObject);
			}
			osawariObject = this.InstantiateAsChild(osawariPrefab);
			osawariController = osawariObject.GetComponent<DateOsawariController>();
		}

		private void DestroyOsawari() {
			if (osawariObject != null) {
				Destroy(osawariObject);
			}
		}

		/// <summary>
		/// 次のシナリオがあるかどうか
		/// </summary>
		/// <returns><c>true</c>, if next date scenario was hased, <c>false</c> otherwise.</returns>
		private bool HasNextDateScenario() {
			// Because GetDateScenario clamps the index at Count - 1, this returns false as soon as
			// the last entry has been handed out.
			return (this.dateScenarioListIndex < this.dateScenarioList.Count - 1);
		}

	}
}
