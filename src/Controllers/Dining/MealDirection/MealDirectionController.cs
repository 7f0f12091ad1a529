/*
 * Plays the meal presentation. After a global fade-in, a coroutine loads the monster's emote
 * character and the food icon, then shows the meal line (emotion, talk text, optional voice) read
 * from JSON. It then moves the food toward a point derived from the face touch area, flashes it,
 * and renders the ability panel. Initialize must run before Render, because the coroutine reads
 * the monster, food, ability and configuration stored there. The finished flag is set only at the
 * coroutine's end, and OnNext acts only once it is set.
 */
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Animation.Impl;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;
using Selririx.Moefan.Services;

namespace Selririx.Moefan.Controllers.Dining.MealDirection
{
	/// <summary>
	/// ごはん登場演出クラス
	/// </summary>
	public class MealDirectionController : SelririxMonoBehaviour
	{
		/// <summary>
		/// Shape of the JSON returned by ReadMealWord: the timeline passed to PlayEmotion, the
		/// balloon text, and a voice key that may be null to skip voice playback.
		/// </summary>
		[Serializable]
		public class MealScenario
		{
			public string timeLine;
			public string talk;
			public string voice;
		}

		public GameObject canvasEmoteControllerPrefab;
		public GameObject canvasEmoteContainer;
		[SerializeField,SortingLayer]
		public string canvasEmotelayerName;
		[SerializeField]
		public int canvasEmoteSortingOrder;
		public Vector2 canvasEmoteEmotePosition;
		public Canvas rootCanvas;
		public GameObject foodPrefab;
		public GameObject flashPrefab;
		public TalkBalloonController talkController;

		public GameObject abilityControllerPrefab;
		public GameObject abilityControllerContainer;

		public Camera emoteCamera;
		public DateOsawariTouchController osawariTouchController;

		private Monster monster;
		private FoodAbility ability;
		private Food food;
		private Action onFinish;
		private CanvasEmoteCharacterController characterController;
		private MealDirectionAbilityController abilityController;
		private Configuration configuration = null;
		/// <summary>
		/// Gates OnNext; Initialize resets it to false, and only the end of
		/// RenderAnimationCoroutine sets it to true.
		/// </summary>
		private bool finished = false;

		/// <summary>
		/// 初期設定
		/// </summary>
		/// <param name="monster">モンスター情報</param>
		/// <param name="ability">ごはん花言葉情報</param>
		public void Initialize(Monster monster, FoodAbility ability, Food food)
		{
			this.monster = monster;
			this.ability = ability;
			this.food = food;
			// Loaded once per Initialize and handed to the character controller when the coroutine
			// starts.
			this.configuration = new ConfigurationDao().LoadOrException(null);
			this.finished = false;
		}

		/// <summary>
		/// 描画処理
		/// </summary>
		/// <param name="onFinish">処理後の処理</param>
		public void Render(Action onFinish)
		{
			this.onFinish = onFinish;

			// The coroutine starts only from the fade-in callback, so nothing is built before the
			// fade completes.
			GlobalMenuManager.Instance.FadeIn(0.5f, () =>
			{
				StartCoroutine(RenderAnimationCoroutine());
			});

		}

		/// <summary>
		/// おはなしのアニメーション処理
		/// </summary>
		public IEnumerator RenderAnimationCoroutine()
		{
			//エモーション画像の作成
			var eomoteController = Instantiate(canvasEmoteControllerPrefab) as GameObject;
			canvasEmoteContainer.AppendChild(eomoteController);
			this.characterController = eomoteController.GetComponent<CanvasEmoteCharacterController>();
			yield return new WaitForEndOfFrame();

			// Cleared only inside FadeIn's callback, which runs after the load callback. If either
			// callback never fires, the loop below polls forever and finished is never set.
			var emoteLoadWait = true;
			this.characterController.Initialize(this.rootCanvas, this.canvasEmotelayerName, this.canvasEmoteSortingOrder, this.canvasEmoteEmotePosition, this.configuration);
			this.characterController.AnsyncLoad(this.monster, () =>
			{
				this.characterController.FadeIn(() =>
				{
					emoteLoadWait = false;
				});
			});
			while (emoteLoadWait)
			{
				yield return new WaitForEndOfFrame();
			}

			//食べ物の画像を作成
			var foodInstance = Instantiate(foodPrefab) as GameObject;
			var foodSpriteRenderer = foodInstance.GetComponent<SpriteRenderer>();
			var foodLoadWait = true;
			SceneSelririxMonoBehaviour<CookingResourceManager>.Instance.AnSyncLoadFoodIcon(this.food, (sprite) =>
			{
				foodSpriteRenderer.sprite = sprite;
				foodLoadWait = false;
			});
			while (foodLoadWait)
			{
				yield return new WaitForEndOfFrame();
			}
			// The food is parented only after its sprite has been assigned.
			this.gameObject.AppendChild(foodInstance);
			var foodTweenPlayer = foodInstance.GetComponent<BasicTweenPlayer>();
			// The coroutine does not wait for this callback; it goes straight on to the touch
			// layout and the 1.5 s wait, so the line and voice may start during that wait.
			foodTweenPlayer.Play("FadeIn", () =>
			{
				var scenarioText = SceneSelririxMonoBehaviour<CookingResourceManager>.Instance.ReadMealWord(this.monster);
				var jsonData = JsonReader.Deserialize<MealScenario>(scenarioText);

				this.characterController.PlayEmotion(jsonData.timeLine);
				this.talkController.DisplayOn(string.Empty, jsonData.talk, null);
				// A scenario without a voice key shows the text only.
				if (jsonData.voice != null)
				{
					var voiceClip = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice(monster.GetImageId(), jsonData.voice, false);
					AudioManager.PlayForVoice(voiceClip);
				}
			});

			// おさわり演出
			var osawariText = ApplicationSelririxMonoBehaviour<MonsterResourceManager>
				.Instance
				.ReadDateOsawariScenario(this.monster.GetImageId(), 1);

			var osawariJson = JsonReader.Deserialize<DateTransactionService.OsawariJson> (osawariText.ToString ());

			// The same zoomInMoveY offset is subtracted from all three touch rects before they are
			// applied. For example, a y of 300 with an offset of 100 becomes 200.
			osawariJson.character.touchRect.all.y = osawariJson.character.touchRect.all.y - osawariJson.character.position.zoomInMoveY;
			osawariJson.character.touchRect.face.y = osawariJson.character.touchRect.face.y - osawariJson.character.position.zoomInMoveY;
			osawariJson.character.touchRect.bust.y = osawariJson.character.touchRect.bust.y - osawariJson.character.position.zoomInMoveY;

			this.osawariTouchController.Initialize (osawariJson.character.touchRect);

			Vector2 touchPos = this.osawariTouchController.faceSubTouchController.rectTransform.anchoredPosition;
			// Target point in canvas units: face x plus half its width, and face y minus its full
			// height. For example, x 100 and width 200 give 200; y 500 and height 120 give 380.
			float aposX = touchPos.x + this.osawariTouchController.faceSubTouchController.rectTransform.rect.width / 2;
			float aposY = this.osawariTouchController.faceSubTouchController.rectTransform.anchoredPosition.y - this.osawariTouchController.faceSubTouchController.rectTransform.rect.height;

			var screenSize = this.rootCanvas.pixelRect;
			var canvasSize = this.rootCanvas.GetComponent<CanvasScaler> ().referenceResolution;
			// Scales reference-resolution units to screen pixels by ratio. With a 750-unit
			// reference width and a 1500 px screen, aposX 200 becomes 400 px, which the main
			// camera then converts to world space.
			float posX = screenSize.width * (aposX / canvasSize.x);
			float posY = screenSize.height * (aposY / canvasSize.y);
			var newPos = Camera.main.ScreenToWorldPoint(new Vector3(posX, posY, 0));

			//モンスターの口へ移動させる
			yield return new WaitForSeconds(1.5f);
			// Only the food's current y is subtracted, so the x of the offset stays the target's
			// absolute x; z is forced to 0 before it goes into the additive move tween.
			var addPosition = newPos - new Vector3(0, foodInstance.transform.position.y, 0);
			var moveAddTween = foodInstance.GetComponent<VectorMoveAddTween>();
			moveAddTween.position = new Vector3(addPosition.x, addPosition.y, 0);

			AudioManager.PlayForSE(SEKey.CookingMealFood1);
			// The first sound plays as the move starts; the second sound and the flash, parented
			// to the food, come when it ends.
			foodTweenPlayer.Play("MoveToMonster", () =>
			{
				AudioManager.PlayForSE(SEKey.CookingMealFood2);
				//食べ物が消える
				var flashInstance = Instantiate(flashPrefab) as GameObject;
				foodInstance.AppendChild(flashInstance);
			});

			// A fixed delay, not tied to the end of the move tween.
			yield return new WaitForSeconds(1.5f);

			////花言葉の作成
			var abilityWait = true;
			var abilityControllerInstance = Instantiate(abilityControllerPrefab) as GameObject;
			this.abilityControllerContainer.AppendChild(abilityControllerInstance);
			this.abilityController = abilityControllerInstance.GetComponent<MealDirectionAbilityController>();
			this.abilityController.Initialize(this.ability);
			this.abilityController.Render(() => {
				abilityWait = false;
			});

			// Continues only after the ability panel's Render callback clears abilityWait.
			while(abilityWait)
			{
				yield return new WaitForEndOfFrame();
			}

			// Set last, so taps are ignored until the ability panel has finished rendering.
			this.finished = true;
		}


		/// <summary>
		/// 画面タップ処理
		/// </summary>
		public void OnNext()
		{
			// Taps before the end are ignored. Each tap after it starts another fade-out and
			// invokes onFinish again.
			if (this.finished == true)
			{
				GlobalMenuManager.Instance.FadeOut(0.5f, () =>
				{
					this.onFinish();
				});
			}
		}
	}
}
