/*
 * Plays the first tutorial date as one chain: a story before the osawari, the osawari itself, a
 * story after it, then an additional story, and finally loads the next scene. Start reads the
 * skip-button setting and the next scene from MemoryStorageManager, keeping the field defaults
 * when nothing is stored. PlayOsawariBeforeStory then links every step through completion
 * callbacks, so each step starts only when the one before it ends. The Create methods rebuild the
 * story player and osawari objects from prefabs, destroying any previous instance first.
 * TutorialDateScenario keeps the asset names, the background id and a Monster, and loads each
 * story from a JSON text asset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Controllers.Tutorial.Date1
{
	public class TutorialDateController : SelririxMonoBehaviour
	{
		public GameObject storyPlayerPrefab;
		public GameObject osawariPrefab;
		public Sprite backgroundSprite;

		/// <summary>
		/// Background id given to the scenario; the before and after stories pass it to
		/// SetBackgroundArea, while the additional story uses 0 instead.
		/// </summary>
		private readonly long BackgroundId1 = 8;

		/// <summary>
		/// Default target scene, replaced in Start when storage holds one; only GameStart also
		/// updates the tutorial status and sends the KPI report at the end.
		/// </summary>
		SceneNames nextScene = SceneNames.GameStart;

		private GameObject storyPlayerObject;
		private GameObject osawariObject;
		private StoryPlayerController storyPlayerController;
		private DateOsawariController osawariController;
		private int dateScenarioListIndex;
		private TutorialDateScenario tutorialDateScenario;
		private ConfigurationDao configurationDao;
		private bool storyPlayerSkipButtonActive = false;

		// Use this for initialization
		void Start ()
		{
			configurationDao = new ConfigurationDao ();
			// The four strings are text asset names looked up under Jsons/Tutorial/Date1, and 52
			// becomes both the monster id and its baseMonsterId.
			tutorialDateScenario = new TutorialDateScenario ("Monster1_NadeNade_Before", "Monster1_NadeNade", "Monster1_NadeNade_After", "AfterStory", 52, "犬耳の女の子", BackgroundId1);

			// スキップ設定
			var storyPlayerSkipButtonActiveOption = MemoryStorageManager.Instance.PopLoad<bool>(MemoryStorageManager.StorageKey.StoryPlanSkipActive);
			// Without a stored value the skip button keeps its default of false.
			if (storyPlayerSkipButtonActiveOption.IsDefined())
			{
				storyPlayerSkipButtonActive = storyPlayerSkipButtonActiveOption.Get();
			}

			// 次のシーンを取得
			var nextSceneOption = MemoryStorageManager.Instance.PopLoad<SceneNames>(MemoryStorageManager.StorageKey.StoryPlanNextScene);
			if (nextSceneOption.IsDefined())
			{
				nextScene = nextSceneOption.Get();
			}

			PlayOsawariBeforeStory (tutorialDateScenario);
		}

		// おさわり前ストーリー再生
		void PlayOsawariBeforeStory (TutorialDateScenario tutorialScenario)
		{
			CreateStoryPlayer ();

			storyPlayerController.Initialize (tutorialScenario.ReadBeforeStory ());
			storyPlayerController.SetBackgroundArea (tutorialScenario.background, "normal");
			storyPlayerController.SetBGMKey (BGMKey.Date);
			// The after story is read and deserialized here, before anything plays, and captured
			// by the callbacks below for reuse once the osawari ends.
			var afterStory = tutorialScenario.ReadAfterStory ();

			GlobalMenuManager.Instance.FadeIn (1.0f, () => {
				storyPlayerController.TurnSkipButton (storyPlayerSkipButtonActive);

				storyPlayerController.Play (() => {
					storyPlayerController.FadeOutUI (() => {
						storyPlayerController.SetDisplay (true, true);

						// The osawari object is created only after the before story and its UI
						// fade-out finish, and it receives the center character object of the
						// story player that is still alive.
						CreateOsawari ();

						// おさわり再生
						var centerCharacterObject = storyPlayerController.GetStoryCharacterObject (Story.Character.Position.Center);
						var jsonOsawari = tutorialScenario.ReadOsawariStory ();

						// スワイプ・タップ加算値を設定
						var configuration = configurationDao.LoadOrException();
						// The tutorial love increments from the configuration are set before
						// Initialize and Play are called.
						osawariController.swipeAddLoveValue = configuration.tutorialSwipeAdditionalLoveValue;
						osawariController.tapAddLoveValue = configuration.tutorialTapAdditionalLoveValue;
						osawariController.Initialize (centerCharacterObject, jsonOsawari, tutorialScenario.monster, this.backgroundSprite);

						var osawariBgm = StoryResourceManager.Instance.ReadBgm (BGMResourceKey.Osawari);
						AudioManager.PlayForBGM (osawariBgm);

						// When the osawari ends, the story UI fades back, the osawari object is
						// destroyed, and the same story player is reset with the after story,
						// background, BGM and skip setting.
						osawariController.Play (() => {
							storyPlayerController.FadeInUI (() => {
								DestroyOsawari ();

								storyPlayerController.Initialize (afterStory);
								storyPlayerController.SetBackgroundArea (tutorialScenario.background, "normal");
								storyPlayerController.SetBGMKey (BGMKey.Date);
								storyPlayerController.TurnSkipButton (storyPlayerSkipButtonActive);

								storyPlayerController.Play (() => {
									// PlayAdditionalStory waits whole frames, so it is started as
									// a coroutine rather than called directly.
									StartCoroutine(this.PlayAdditionalStory(tutorialScenario.ReadAdditionalStory()));
								});
							});
						});
					});
				});
			});
		}

		// 追加ストーリー再生
		IEnumerator PlayAdditionalStory (Story story)
		{
			// The new player below is held only in a local variable of the same name, so this
			// field keeps referring to the destroyed object.
			Destroy(this.storyPlayerObject);
			// With a null callback, execution continues at once without waiting for the white
			// fade.
			GlobalMenuManager.Instance.FadeIn (1.0f, Color.white, null);

			GameObject storyPlayerObject = this.InstantiateAsChild (storyPlayerPrefab);
			var additionalStoryPlayerController = storyPlayerObject.GetComponent<StoryPlayerController> ();

			// Each yield lets a frame pass, so Unity has run the new component's Start before
			// Initialize and the later calls.
			yield return null;

			additionalStoryPlayerController.Initialize (story);	
			yield return null;
			additionalStoryPlayerController.SetBackgroundArea (0);
			yield return null;

			additionalStoryPlayerController.TurnSkipButton (storyPlayerSkipButtonActive);

			additionalStoryPlayerController.Play (() => {
				// 画面を真っ暗にして音楽停止
				additionalStoryPlayerController.FadeOutUI (()=>{
					GlobalMenuManager.Instance.FadeOut (1.0f, () => {
						AudioManager.Stop(true);

						// チュートリアル進行状態をモンスター一覧1へ更新
						if(this.nextScene == SceneNames.GameStart) {
							UserDataManager.Instance.UpdateTutorialStatus(User.TutorialStatus.Home1);
						}

						GlobalMenuManager.Instance.FadeIn(0.5f);

						if(this.nextScene == SceneNames.GameStart) {
							TutorialReportStatusDao tutorialReportStatusDao = new TutorialReportStatusDao();
							// The KPI event is sent only when MarkStatus returns true.
							if(tutorialReportStatusDao.MarkStatus(TutorialReportStatus.ReportStatus.FirstBattleAfterStoryEnded)) {
								KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.FirstBattleAfterStoryEnded.ToString());
							}
						}
						SceneManager.Instance.Load(this.nextScene);
					});
				});
			});
		}

		// おさわり用GameObject生成
		void CreateOsawari()
		{
			// Any previous osawari object is destroyed instead of being left beside the new one;
			// Unity's null check is also true for an object that was already destroyed.
			if (this.osawariObject != null) {
				Destroy (this.osawariObject);
			}

			osawariObject = this.InstantiateAsChild (osawariPrefab);
			osawariController = osawariObject.GetComponent<DateOsawariController> ();
		}

		// おさわり用GameObject破棄
		void DestroyOsawari()
		{
			if (this.osawariObject != null) {
				Destroy (this.osawariObject);
			}
		}

		// ストーリー用GameObject生成
		void CreateStoryPlayer()
		{
			if (this.storyPlayerObject != null) {
				Destroy (this.storyPlayerObject);
			}

			storyPlayerObject = this.InstantiateAsChild (storyPlayerPrefab);
			storyPlayerController = storyPlayerObject.GetComponent<StoryPlayerController> ();
		}
	}

	///
	///	表示用データクラス
	/// 
	public class TutorialDateScenario 
	{
		// ストーリーのJSON
		string beforeStory;
		string osawariStory;
		string afterStory;
		// 追加ストーリーのJSON
		string additionalStory;

		// モンスター情報
		public Monster monster;
		// 背景情報
		public long background;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="beforeStory">Before story.</param>
		public TutorialDateScenario(string beforeStory, string osawariStory, string afterStory, string additionalStory, int monsterId, string monsterName, long background) {
			this.beforeStory = beforeStory;
			this.osawariStory = osawariStory;
			this.afterStory = afterStory;
			this.additionalStory = additionalStory;

			this.background = background;

			this.monster = new Monster ();
			this.monster.id = monsterId;
			this.monster.name = monsterName;
			// baseMonsterId copies the id set just above, so both equal monsterId.
			this.monster.baseMonsterId = monster.id;
		}

		/// <summary>
		/// ファイル名からストーリー読み込み
		/// </summary>
		/// <returns><see cref="Selririx.Moefan.Models.Entities.Story"/>.</returns>
		public Story ReadBeforeStory() {
			var textAsset = this.ReadTextAssetByName (this.beforeStory);
			// Resources.Load returns null when no asset matches, and reading text then throws, so
			// every name must exist in the resource folder.
			return JsonReader.Deserialize<Story> ( textAsset.text );
		}

		/// <summary>
		/// ファイル名からおさわりストーリー読み込み
		/// </summary>
		/// <returns><see cref="Selririx.Moefan.Services.DateTransactionService.OsawariJson"/>.</returns>
		public DateTransactionService.OsawariJson ReadOsawariStory() {
			var textAsset = this.ReadTextAssetByName (this.osawariStory);
			return JsonReader.Deserialize<DateTransactionService.OsawariJson> ( textAsset.text );
		}

		/// <summary>
		/// ファイル名からおさわり後ストーリー読み込み
		/// </summary>
		/// <returns><see cref="Selririx.Moefan.Models.Entities.Story"/>.</returns>
		public Story ReadAfterStory() {
			var textAsset = this.ReadTextAssetByName (this.afterStory);
			return JsonReader.Deserialize<Story> ( textAsset.text );
		}

		/// <summary>
		/// ファイル名から追加ストーリー読み込み
		/// </summary>
		/// <returns><see cref="Selririx.Moefan.Models.Entities.Story"/>.</returns>
		public Story ReadAdditionalStory()
		{
			var textAsset = this.ReadTextAssetByName (this.additionalStory);
			return JsonReader.Deserialize<Story> (textAsset.text);
		}

		/// <summary>
		/// ファイル名からTextAsset読み込み
		/// </summary>
		/// <returns>The text asset by name.</returns>
		/// <param name="name">Name.</param>
		TextAsset ReadTextAssetByName(string name)
		{
			// For example, the name Monster1_NadeNade_After loads
			// Jsons/Tutorial/Date1/Monster1_NadeNade_After from a Resources folder.
			return Resources.Load<TextAsset> ("Jsons/Tutorial/Date1/{0}".Formats (name));
		}
	}
}
