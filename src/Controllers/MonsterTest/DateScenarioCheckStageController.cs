/*
 * Plays a date story sequence from local JSON files as a test stage. OnPlayButton saves the typed
 * monster ID and love level, builds a list of scenario entries and starts the first pass: logo,
 * transition, the OsawariBefore story, then straight into the OsawariAfter story. If a non-zero
 * level was entered, one more pass follows: OsawariBefore, the osawari interaction with the
 * love-max effect, then OsawariAfter. After that the scene reloads. Every story or osawari step
 * takes its entry from GetDateScenario, which advances a shared index, so the order of these calls
 * decides which level each file comes from.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using JsonFx.Json;

namespace Selririx.Moefan.Controllers.MonsterTest {
  public class DateScenarioCheckStageController : SelririxMonoBehaviour {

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
    private GameObject initialBackgroundObj;

    private GameObject storyPlayerObject;
    private GameObject osawariObject;
    private StoryPlayerController storyPlayerController;
    private DateOsawariController osawariController;
    private ConfigurationDao configurationDao;

    public DateSpotLogoController logoController;

    /// <summary>
    /// Index of the next entry GetDateScenario hands out; it is clamped to the last entry, so calls
    /// past the end keep returning that entry.
    /// </summary>
    private int dateScenarioListIndex = 0;
    /// <summary>
    /// True only when a non-zero love level was entered; together with HasNextDateScenario it
    /// decides whether PlayOsawariAfterScenario starts another pass or reloads the scene.
    /// </summary>
    private bool hasLevelUpScenario = false;
    /// <summary>
    /// True during the first pass, which has no osawari step and shows the logo and transition;
    /// later passes fade straight into the story and include osawari.
    /// </summary>
    private bool isFirst = true;
    private Services.DateTransactionService.OsawariJson osawariJson;
    public InputField monsterIdText;
    public InputField loveLevelText;

    /// <summary>
    /// One set of scenario files to read: the folder ID and the level that prefixes each file name.
    /// </summary>
    private class DateScenario{
      public long monsterId;
      public int level;
      public DateScenario(long monsterId, int level){
        this.monsterId = monsterId;
        this.level = level;
      }
    }
    private List<DateScenario> dateScenarioList = new List<DateScenario>();

    public long GetMonsterId(){
      return long.Parse(monsterIdText.text);
    }
    public int GetScenarioLevel(){
      return int.Parse(loveLevelText.text);
    }
    public void Start () {
      Option<long> lastMonsterId = MemoryStorageManager.Instance.PopLoad<long>("DateScenarioCheck.monsterId");
      Option<int> lastLoveLevel = MemoryStorageManager.Instance.PopLoad<int>("DateScenarioCheck.loveLevel");

      if (lastMonsterId.IsDefined()) {
        monsterIdText.text = "{0}".Formats(lastMonsterId.Get());
      }
      if (lastLoveLevel.IsDefined()) {
        loveLevelText.text = "{0}".Formats(lastLoveLevel.Get());
      }

    }
    public void OnPlayButton () {
      // Both fields are parsed here, so bad input throws before any scenario is built; Start
      // restores the saved values after the scene reloads.
      MemoryStorageManager.Instance.Save<long>("DateScenarioCheck.monsterId", GetMonsterId());
      MemoryStorageManager.Instance.Save<int>("DateScenarioCheck.loveLevel", GetScenarioLevel());
      configurationDao = new ConfigurationDao();
      // The list must exist before PlayOsawariBeforeStory makes the first GetDateScenario call.
      CreateDateScenario();
      isFirst = true;
      PlayOsawariBeforeStory();
    }
    private void PlayOsawariBeforeStory () {
      CreateStoryPlayer();
      DateScenario dateScenario = GetDateScenario();
      Story storyBefore = ReadLocalStory(dateScenario.monsterId, dateScenario.level, "OsawariBefore");
      storyPlayerController.Initialize(storyBefore, storyPlayerPosition, storyPlayerCameraDepth);

      storyPlayerController.SetBackgroundArea(10, "boss");
      storyPlayerController.SetDisplay (chara:true , bg:false);
      // The first pass sets the BGM, initial background and logo, then continues through
      // OnLogoRendered and the transition; later passes only fade in and go straight to the story.
      if(isFirst){
        storyPlayerController.SetBGMKey(BGMKey.Date);
        initialBackgroundObj = QuestResourceManager.Instance.ReadAreaBackground(10, "normal");
        initialBackgroundContainer.AppendChild(initialBackgroundObj);
        logoController.Initialize("仮魔界", "仮の場所");
        GlobalMenuManager.Instance.FadeIn(1f, ()=>{
          logoController.Render(()=>{
            OnLogoRendered();
          });
        });
      }else{
        storyPlayerController.SetBGMKeyClear();
        GlobalMenuManager.Instance.FadeIn(1, ()=>{
          PlayOsawariBeforeStoryEnterOsawari();
        });
      }
    }
    private void OnLogoRendered () {
      logoController.gameObject.SetActive(false);
      transition.flip = false;
      // One listener handles both halves of the transition, and OnTransitionAction tells them
      // apart by transition.flip.
      transition.onTransitionComplete.AddListener(()=>{
        OnTransitionAction();
      });
      transition.Play();
    }
    private void OnTransitionAction () {
      // With flip false, the first half has ended, so the loading items are shown and the flipped
      // half runs; with flip true, the flipped half has ended, so the story starts.
      if(!transition.flip){
        StartCoroutine(PlayScenarioFromTransition());
      }else{
        PlayOsawariBeforeStoryEnterOsawari();
      }
    }
    private IEnumerator PlayScenarioFromTransition () {
      Destroy(initialBackgroundObj);
      base.gameObject.AppendChild(
        Instantiate(dateLoadingHeartPrefab)
      );
      base.gameObject.AppendChild(
        Instantiate(dateLoadingTextPrefab)
      );
      // The loading heart and text stay for four seconds, then the flipped transition plays and
      // its completion callback resumes the flow.
      yield return new WaitForSeconds(4f);
      transition.flip = true;
      transition.FlipAnimationCurve();
      transition.Play();
    }
    private void PlayOsawariBeforeStoryEnterOsawari () {
      storyPlayerController.CharactersFadeIn(()=>{
        storyPlayerController.Play(()=>{
          // The first pass skips osawari and goes directly to the after story; later passes fade
          // out the story UI, show the background as well, and enter osawari.
          if (isFirst) {
            PlayOsawariAfterStory();
          } else {
            storyPlayerController.FadeOutUI(()=>{
              storyPlayerController.SetDisplay (chara:true , bg:true);
              GotoOsawari();
            });
          }
        });
      });
    }
    private void GotoOsawari () {
      AudioClip audio = StoryResourceManager.Instance.ReadBgm(BGMResourceKey.Osawari);
      AudioManager.PlayForBGM(audio);

      CreateOsawari();
      GameObject characterObj = storyPlayerController.GetStoryCharacterObject(Story.Character.Position.Center);
      // In a later pass this is the second GetDateScenario call, so it reads the middle level-up
      // entry.
      DateScenario dateScenario = GetDateScenario();
      string osawariJsonStr = ReadLocalScenarioText (dateScenario.monsterId, dateScenario.level, "Osawari");
      osawariJson = JsonReader.Deserialize<Services.DateTransactionService.OsawariJson>(osawariJsonStr.ToString());
      Monster monster = new Monster();
      monster.id = dateScenario.monsterId;
      monster.name = "仮魔界の人";
      // The swipe and tap love increments come from the stored configuration and are set before
      // Initialize.
      Models.Entities.Configuration _conf = configurationDao.LoadOrException(null);
      osawariController.swipeAddLoveValue = _conf.swipeAdditionalLoveValue;
      osawariController.tapAddLoveValue = _conf.tapAdditionalLoveValue;
      osawariController.Initialize(characterObj, osawariJson, monster, backgroundSprite, osawariPlayerPosition, osawariPlayerCameraDepth);
      StartCoroutine(LevelUpScenarioOsawari());
    }
    /// <summary>
    /// Shows the love-max effect on the osawari object, waits 1.5 s and starts osawari play. The
    /// effect is destroyed 1.4 s later whether or not play has ended, because the destroy is not
    /// tied to the play callback.
    /// </summary>
    private IEnumerator LevelUpScenarioOsawari () {
      GameObject loveMax = (GameObject)Instantiate(loveMaxPrefab, loveMaxPrefab.transform.position, loveMaxPrefab.transform.rotation);
      osawariController.gameObject.AppendChild(loveMax);
      yield return new WaitForSeconds (1.5f);
      osawariController.Play(()=>{
        storyPlayerController.SetDisplay (chara:true , bg:true);
        DestroyOsawari();
        PlayOsawariAfterStory();
      });
      yield return new WaitForSeconds (1.4f);
      Destroy(loveMax);
    }
    private void PlayOsawariAfterStory () {
      // On a later pass the existing player is replaced by a new one; on the first pass the same
      // player is reused through ResetStory.
      if (!isFirst) {
        CreateStoryPlayer();
      }
      DateScenario dateScenario = GetDateScenario();
      Story storyAfter = ReadLocalStory(dateScenario.monsterId, dateScenario.level, "OsawariAfter");
      if (isFirst) {
        storyPlayerController.SetBGMKeyClear();
        storyPlayerController.ResetStory(storyAfter);
        PlayOsawariAfterScenario();
      } else {
        storyPlayerController.SetBGMKey(BGMKey.Date);
        storyPlayerController.Initialize(storyAfter, storyPlayerPosition, storyPlayerCameraDepth);


        storyPlayerController.SetBackgroundArea(10, "boss");
        GlobalMenuManager.Instance.FadeIn(1, ()=>{
          PlayOsawariAfterScenario();
        });
      }
    }
    private void PlayOsawariAfterScenario () {
      // When the story and its UI have faded out, the screen fades out, and then either another
      // pass starts or the scene reloads.
      storyPlayerController.Play(()=>{
        storyPlayerController.FadeOutUI(()=>{
			GlobalMenuManager.Instance.FadeOut(1,()=>{
			  // Worked case: level 3 gives five entries. The first pass uses entries 0 and 1,
			  // leaving the index at 2, and 2 < 4 starts a pass. That pass uses entries 2, 3 and
			  // 4, the index clamps at 4, and 4 < 4 ends it. Level 0 always ends after the first
			  // pass.
			  if (hasLevelUpScenario && HasNextDateScenario()) {
				isFirst = false;
				PlayOsawariBeforeStory();
			  } else {
				GotoDateBonusResult();
			  }
			});
        });
      });
    }
    private void GotoDateBonusResult () {
      // Reloads this same scene, and Start then restores the saved inputs.
      Application.LoadLevel("DateScenarioCheck");
    }
    /// <summary>
    /// Destroys any earlier player object so only one StoryPlayerController is driven at a time.
    /// </summary>
    private void CreateStoryPlayer () {
      if(storyPlayerObject != null){
        Destroy(storyPlayerObject);
      }
      storyPlayerObject = base.InstantiateAsChild(storyPlayerPrefab);
      storyPlayerController = storyPlayerObject.GetComponent<StoryPlayerController> ();
    }
    private void CreateOsawari () {
      if(osawariObject != null){
        Destroy(osawariObject);
      }
      osawariObject = base.InstantiateAsChild(osawariPrefab);
      osawariController = osawariObject.GetComponent<DateOsawariController> ();
    }
    private void DestroyOsawari () {
      if(osawariObject != null){
        Destroy(osawariObject);
      }
    }
    /// <summary>
    /// Two level-0 entries serve the first pass (OsawariBefore, OsawariAfter). A non-zero level
    /// appends three more for the later pass (OsawariBefore, Osawari, OsawariAfter). Each entry
    /// uses the ID from GetImageId for the typed monster.
    /// </summary>
    private void CreateDateScenario () {
      Monster monster = new Monster();
      monster.id = GetMonsterId();
      monster.name = "仮魔界の人";
      dateScenarioList.Add(new DateScenario(monster.GetImageId(), 0));
      dateScenarioList.Add(new DateScenario(monster.GetImageId(), 0));

      int loveLevel = GetScenarioLevel();
      if(loveLevel == 0){
        hasLevelUpScenario = false;
      }else{
        hasLevelUpScenario = true;
        dateScenarioList.Add(new DateScenario(monster.GetImageId(), loveLevel));
        dateScenarioList.Add(new DateScenario(monster.GetImageId(), loveLevel));
        dateScenarioList.Add(new DateScenario(monster.GetImageId(), loveLevel));
      }
    }
    /// <summary>
    /// Returns the entry at the index and then advances it; for example, with two entries the third
    /// call returns entry 1 again.
    /// </summary>
    private DateScenario GetDateScenario () {
      var dateScenario = dateScenarioList[dateScenarioListIndex];
      dateScenarioListIndex++;

      if(dateScenarioListIndex >= dateScenarioList.Count){
        dateScenarioListIndex = dateScenarioList.Count - 1;
      }
      return dateScenario;
    }
    /// <summary>
    /// True while at least one entry remains after the current index.
    /// </summary>
    private bool HasNextDateScenario () {
      return dateScenarioListIndex < dateScenarioList.Count - 1;
    }
    private string ReadLocalScenarioText (long monsterId, long loveLevel, string fileType) {
      string specialFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
      string folderPath = "{0}/デートシナリオ出力先".Formats(specialFolderPath);
      // For example, ID 42, level 3 and type Osawari read <folder>/0000000042/3_Osawari.json.
      string filePath = "{0}/{1:d10}/{2}_{3}.json".Formats(folderPath, monsterId, loveLevel, fileType);
      return File.ReadAllText (filePath);
    }
    /// <summary>
    /// A missing file or invalid JSON throws here and stops the sequence at that step.
    /// </summary>
    private Story ReadLocalStory (long monsterId, long loveLevel, string fileType) {
      string jsonString = ReadLocalScenarioText (monsterId, loveLevel, fileType);
      return JsonReader.Deserialize<Story>(jsonString);
    }
    public void GoToDateResultCheck(){
      Application.LoadLevel("DateResultCheck");
    }
  }
}
