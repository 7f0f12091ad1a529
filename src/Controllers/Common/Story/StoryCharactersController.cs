/*
 * Shows story characters in three on-screen slots (left, center and right) and keeps a cache of
 * emote bytes that persists across scenes. Initialize turns the given characters into actors
 * numbered from 1 in array order. It fills the cache and sends each actor's emote data to the slot
 * for its position. ChangePosition, Focus and PlayEmotion take that actor number and act on the
 * slot the actor currently holds. Awake must run first, because it builds the position-to-slot map
 * that every lookup uses.
 */
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using static Selririx.Moefan.Models.Entities.Story;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Controllers.Common.Story
{
	/// <summary>
	/// ストーリーキャラのコントローラ
	/// </summary>
	public class StoryCharactersController : SelririxMonoBehaviour
	{
		/// <summary>
		/// アクター
		/// </summary>
		private class Actor
		{
			/// <summary>
			/// モンスターのID
			/// </summary>
			public long id;

			/// <summary>
			/// モンスター種類
			/// </summary>
			public Character.Type type;

			/// <summary>
			/// 位置
			/// </summary>
			public Character.Position position;

			/// <summary>
			/// 表情パターン
			/// </summary>
			public string emoteData;

			/// <summary>
			/// キャラクタ名
			/// </summary>
			public string name;

			/// <summary>
			/// Initialize passes the cache key here, so emoteData holds a key into emoteMap rather
			/// than the emote bytes.
			/// </summary>
			public Actor(Character character, string emoteData)
			{
				id = character.id;
				name = character.name;
				type = character.TYPE;
				position = character.POSITION;
				this.emoteData = emoteData;
			}
		}

		/// <summary>
		/// 左のキャラクター
		/// </summary>
		public StoryCharacterController leftCharacter;

		/// <summary>
		/// 中央のキャラクター
		/// </summary>
		public StoryCharacterController centerCharacter;

		/// <summary>
		/// 右のキャラクター
		/// </summary>
		public StoryCharacterController rightCharacter;

		/// <summary>
		/// アクターのマップ
		/// </summary>
		private Dictionary<int, Actor> actorMap = new Dictionary<int, Actor>();

		/// <summary>
		/// 表情データのマップ
		/// </summary>
		private Dictionary<string, byte[]> emoteMap = new Dictionary<string, byte[]>();

		/// <summary>
		/// キャラクターコントローラのマップ
		/// </summary>
		private Dictionary<Character.Position, StoryCharacterController> characterControllerMap = new Dictionary<Character.Position, StoryCharacterController>();

		private void Awake()
		{
			// Only these three positions get an entry, so FindCharacterController returns null for
			// Hidden or any other position. Dictionary.Add throws on a duplicate key.
			characterControllerMap.Add(Character.Position.Left, leftCharacter);
			characterControllerMap.Add(Character.Position.Center, centerCharacter);
			characterControllerMap.Add(Character.Position.Right, rightCharacter);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize(Character[] characters)
		{
			// Only the actors are reset. emoteMap is kept, so a character seen in an earlier scene
			// reuses its cached bytes.
			actorMap.Clear();

			//アクターを作成
			for (int i = 0; i < characters.Length; i++)
			{
				Character character = characters[i];
				bool isNpc = character.TYPE == Character.Type.NPC;
				// The key joins the id and the NPC flag with an underscore. AnsyncLoadEmoteData
				// and GetEmoteData split it on that underscore to recover both values.
				string key = CreateEmoteKey(character);

				Option<byte[]> optionEmote = emoteMap.GetValueOption(key);
				byte[] emoteData = null;

				if (optionEmote.IsDefined())
				{
					emoteData = optionEmote.Get();
					UnityEngine.Debug.Log("Emote Cache Found! -- " + key);
				}
				else
				{
					// On a cache miss the bytes are read synchronously and stored, so every
					// actor's key is cached before the loop below runs.
					emoteData = MonsterResourceManager.Instance.ReadEmote(character.id, isNpc);
					emoteMap.Add(key, emoteData);
					UnityEngine.Debug.Log("Add Emote Cache! -- " + key);
				}

				// Actor numbers start at 1. The first character in the array is actor 1, the
				// second is actor 2.
				actorMap.Add(i + 1, new Actor(character, key));
			}

			//データを再セットする
			foreach (KeyValuePair<int, Actor> pair in actorMap)
			{
				Actor actor = pair.Value;
				// Actors whose position has no slot, such as Hidden, get no data here.
				StoryCharacterController characterController = FindCharacterController(actor.position);

				if (characterController != null)
				{
					// The first loop has already cached every key, so this normally hits the cache
					// and runs the callback immediately.
					AnsyncLoadEmoteData(actor.emoteData, (bytes) =>
					{
						// Unity's overloaded null check guards against the component or slot being
						// destroyed before the callback runs.
						if(this != null && characterController != null)
						{
							characterController.SetCharacter(bytes);
							characterController.PlayEmotionIfNull("ニュートラル");
						}
					});
				}
			}
		}

		private string CreateEmoteKey(Character character)
		{
			return "{0}_{1}".Formats(character.id, character.IsNPC());
		}

		private void AnsyncLoadEmoteData(string key, Action<byte[]> callback)
		{
			Option<byte[]> optionEmote = emoteMap.GetValueOption(key);

			if (optionEmote.IsDefined())
			{
				callback(optionEmote.Get());
			}
			else
			{
				// This reverses CreateEmoteKey: the part before the underscore is parsed as the
				// id, the part after as the NPC flag.
				string[] ids = key.Split('_');
				long monsterId = long.Parse(ids[0]);
				bool isNpc = bool.Parse(ids[1]);

				MonsterResourceManager.Instance.AnSyncReadEmote(monsterId, isNpc, (bytes) =>
				{
					// The bytes are cached only while this component is alive, but the callback is
					// run either way.
					if (this != null)
					{
						emoteMap.Add(key, bytes);
					}

					callback(bytes);
				});
			}
		}

		/// <summary>
		/// This is the synchronous counterpart of AnsyncLoadEmoteData, used by ChangePosition. It
		/// fills the cache on a miss.
		/// </summary>
		private byte[] GetEmoteData(string key)
		{
			Option<byte[]> optionEmote = emoteMap.GetValueOption(key);

			if (optionEmote.IsDefined())
			{
				return optionEmote.Get();
			}
			else
			{
				string[] ids = key.Split('_');
				long monsterId = long.Parse(ids[0]);
				bool isNpc = bool.Parse(ids[1]);

				byte[] bytes = MonsterResourceManager.Instance.ReadEmote(monsterId, isNpc);
				emoteMap.Add(key, bytes);

				return bytes;
			}
		}

		/// <summary>
		/// 表示のON/OFFを切り替える
		/// </summary>
		public void SetDisplay(bool display)
		{
			foreach (StoryCharacterController characterController in characterControllerMap.Values)
			{
				characterController.SetDisplay(display);
			}
		}

		/// <summary>
		/// フェード表示する
		/// </summary>
		public void FadeIn(Action callback = null)
		{
			// Only the last slot in enumeration order receives the callback, so it is handed over
			// once. With three slots, index 2 gets it. If the map is empty, the callback is never
			// called.
			int count = characterControllerMap.Values.Count;
			int index = 0;
			foreach (StoryCharacterController characterController in characterControllerMap.Values)
			{
				//もし最後になったらコールバックを入れる
				if (index == count - 1)
				{
					characterController.FadeIn(callback);
				}
				else
				{
					characterController.FadeIn(null);
				}
				index++;
			}
		}

		/// <summary>
		/// キャラクター表示情報が等価か
		/// </summary>
		public bool ActorEquals(Character[] characters)
		{
			// Only the numbers 1 to characters.Length are checked. Extra actors in the map, and
			// their names and types, are not compared.
			for (int i = 0; i < characters.Length; i++)
			{
				Character character = characters[i];
				if (!actorMap.ContainsKey(i + 1))
				{
					return false;
				}

				Actor actor = actorMap[i + 1];

				if (actor.id != character.id)
				{
					return false;
				}

				if (actor.position != character.POSITION)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// 位置を変更する
		/// </summary>
		public void ChangePosition(int no, Character.Position position, Action callback, bool focus = true)
		{
			//フィールドになかった場合は即終了
			if (!actorMap.ContainsKey(no))
			{
				// An unknown number still runs the callback, so the caller's sequence goes on.
				callback();
				return;
			}

			//同じポジションだったもの（最大1つ）を消す
			foreach (Actor a in actorMap.Values)
			{
				//同じポジションのものを隠す
				if (a.position == position)
				{
					// The displaced actor is only marked Hidden. Its slot is cleared and reused
					// for the moving actor below.
					a.position = Character.Position.Hidden;
				}
			}

			//一旦消す
			Actor actor = actorMap[no];

			//もし位置が Hiddenでなかった場合は消す
			if (actor.position != Character.Position.Hidden)
			{
				// If the actor already sat at the target position, the loop above marked it
				// Hidden, so this branch is skipped.
				StoryCharacterController disappearCharacterController = FindCharacterController(actor.position);
				disappearCharacterController.SetDisplay(false);
			}

			actor.position = position;

			//表示させる
			StoryCharacterController characterController = FindCharacterController(actor.position);

			// Moving an actor to Hidden finds no slot, so only the callback runs.
			if (characterController != null)
			{
				characterController.SetDisplay(false);
				// Bytes come from the cache, or are read synchronously on a miss, before the fade
				// starts.
				characterController.SetCharacter(GetEmoteData(actor.emoteData));
				characterController.Focus(focus);
				characterController.FadeIn(callback);
			}
			else
			{
				//コールバック発行
				callback();
			}
		}

		/// <summary>
		/// 位置ごとのモンスター情報を取得
		/// </summary>
		public Monster GetMonsterByPosition(Character.Position position)
		{
			// Returns the first actor at the position as a Monster with only id and name set, or
			// null if none is there.
			foreach (Actor a in actorMap.Values)
			{
				if (a.position == position)
				{
					Monster m = new Monster();
					m.id = a.id;
					m.name = a.name;
					return m;
				}
			}

			return null;
		}

		/// <summary>
		/// キャラクタの焦点を当てる
		/// </summary>
		public void Focus(int no)
		{
			foreach (KeyValuePair<int, Actor> pair in actorMap)
			{
				StoryCharacterController characterController = FindCharacterController(pair.Value.position);

				// Actors without a slot, such as hidden ones, are skipped. Every other slot is
				// unfocused except the one holding actor no.
				if (characterController != null)
				{
					if (pair.Key != no)
					{
						characterController.Focus(false);
					}
					else
					{
						characterController.Focus(true);
					}
				}
			}
		}

		/// <summary>
		/// コントローラを取得する
		/// </summary>
		public StoryCharacterController FindCharacterController(Character.Position position)
		{
			if (characterControllerMap.ContainsKey(position))
			{
				return characterControllerMap[position];
			}

			return null;
		}

		/// <summary>
		/// 感情パターンを任意の位置にセットする
		/// </summary>
		public void PlayEmotion(int no, string label)
		{
			// Unlike ChangePosition, an unknown number is ignored with no callback.
			if (!actorMap.ContainsKey(no))
			{
				return;
			}

			Actor actor = actorMap[no];
			StoryCharacterController characterController = FindCharacterController(actor.position);

			if (characterController != null)
			{
				characterController.PlayEmotion(label);
			}
		}
	}
}
