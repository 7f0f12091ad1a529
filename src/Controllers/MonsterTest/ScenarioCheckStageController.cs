/*
 * Plays a quest's begin or end story from JSON files in a desktop folder so scenarios can be
 * checked. A scene holds at most one playback: PlayStory marks it as played, and a second request
 * saves the background id, quest id and story type to memory storage and reloads the scene. Start
 * then reads those values back and, when both a quest id and a type were saved, plays again at
 * once. When a story finishes, the values are saved without reloading.
 */
using UnityEngine;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using JsonFx.Json;
using Selririx.Moefan.Controllers.Date;
using Selririx.Framework;
using UnityEngine.UI;
using System.IO;
using Selririx.Moefan.Utils;


namespace Selririx.Moefan.Controllers.MonsterTest{
	
	public class ScenarioCheckStageController : SelririxMonoBehaviour {

		public GameObject storyPlayerPrefab;
		public DateSpotLogoController logoController;

		private StoryPlayerController storyPlayerController;
		private class BattleStoryTitle{
			public string title;
			public string subTitle;
		}

		public Text infoText;
		public InputField backgroundIdText;
		public InputField questIdText;

		string storyType;
		bool playedStory;

		void Start()
		{
			var result = MemoryStorageManager.Instance.PopLoad<string>("BackgroundId");

			if(result.IsDefined())
			{
				backgroundIdText.text = result.Get();
			}

			var questIdResult = MemoryStorageManager.Instance.PopLoad<string>("QuestId");
			var typeResut = MemoryStorageManager.Instance.PopLoad<string> ("StoryType");
			if(questIdResult.IsDefined() && typeResut.IsDefined())
			{
				questIdText.text = questIdResult.Get();
				storyType = typeResut.Get();
				PlayStory();
			}
		}

		public void PlayStoryForBegin()
		{
			storyType = "begin";
			infoText.text = "begin シナリオ再生中";
			PlayStory();
		}

		public void PlayStoryForEnd()
		{
			storyType = "end";
			infoText.text = "end シナリオ再生中";
			PlayStory();
		}

		public void PlayStory()
		{
			// A repeat request saves state and reloads, so the story plays on a fresh player in
			// the new scene.
			if (playedStory) 
			{
				SetCurrentSceneData (true);
				return;
			}
			playedStory = true;

			var storyPlayerObject = InstantiateAsChild(storyPlayerPrefab);

			var type = storyType;

			var questId = long.Parse(questIdText.text);

			string DesktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
			var outputDirPath = "{0}\\クエストシナリオ出力先".Formats(DesktopPath);
			// The quest id is zero-padded to ten digits, so quest 42 with type "end" reads
			// 0000000042/end.json and 0000000042/end_title.json under the output folder.
			string outputJsonPath = "{0}/{1:d10}/{2}.json".Formats(outputDirPath, questId, type);
			string outputTitleJsonPath ="{0}/{1:d10}/{2}_title.json".Formats(outputDirPath, questId, type);

			if (!File.Exists(outputJsonPath))
			{
				// Clearing the flag lets the user add the missing file and try again without a
				// reload.
				playedStory = false;
				infoText.text = "{0}.json がないです".Formats(type);
				return;
			}

			if(!File.Exists(outputTitleJsonPath))
			{
				playedStory = false;
				infoText.text = "{0}_title.json がないです".Formats(type);
				return;
			}


			var scenario = File.ReadAllText(outputJsonPath);
			var scenarioTitle = File.ReadAllText(outputTitleJsonPath);

			var story = JsonReader.Deserialize<Story>(scenario);

			// Falls back to background 1 when the field does not hold a valid number.
			long backgroundId = 1;
			try{
				backgroundId = long.Parse(backgroundIdText.text);
			}catch(System.Exception){
			}

			storyPlayerController = storyPlayerObject.GetComponent<StoryPlayerController>();
			storyPlayerController.Initialize(story);
			storyPlayerController.SetBackgroundArea(backgroundId, "normal");
			storyPlayerController.SetBGMKey(BGMKey.BattleStory);


			var title = JsonReader.Deserialize<BattleStoryTitle>(scenarioTitle);
			logoController.Initialize (title.title, title.subTitle);

			storyPlayerController.SetDisplay (true, false);
			// The steps run in sequence: fade in, show the title logo, hide it, play the story,
			// fade out, stop the music, then save state.
			GlobalMenuManager.Instance.FadeIn(1f, Color.black, () =>
				{
				logoController.Render(() =>
					{
					logoController.gameObject.SetActive(false);

					storyPlayerController.Play (()=>{
						GlobalMenuManager.Instance.FadeOut(1f, Color.black, ()=>{
							storyPlayerController.StopBGM();
							infoText.text = "シナリオ再生終了";
							SetCurrentSceneData(false);
						});

					}, null);
				});
			});
		}

		/// <summary>
		/// Reload defaults to true; the end-of-story path passes false, so the saved values only
		/// seed the next scene load.
		/// </summary>
		private void SetCurrentSceneData(bool reload = true)
		{
			MemoryStorageManager.Instance.Save<string>("BackgroundId", backgroundIdText.text);
			MemoryStorageManager.Instance.Save<string>("QuestId", questIdText.text);
			MemoryStorageManager.Instance.Save<string>("StoryType", storyType);

			if(reload)
			{
				SceneManager.Instance.Reload ();
			}
		}


	}
}
