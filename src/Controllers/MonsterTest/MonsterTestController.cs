/*
 * A debug screen for browsing every album monster plus a fixed set of NPC entries, showing each
 * one's id, name, category, icon, battle images, emote animation, voices and touch panels.
 * Initialize builds the ordered list once in Start, and a shared index into it drives everything.
 * Each navigation or search moves the index and calls UpdateInfo, which reloads the images and
 * emote, then resets the voice and timeline counters and replays them. Load failures never stop
 * the screen: they are appended to the error text, which UpdateInfo clears each time a new entry
 * is shown.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.Common.MonsterGet;

using UniRx;
using UniLinq;
using JsonFx.Json;




namespace Selririx.Moefan.Controllers.MonsterTest{
	public class MonsterTestController : SelririxMonoBehaviour {

		public EmotePlayer emotePlayer;
		public Text monsterIdText;
		public Text monsterNameText;
		public Text monsterCategoryText;
		public Text voicePlayButtonText;
		public Text emoteMainTimeLineText;
		public Text emoteDiffTimeLineText;
		public Toggle emoteDiffTimeToggle;
		public Image monsterBattleImage;
		public Image monsterBattleIconImage;
		public Image monsterIconImage;
		public Image allPanelImage;
		public Image bustPanelImage;

		public Text errorInfoText;

		public Selririx.Moefan.Controllers.Common.TalkBalloonController talkBalloonController;
		public GameObject firstGetPrefab;

		/// <summary>
		/// Filled by Initialize, and index must always be a valid position in it. Initialize
		/// appends eight NPC entries, so the list is never empty after Start.
		/// </summary>
		private List<MonsterTest> monsterList = new List<MonsterTest>();
		private int index;
		/// <summary>
		/// Voice and timeline positions are 1-based; a voiceNumber of 0 means the current entry has
		/// no voices.
		/// </summary>
		private int voiceNumber;

		private int emoteMainTimeLine;
		private int emoteDiffTimeLine;

		public class MonsterTest{
			public long id;
			public string name;
			public string category;
			public long baseMonsterId;
			public bool isNPC;

			public MonsterTest(long id, string name, string category, long baseMonsterId, bool isNPC){
				this.id = id;
				this.name = name;
				this.category = category;
				this.baseMonsterId = baseMonsterId;
				this.isNPC = isNPC;
			}

			/// <summary>
			/// A base monster id of 0 means the entry uses its own resources. For example, id 205
			/// with base 0 yields 205, while id 206 with base 205 reuses 205's images, emote and
			/// voices.
			/// </summary>
			public long GetImageId(){
				if (baseMonsterId == 0) {
					return id;
				} else {
					return baseMonsterId;
				}
			}
		}

		public InputField searchMonsterIdInputField;

		private string homeScenario;


		/// <summary>
		/// Shape of the home scenario JSON read in UpdateInfo; only touchRect is used here, to
		/// place the two touch panels.
		/// </summary>
		public class HomeTalkDebug{
			public TouchRect touchRect;
			public ReactionSetting reactions;
			public Action[] greetings;

			public class TouchRect{
				public Rect all;
				public Rect bust;
			}

			public class Rect{
				public float x;
				public float y;
				public float width;
				public float height;
			}

			public class Action{
				public string timeLine;
				public string talk;
				public string voice;
			}

			public class ReactionSetting{
				public Action[] all;
				public Action[] bust;
			}
		}

		private void Start () {
			this.index = 0;
			this.voiceNumber = 1;
			emoteMainTimeLine = 1;
			emoteDiffTimeLine = 1;
			emoteDiffTimeToggle.isOn = false;
			Initialize();
			UpdateInfo();
		}

		/// <summary>
		/// Turning the toggle off clears the emote player's diff label, so only the main timeline
		/// plays.
		/// </summary>
		public void ToggleDiffTimeLine()
		{
			if (emoteDiffTimeToggle.isOn)
			{
				SetEmoteDiffTimeLine();
			}
			else
			{
				emotePlayer.diffTimelineLabel = string.Empty;
				emoteDiffTimeLineText.text = "差分タイムライン無効";
			}
		}

		public void OnPrevEmoteDiffTimeLineButton()
		{
			if (!emoteDiffTimeToggle.isOn)
			{
				return;
			}
			emoteDiffTimeLine--;
			SetEmoteDiffTimeLine();
		}

		public void OnNextEmoteDiffTimeLineButton()
		{
			if (!emoteDiffTimeToggle.isOn)
			{
				return;
			}
			emoteDiffTimeLine++;
			SetEmoteDiffTimeLine();
		}


		/// <summary>
		/// Label 0 is skipped, so valid positions run from 1 to Count-1 and wrap at both ends. With
		/// 4 labels, size is 3: stepping below 1 lands on 3, and stepping past 3 lands on 1. With
		/// no labels, nothing changes.
		/// </summary>
		private void SetEmoteDiffTimeLine()
		{
			var size = emotePlayer.diffTimelineLabels.Count() - 1;
			if (size == -1)
			{
				return;
			}
			if (emoteDiffTimeLine < 1)
			{
				emoteDiffTimeLine = size;
			}
			else if (emoteDiffTimeLine > size)
			{
				emoteDiffTimeLine = 1;
			}

			var label = emotePlayer.diffTimelineLabels[emoteDiffTimeLine];
			emotePlayer.diffTimelineLabel = label;
			emoteDiffTimeLineText.text = string.Format ("{0} ({1}/{2})", label, emoteDiffTimeLine, size);
		}

		public void OnPrevEmoteMainTimeLineButton()
		{
			emoteMainTimeLine--;
			SetEmoteMainTimeLine();
		}

		public void OnNextEmoteMainTimeLineButton()
		{
			emoteMainTimeLine++;
			SetEmoteMainTimeLine ();
		}

		/// <summary>
		/// Wraps the same way as the diff timeline: position 0 is never selected, and the text
		/// shows the position over Count-1.
		/// </summary>
		private void SetEmoteMainTimeLine()
		{
			var size = emotePlayer.mainTimelineLabels.Count() - 1;
			if (size == -1)
			{
				return;
			}
			if (emoteMainTimeLine < 1)
			{
				emoteMainTimeLine = size;
			}
			else if (emoteMainTimeLine > size)
			{
				emoteMainTimeLine = 1;
			}

			var label = emotePlayer.mainTimelineLabels[emoteMainTimeLine];
			emotePlayer.mainTimelineLabel = label;
			emoteMainTimeLineText.text = string.Format ("{0} ({1}/{2})", label, emoteMainTimeLine, size);
		}

		public void OnPrevButton()
		{
			this.index--;
			if (this.index < 0) {
				this.index = monsterList.Count - 1;
			}
			UpdateInfo ();
		}

		/// <summary>
		/// Going below 0 jumps straight to the last entry rather than counting back from the end:
		/// from index 3, a step of -10 lands on Count-1.
		/// </summary>
		public void OnPrev10Button()
		{
			this.index -= 10;
			if (this.index < 0) {
				this.index = monsterList.Count - 1;
			}
			UpdateInfo ();
		}

		public void OnNextButton()
		{
			this.index++;
			if (this.index >= monsterList.Count) {
				this.index = 0;
			}
			UpdateInfo ();
		}

		public void OnNext10Button()
		{
			this.index += 10;
			// Going past the end jumps to 0 rather than carrying the remainder over.
			if (this.index >= monsterList.Count) {
				this.index = 0;
			}
			UpdateInfo ();
		}

		/// <summary>
		/// SetVoiceNumber wraps the number before playback, so stepping past either end plays the
		/// voice at the other end.
		/// </summary>
		public void OnPrevVoiceButton()
		{
			this.voiceNumber--;
			SetVoiceNumber ();
			OnPlayVoice ();
		}

		public void OnNextVoiceButton()
		{
			this.voiceNumber++;
			SetVoiceNumber ();
			OnPlayVoice ();
		}

		/// <summary>
		/// Plain digits search non-NPC entries; a leading "NPC" followed by digits, such as
		/// "NPC101", searches NPC entries. A failed TryParse leaves monsterId at 0, so only a typed
		/// negative number reaches the invalid-input message.
		/// </summary>
		public void OnTapSearchMonsterId()
		{
			long monsterId = -1;
			bool isNPC = false;

			if(!long.TryParse(searchMonsterIdInputField.text, out monsterId))
			{
				if(searchMonsterIdInputField.text.StartsWith("NPC") && long.TryParse(searchMonsterIdInputField.text.Replace("NPC", string.Empty), out monsterId))
				{
					isNPC = true;
				}
			}

			if(monsterId >= 0)
			{
				// Pairs each entry with its position and takes the first one whose NPC flag and id
				// both match; Item2 becomes the new index.
				var index = monsterList.ZipWithIndex().Find(l => l.Item1.isNPC == isNPC && l.Item1.id == monsterId);
				if(index != null)
				{
					this.index = index.Item2;
					UpdateInfo();
				}
				else
				{
					SetErrorText ("モンスターが見つかりませんでした。-> ID:{0}/NPC:{1}".Formats(monsterId, isNPC));
				}
			}
			else
			{
				SetErrorText ("入力された値がおかしいです。-> {0}".Formats(monsterId));
			}
		}

		public void OnPlayVoice()
		{
			MonsterTest monster = this.monsterList[this.index];
			if (this.voiceNumber == 0) {
				return;
			} else {
				var imageId = monster.GetImageId();
				// Voices are requested by the number padded to three digits, so voice 7 is
				// requested as "007".
				var clip = MonsterResourceManager.Instance.ReadVoice(imageId, "{0:000}".Formats(voiceNumber), monster.isNPC);
				AudioManager.PlayForVoice(clip);
			}
		}


		/// <summary>
		/// Keeps voiceNumber within 1 to count, wrapping at both ends: with 5 voices, 0 becomes 5
		/// and 6 becomes 1. With no voices it is forced to 0, which makes OnPlayVoice do nothing.
		/// </summary>
		private void SetVoiceNumber () {
			MonsterTest monster = this.monsterList[this.index];
			var imageId = monster.GetImageId();

			var volumeNum = MonsterResourceManager.Instance.CountVoice(imageId, monster.isNPC);

			if( volumeNum == 0)
			{
				this.voiceNumber = 0;
			}
			else if( voiceNumber < 1)
			{
				this.voiceNumber = volumeNum;
			}
			else if( voiceNumber > volumeNum)
			{
				this.voiceNumber = 1;
			}
			voicePlayButtonText.text = "Play({0}/{1})".Formats(this.voiceNumber, volumeNum);
		}

		/// <summary>
		/// Any exception from the loader is logged with the monster's id and name and becomes a
		/// null sprite, so one missing image doesn't halt the rest of UpdateInfo. The loader
		/// receives monster.id, not GetImageId.
		/// </summary>
		private Sprite ReadMonsterImage(MonsterTest monster, Func<long, Sprite> method)
		{
			try{
				return method.Invoke(monster.id);
			}catch(Exception e){
				SetErrorText ("Monster[{0}/{1}]\nImage Error: {2}".Formats(monster.id, monster.name, e.Message));
			}
			return null;
		}

		private void SetErrorText(string message)
		{
			// Separates successive messages so that several failures from one refresh stay
			// readable.
			if(!errorInfoText.text.IsNullOrEmpty())
			{
				errorInfoText.text += "\n-----\n";
			}
			errorInfoText.text += message;
		}

		private void UpdateInfo () {
			// Drops the errors of the previous entry; everything appended below belongs to the
			// entry now shown.
			errorInfoText.text = string.Empty;
			MonsterTest monster = this.monsterList[this.index];
			monsterIdText.text = monster.id.ToString ();
			monsterNameText.text = monster.name;
			monsterCategoryText.text = monster.category;

			long imageId = monster.baseMonsterId;

			// Images are hidden by setting alpha to 0 and shown with alpha 1; NPC entries get no
			// icon.
			if(monster.isNPC)
			{
				monsterIconImage.sprite = null;
				monsterIconImage.color = new Color(1f,1f,1f,0f);
			}
			else
			{
				monsterIconImage.sprite = ReadMonsterImage(monster, (id) => {
					return MonsterResourceManager.Instance.ReadIconImage(id);
				});
				monsterIconImage.color = new Color(1f,1f,1f,1f);
			}

			// Skill heart categories get no battle art. Of the rest, only Normal shows a battle
			// icon, while every non-NPC shows a battle image.
			if( monster.category != "SkillHeart" && monster.category != "AllSkillHeart")
			{
				if(monster.isNPC)
				{
					monsterBattleIconImage.sprite = null;
					monsterBattleIconImage.color = new Color(1f,1f,1f,0f);
					monsterBattleImage.sprite = null;
					monsterBattleImage.color = new Color(1f,1f,1f,0f);
				}
				else
				{
					if(monster.category == "Normal")
					{
						monsterBattleIconImage.sprite = ReadMonsterImage(monster, (id) => {
								return MonsterResourceManager.Instance.ReadBattleIconImage(id);
							});
						monsterBattleIconImage.color = new Color(1f,1f,1f,1f);
					}
					else
					{
						monsterBattleIconImage.sprite = null;
						monsterBattleIconImage.color = new Color(1f,1f,1f,0f);
					}

					monsterBattleImage.sprite = ReadMonsterImage(monster, (id) => {
						return MonsterResourceManager.Instance.ReadBattleImage(id);
					});
					monsterBattleImage.color = new Color(1f,1f,1f,1f);
				}
			}
			else
			{
				monsterBattleImage.sprite = null;
				monsterBattleImage.color = new Color(1f,1f,1f,0f);
				monsterBattleIconImage.sprite = null;
				monsterBattleIconImage.color = new Color(1f,1f,1f,0f);
			}

			// Only Normal monsters and NPCs load emote data; other categories unload the player so
			// the previous monster's emote doesn't linger.
			if (monster.category == "Normal" || monster.isNPC) {
				if (monster.baseMonsterId == 0) {
					imageId = monster.id;
				} 
				try{
					emotePlayer.UnloadData();
					emotePlayer.LoadData(MonsterResourceManager.Instance.ReadEmote(imageId, monster.isNPC));
				}catch(Exception e){
					SetErrorText ("Monster[{0}/{1}]\nEmote Error: {2}".Formats(monster.id, monster.name, e.Message));
				}

				emotePlayer.mainTimelineLabel = "ニュートラル";

				// Non-NPC entries read home scenario JSON, whose touch rectangles position the two
				// panels toggled by OnPanelButton.
				if(!monster.isNPC)
				{
					try{
						homeScenario = MonsterResourceManager.Instance.ReadHomeScenario (imageId);
						var scenario = JsonReader.Deserialize<HomeTalkDebug> (homeScenario);

						// 全体とバストパネル
						SetRect(allPanelImage, scenario.touchRect.all);
						SetRect(bustPanelImage, scenario.touchRect.bust);

					}catch(Exception e){
						SetErrorText ("HomeWord Error. ID[{0}] Error[{1}]".Formats(monster.GetImageId(), e.Message));
					}
				}

			} else {
				emotePlayer.UnloadData ();
			}

			// These resets come after loading because the voice counts and timeline labels depend
			// on the newly loaded entry; SetEmoteMainTimeLine reads the labels that LoadData just
			// set.
			this.voiceNumber = 1;
			SetVoiceNumber ();
			OnPlayVoice ();

			emoteMainTimeLine = 1;
			SetEmoteMainTimeLine();
			emoteDiffTimeLine = 1;
			SetEmoteDiffTimeLine();
			emoteDiffTimeToggle.isOn = false;
			// Clears the diff label and text after forcing the toggle off.
			ToggleDiffTimeLine();
			OnTapShowMealWord();


		}

		public class MealScenario{
			public string timeLine;
			public string talk;
			public string voice;


		}

		/// <summary>
		/// For Normal monsters, reads the meal word JSON, switches the emote to its timeline, shows
		/// its talk in the balloon and plays its voice when one is named. Any failure is logged
		/// instead.
		/// </summary>
		public void OnTapShowMealWord(){
			MonsterTest monster = this.monsterList[this.index];
			if (monster.category == "Normal") {
				try{
					var homeScenario = CookingResourceManager.Instance.ReadMealWord (monster.GetImageId());
					var scenario = JsonReader.Deserialize<MealScenario> (homeScenario);

					emotePlayer.mainTimelineLabel = scenario.timeLine;
					talkBalloonController.DisplayOn (string.Empty, scenario.talk, null);

					if (scenario.voice != null) {
						var clip = MonsterResourceManager.Instance.ReadVoice (monster.GetImageId(), scenario.voice, false);
						AudioManager.PlayForVoice (clip);
					}
				}catch(Exception e){
					SetErrorText ("MealWord Error. ID[{0}] Error[{1}]".Formats(monster.GetImageId(), e.Message));
				}
			}
		}

		public void OnErrorDispButton()
		{
			var enabled = true;
			// XOR with true flips the current value, so each press shows or hides the error text.
			this.errorInfoText.enabled = (this.errorInfoText.enabled ^ enabled);
		}

		/// <summary>
		/// Each panel flips independently between hidden and half-transparent: red for the
		/// whole-body area, green for the bust area.
		/// </summary>
		public void OnPanelButton()
		{
			var alpha = allPanelImage.color.a;

			if(alpha == 0.5f)
			{
				allPanelImage.color = new Color(1f,0f,0f,0f);
			}
			else
			{
				allPanelImage.color = new Color(1f,0f,0f,0.5f);
			}

			if(bustPanelImage.color.a == 0.5f)
			{
				bustPanelImage.color = new Color(0f,1f,0f,0f);
			}
			else
			{
				bustPanelImage.color = new Color(0f,1f,0f,0.5f);
			}
		}

		public void SetRect(Image image, HomeTalkDebug.Rect rect)
		{
			image.rectTransform.anchoredPosition = new Vector2(rect.x, rect.y);
			image.rectTransform.sizeDelta = new Vector2(rect.width, rect.height);
		}

		/// <summary>
		/// Plays the first-get presentation for the current monster, using a fresh level-1 copy
		/// with zero experience and love level 1. NPCs are rejected with a message, and an entry
		/// missing from the album does nothing.
		/// </summary>
		public void OnTapFirstGet(){
			MonsterTest monster = monsterList[index];
			if(monster.isNPC)
			{
				SetErrorText ("むむｗｗｗこのキャラはNPCですぞｗｗｗｗｗｗ");
				return;
			}
			var dao = new AlbumMonsterDao ();

			var albumMonsterList = dao.Load ().Get ().OrderBy (a => a.monster.id).ToList ();
			var m = albumMonsterList.Find (l => (l.monster.id == monster.id));

			if (m != null) {
				var userMonster = new UserMonster ();
				userMonster.monster = m.monster;
				userMonster.level = 1;
				userMonster.exp = 0;
				userMonster.skill1Level = 1;
				userMonster.skill2Level = 1;
				userMonster.skill3Level = 1;

				userMonster.currentLoveLevel = new MonsterLoveLevel ();
				userMonster.currentLoveLevel.exp = 0;
				userMonster.currentLoveLevel.level = 1;

				var mp = new MonsterParameter ();
				mp.category = m.monster.category;
				mp.subCategory = m.monster.subCategory;
				mp.rarity = m.monster.rarity;
				mp.levels = new List<MonsterLevel> ();
				var ml = new MonsterLevel ();
				ml.level = 1;
				ml.exp = 0;
				mp.levels.Add (ml);

				// Only one level entry is supplied, level 1, matching the level set on
				// userMonster.
				var wrapped = new WrappedUserMonster (userMonster, mp);
				string scenario;

				// Any exception while reading the scenario or setting up the presentation is
				// reported as an error message. The spawned object destroys itself when Render's
				// callback runs.
				try{
					scenario = MonsterResourceManager.Instance.ReadFirstGetScenario (m.monster.GetImageId ());

					var obj = Instantiate (firstGetPrefab) as GameObject;
					var controller = obj.GetComponent<MonsterGetDirectionController> ();

					controller.Initialize (wrapped, isFirst:true);
					controller.Render (() => {
						GameObject.Destroy (obj);
					});

				}catch(Exception){
					SetErrorText ("むむｗｗｗこのキャラには初GET用のデータがないようですぞｗｗｗｗｗｗ");
				}

			}
		}

		/// <summary>
		/// Album monsters come first, sorted by id, followed by the NPC entries in the order
		/// listed. Index positions follow that order, and search matches NPCs by the ids given
		/// here.
		/// </summary>
		private void Initialize () {
			var dao = new AlbumMonsterDao ();

			var albumMonsterList = dao.Load ().Get ().OrderBy (a => a.monster.id).ToList ();
			foreach (AlbumMonster m in albumMonsterList)
			{
				monsterList.Add (new MonsterTest(m.monster.id, m.monster.name, m.monster.category, m.monster.baseMonsterId, false));
			}

			monsterList.Add (new MonsterTest (1, "リネア", "NPC", 0, true));
			monsterList.Add (new MonsterTest (2, "クロゥリア", "NPC", 0, true));
			monsterList.Add (new MonsterTest (3, "フィート", "NPC", 0, true));

			monsterList.Add (new MonsterTest (100, "イチゴウ", "NPC", 0, true));
			monsterList.Add (new MonsterTest (101, "マスクドティルティン", "NPC", 0, true));
			monsterList.Add (new MonsterTest (102, "カレーコラボ", "NPC", 0, true));
			monsterList.Add (new MonsterTest (103, "アキ", "NPC", 0, true));
			monsterList.Add (new MonsterTest (104, "虹のマシンゴーレム", "NPC", 0, true));

		}
	}
}
