/*
 * Runs a date sequence of a story before touching, a touch (osawari) scene and a story after, then
 * loads the result scene, or the scenario album for a replay. Start reads either a stored replay
 * result or the finished-date result, builds a queue of scenario entries, and enters
 * PlayOsawariBeforeStory. The first pass shows the background and logo, plays the transition out
 * and back, and plays both stories with no osawari. When a level-up level exists, a second pass
 * plays the before story, osawari and after story at that level. Each step continues from the
 * previous step's callback.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using JsonFx.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Story = Selririx.Moefan.Models.Entities.Story;

namespace Selririx.Moefan.Controllers.Date
{
	public class DateTalkStageController : SelririxMonoBehaviour
	{
		public GameObject storyPlayerPrefab;
		public GameObject osawariPrefab;
		public GameObject loveMaxPrefab;
		public Sprite backgroundSprite;
		public Vector3 storyPlayerPosition;
		public Vector3 osawariPlayerPosition;
		public float storyPlayerCameraDepth;
		public float osawariPlayerCameraDepth;
		public EMTransition transition;

		public GameObject initialBackgroundContainer;
		public GameObject dateLoadingHeartPrefab;
		public GameObject dateLoadingTextPrefab;

		public Button skipButton;
		public Button skipButtonForBottom;

		private GameObject storyPlayerObject;
		private GameObject osawariObject;

		private StoryPlayerController storyPlayerController;
		private DateOsawariController osawariController;

		private DateFinishResultDao dateFinishResultDao;
		private ConfigurationDao configurationDao;

		/// <summary>
		/// One entry of the scenario queue: the monster image id and the scenario level passed to
		/// the resource reads.
		/// </summary>
		private class DateScenario
		{
			public long monsterId;
			public int level;

			public DateScenario(long monsterId, int level)
			{
				this.monsterId = monsterId;
				this.level = level;
			}
		}

		/// <summary>
		/// Filled once by CreateDateScenario. The index points at the entry GetDateScenario will
		/// hand out next, so the order of its calls decides which entry each step reads.
		/// </summary>
		private List<DateScenario> dateScenarioList = new List<DateScenario>();
		private int dateScenarioListIndex;
		private DateSpot dateSpot;
		private Monster monster;
		private Option<long> playScenarioLevel;
		private bool isReplay;

		public DateSpotLogoController logoController;

		/// <summary>
		/// True during the first pass (logo, no osawari). PlayOsawariAfterScenario sets it false
		/// before the second pass, and each step branches on it.
		/// </summary>
		private bool isFirst = true;
		private bool hasLevelUpScenario;

		private DateTransactionService.OsawariJson osawariJson;

		private GameObject initialBackgroundObj;

		// Use this for initialization
		private void Start()
		{
			dateFinishResultDao = new DateFinishResultDao();
			configurationDao = new ConfigurationDao();

			// A stored replay result takes priority. Otherwise the finished-date result supplies
			// the spot, the monster before the date and the optional level-up level.
			Option<DateReplayAlbumResult> dateReplayAlbumResultOption = MemoryStorageManager.Instance.PopLoad<DateReplayAlbumResult>(MemoryStorageManager.StorageKey.DateReplayAlbumResult);

			if (dateReplayAlbumResultOption.IsDefined())
			{
				DateReplayAlbumResult result = dateReplayAlbumResultOption.Get();

				dateSpot = result.dateSpot;
				monster = result.monster;
				playScenarioLevel = new Some<long>(result.playScenarioLevel);
				isReplay = true;
			}
			else
			{
				DateFinishResult result = dateFinishResultDao.Load().GetOrException();
				dateSpot = result.dateSpot;
				monster = result.beforeUserMonster.monster;
				playScenarioLevel = result.PlayScenarioLevel;
				isReplay = false;
			}

			// The top skip button shows outside osawari. CreateOsawari and DestroyOsawari swap it
			// with the bottom one.
			skipButton.gameObject.SetActive(true);
			skipButtonForBottom.gameObject.SetActive(false);

			CreateDateScenario();

			isFirst = true;

			PlayOsawariBeforeStory();
		}

		/// <summary>
		/// A replay leaves at once. A normal date fades out for 1 s before loading the result
		/// scene.
		/// </summary>
		public void Skip()
		{
			// forward to DateBonusResult if Date replay scene skips
			if (isReplay)
			{
				GotoDateBonusResult();
			}
			else
			{
				GlobalMenuManager.Instance.FadeOut(1.0f, () =>
				{
					GotoDateBonusResult();
				});
			}
		}

		private void PlayOsawariBeforeStory()
		{
			CreateStoryPlayer();

			// First GetDateScenario call of a pass. On the first pass this takes entry 0.
			DateScenario dateScenario = GetDateScenario();
			string json = MonsterResourceManager.Instance.ReadDateOsawariBeforeScenario(dateScenario.monsterId, dateScenario.level);

			Selririx.Moefan.Models.Entities.Story story = JsonReader.Deserialize<Selririx.Moefan.Models.Entities.Story>(json);
			storyPlayerController.Initialize(story, storyPlayerPosition, storyPlayerCameraDepth);
			storyPlayerController.SetBackgroundArea(dateSpot.area.backgroundImageId, "boss");
			storyPlayerController.SetDisplay(true, false);

			// The first pass plays the Date BGM, shows the area background behind the logo and,
			// after fade-in and the logo animation, hands off to OnLogoRendered. Later passes
			// clear the BGM key and go straight to the characters after fade-in.
			if (isFirst)
			{
				storyPlayerController.SetBGMKey(BGMKey.Date);
				initialBackgroundObj = QuestResourceManager.Instance.ReadAreaBackground(dateSpot.area.backgroundImageId, "normal");
				initialBackgroundContainer.AppendChild(initialBackgroundObj);
				logoController.Initialize(dateSpot.area.name, dateSpot.name);
				GlobalMenuManager.Instance.FadeIn(1.0f, () =>
				{
					logoController.Render(() =>
					{
						OnLogoRendered();
					});
				});
			}
			else
			{
				storyPlayerController.SetBGMKeyClear();
				GlobalMenuManager.Instance.FadeIn(1.0f, () =>
				{
					PlayOsawariBeforeStoryEnterOsawari();
				});
			}
		}

		private void OnLogoRendered()
		{
			logoController.gameObject.SetActive(false);
			transition.flip = false;
			// The listener is added only here, on the first pass, and serves both transition
			// directions. OnTransitionAction tells them apart by flip.
			transition.onTransitionComplete.AddListener(new UnityAction(OnTransitionAction));
			transition.Play();
		}

		private void OnTransitionAction()
		{
			if (!transition.flip)
			{
				StartCoroutine(PlayScenarioFromTransition());
			}
			else
			{
				PlayOsawariBeforeStoryEnterOsawari();
			}
		}

		/// <summary>
		/// Replaces the initial background with the loading heart and text and holds for 4 s. It
		/// then replays the transition flipped, and that completion enters
		/// PlayOsawariBeforeStoryEnterOsawari.
		/// </summary>
		private IEnumerator PlayScenarioFromTransition()
		{
			Destroy(initialBackgroundObj);
			gameObject.AppendChild(Instantiate(dateLoadingHeartPrefab));
			gameObject.AppendChild(Instantiate(dateLoadingTextPrefab));

			yield return new WaitForSeconds(4.0f);
			transition.flip = true;
			transition.FlipAnimationCurve();
			transition.Play();
		}

		private void PlayOsawariBeforeStoryEnterOsawari()
		{
			storyPlayerController.CharactersFadeIn(() =>
			{
				storyPlayerController.Play(() =>
				{
					// The first pass skips osawari and goes on to the after story. Later passes
					// hide the story UI and enter osawari.
					if (isFirst)
					{
						PlayOsawariAfterStory();
					}
					else
					{
						storyPlayerController.FadeOutUI(() =>
						{
							storyPlayerController.SetDisplay(true, true);
							GotoOsawari();
						});
					}
				});
			});
		}

		private void GotoOsawari()
		{
			//おさわり再生前にBGMを変える
			AudioClip bgm = StoryResourceManager.Instance.ReadBgm(BGMResourceKey.Osawari);
			AudioManager.PlayForBGM(bgm);

			CreateOsawari();

			// The center character comes from the current story player, which
			// PlayOsawariAfterStory later replaces, and is handed to the osawari controller.
			GameObject character = storyPlayerController.GetStoryCharacterObject(Story.Character.Position.Center);

			// Second GetDateScenario call of this pass. With five entries, the second pass reads
			// entry 3 here.
			DateScenario dateScenario = GetDateScenario();
			string json = MonsterResourceManager.Instance.ReadDateOsawariScenario(dateScenario.monsterId, dateScenario.level);
			osawariJson = JsonReader.Deserialize<DateTransactionService.OsawariJson>(json);

			Configuration configuration = configurationDao.LoadOrException();
			osawariController.swipeAddLoveValue = configuration.swipeAdditionalLoveValue;
			osawariController.tapAddLoveValue = configuration.tapAdditionalLoveValue;

			osawariController.Initialize(character, osawariJson, monster, backgroundSprite, osawariPlayerPosition, osawariPlayerCameraDepth);

			StartCoroutine(LevelUpScenarioOsawari());
		}

		private IEnumerator LevelUpScenarioOsawari()
		{
			// The love-max effect shows for 1.5 s before osawari starts. It is destroyed 1.4 s
			// after that, whether or not osawari has finished.
			GameObject loveMax = Instantiate(loveMaxPrefab, loveMaxPrefab.transform.position, loveMaxPrefab.transform.rotation) as GameObject;
			osawariController.gameObject.AppendChild(loveMax);
			yield return new WaitForSeconds(1.5f);

			osawariController.Play(() =>
			{
				// Once osawari ends, this restores the top skip button, removes the osawari object
				// and continues to the after story.
				storyPlayerController.SetDisplay(true, true);
				DestroyOsawari();
				PlayOsawariAfterStory();
			});

			yield return new WaitForSeconds(1.4f);
			Destroy(loveMax);
		}

		private void PlayOsawariAfterStory()
		{
			// Later passes rebuild the story player, so CreateStoryPlayer destroys the one used
			// around osawari. The first pass keeps its player and only swaps the story through
			// ResetStory.
			if (!isFirst)
			{
				CreateStoryPlayer();
			}

			DateScenario dateScenario = GetDateScenario();
			string json = MonsterResourceManager.Instance.ReadDateOsawariAfterScenario(dateScenario.monsterId, dateScenario.level);
			Selririx.Moefan.Models.Entities.Story story = JsonReader.Deserialize<Selririx.Moefan.Models.Entities.Story>(json);

			if (isFirst)
			{
				storyPlayerController.SetBGMKeyClear();
				storyPlayerController.ResetStory(story);
				PlayOsawariAfterScenario();
			}
			else
			{
				storyPlayerController.SetBGMKey(BGMKey.Date);
				storyPlayerController.Initialize(story, storyPlayerPosition, storyPlayerCameraDepth);
				storyPlayerController.SetBackgroundArea(dateSpot.area.backgroundImageId, "boss");
				GlobalMenuManager.Instance.FadeIn(1.0f, () =>
				{
					PlayOsawariAfterScenario();
				});
			}
		}

		private void PlayOsawariAfterScenario()
		{
			storyPlayerController.Play(() =>
			{
				storyPlayerController.FadeOutUI(() =>
				{
					// Another pass needs both a level-up and an entry left ahead. With five
					// entries the index is 2 after the first pass, and 2 < 4, so the second pass
					// runs. After the second pass the index is clamped at 4 and the result scene
					// loads.
					GlobalMenuManager.Instance.FadeOut(1.0f, () =>
					{
						//重複実行を防ぐ為にlastのDateScenarioを何回か表示するように変更
						if (hasLevelUpScenario && HasNextDateScenario())
						{
							isFirst = false;
							PlayOsawariBeforeStory();
						}
						else
						{
							GotoDateBonusResult();
						}
					});
				});
			});
		}

		private void GotoDateBonusResult()
		{
			if (isReplay)
			{
				SceneManager.Instance.Load(SceneNames.ScenarioAlbum);
			}
			else
			{
				SceneManager.Instance.Load(SceneNames.DateResult);
			}
		}

		private void CreateStoryPlayer()
		{
			//二回目以降は存在しているはずなので、削除から
			if (storyPlayerObject != null)
			{
				Destroy(storyPlayerObject);
			}

			storyPlayerObject = InstantiateAsChild(storyPlayerPrefab);
			storyPlayerController = storyPlayerObject.GetComponent<StoryPlayerController>();
		}

		private void CreateOsawari()
		{
			//おさわり中は左下に隠すボタン表示するのでSkipボタンを消す
			skipButton.gameObject.SetActive(false);
			skipButtonForBottom.gameObject.SetActive(true);

			if (osawariObject != null)
			{
				Destroy(osawariObject);
			}

			osawariObject = InstantiateAsChild(osawariPrefab);
			osawariController = osawariObject.GetComponent<DateOsawariController>();
		}

		private void DestroyOsawari()
		{
			skipButton.gameObject.SetActive(true);
			skipButtonForBottom.gameObject.SetActive(false);

			if (osawariObject != null)
			{
				Destroy(osawariObject);
			}
		}

		/// <summary>
		/// Two level-0 entries cover the first pass's two stories. A level-up adds three entries at
		/// that level, for the second pass's before story, osawari and after story. For example,
		/// level 3 gives levels [0, 0, 3, 3, 3].
		/// </summary>
		private void CreateDateScenario()
		{
			long monsterId = monster.GetImageId();
			dateScenarioList.Add(new DateScenario(monsterId, 0));
			dateScenarioList.Add(new DateScenario(monsterId, 0));
			if (playScenarioLevel.IsDefined())
			{
				hasLevelUpScenario = true;
				long playScenarioLevelValue = playScenarioLevel.Get();
				dateScenarioList.Add(new DateScenario(monsterId, (int)playScenarioLevelValue));
				dateScenarioList.Add(new DateScenario(monsterId, (int)playScenarioLevelValue));
				dateScenarioList.Add(new DateScenario(monsterId, (int)playScenarioLevelValue));
			}
		}

		/// <summary>
		/// Returns the entry at the index and then advances the index, clamping it at the last
		/// entry, so calls past the end keep returning the last entry. The list holds at least two
		/// entries by the time this is called.
		/// </summary>
		private DateScenario GetDateScenario()
		{
			DateScenario dateScenario = dateScenarioList[dateScenarioListIndex];
			dateScenarioListIndex++;
			if (dateScenarioListIndex >= dateScenarioList.Count)
			{
				dateScenarioListIndex = dateScenarioList.Count - 1;
			}
			return dateScenario;
		}

		/// <summary>
		/// True while an entry remains beyond the current index. Because of the clamp, this turns
		/// false once the last entry has been handed out.
		/// </summary>
		private bool HasNextDateScenario()
		{
			return dateScenarioListIndex < dateScenarioList.Count - 1;
		}
	}
}
