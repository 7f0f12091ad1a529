/*
 * Replays the end-of-date result for one monster as a test stage. Start restores the monster ID
 * and great/good toggle that MemoryStorageManager kept across the last scene reload. OnPlayButton
 * saves them again, reads the matching talk JSON from a folder on the desktop and sets the
 * character emote. After a one-second fade it plays the result text animation. When that animation
 * finishes, the talk balloon is shown and isDateEnd lets the next mouse press reload the scene,
 * where Start picks the saved values back up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using TextFx.LegacyContent;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using JsonFx.Json;

namespace Selririx.Moefan.Controllers.MonsterTest {
  public class DateResultCheckStageController : SelririxMonoBehaviour {

    public CharacterTalkBalloonController characterTalkBalloonController;
    public GameObject uiEffectContainer;
    public InputField monsterId;
    public Toggle dateResult;

    public GameObject resultGreatTextPrefab;
    public GameObject resultGoodTextPrefab;

    /// <summary>
    /// Set only in the result animation's completion callback, so OnGUI ignores clicks until the
    /// animation and talk have started.
    /// </summary>
    private bool isDateEnd = false;

    /// <summary>
    /// Shape of the talk JSON: JsonReader maps the keys timeLine, talk and voice onto these fields,
    /// and DateResultScenarioTalk passes them to the balloon.
    /// </summary>
    public class DateResultTalk{
      public string timeLine;
      public string talk;
      public string voice;
    }
    private DateResultTalk dateResultTalk;
    private GameObject resultTextPrefab;
    /// <summary>
    /// Added to the world X of the right screen edge to get the text's end position; for example,
    /// an edge at 4.0 gives 2.7.
    /// </summary>
    private readonly float resultTextPosDiffX = -1.3f;

    /// <summary>
    /// Throws on empty or non-numeric text, which stops OnPlayEffect at its first line before
    /// anything is saved.
    /// </summary>
    private long GetMonsterId(){
      return long.Parse(monsterId.text);
    }
    private bool IsGreat(){
      return dateResult.isOn;
    }

    public void Start () {
      // When nothing was stored, the input fields keep the values set on the component.
      Option<long> lastMonsterId = MemoryStorageManager.Instance.PopLoad<long>("DateResultCheck.monsterId");
      Option<bool> lastDateResult = MemoryStorageManager.Instance.PopLoad<bool>("DateResultCheck.isGreat");
      if (lastMonsterId.IsDefined()) {
        monsterId.text = "{0}".Formats(lastMonsterId.Get());
      }
      if (lastDateResult.IsDefined()) {
        dateResult.isOn = lastDateResult.Get();
      }
    }
    public void OnPlayButton () {
      StartCoroutine(OnPlayEffect());
    }
    private IEnumerator OnPlayEffect () {
      MemoryStorageManager.Instance.Save<long>("DateResultCheck.monsterId", GetMonsterId());
      MemoryStorageManager.Instance.Save<bool>("DateResultCheck.isGreat", IsGreat());
      GlobalMenuManager.Instance.FadeIn(1f);
      AudioManager.Stop(false);
      // Runs before the wait so the JSON is read and the prefab chosen while the fade plays; a
      // missing file throws here and Render never runs.
      Initialize();
      yield return new WaitForSeconds(1f);
      Render();
    }
    private void Initialize () {
      InitializeScenario();
      InitializeEmote();
    }
    private void InitializeScenario () {
      string dateResultTalkStr = string.Empty;
      long monsterId = GetMonsterId();
      if(IsGreat()){
        dateResultTalkStr = ReadLocalScenarioText(monsterId, "date_result_great");
        resultTextPrefab = resultGreatTextPrefab;
      }else{
        dateResultTalkStr = ReadLocalScenarioText(monsterId, "date_result_good");
        resultTextPrefab = resultGoodTextPrefab;
      }
      dateResultTalk = JsonReader.Deserialize<DateResultTalk>(dateResultTalkStr);
    }
    private string ReadLocalScenarioText (long monsterId, string fileType) {
      string specialFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
      string folderPath = "{0}/デートシナリオ出力先".Formats(specialFolderPath);
      // {1:d10} zero-pads the ID to ten digits, so monster 123 with a great result reads <desktop
      // folder>/0000000123/date_result_great.json.
      string filePath = "{0}/{1:d10}/{2}.json".Formats(folderPath, monsterId, fileType);
      string jsonString = File.ReadAllText (filePath);
      return jsonString;
    }
    private void InitializeEmote () {
      long monsterId = GetMonsterId();
      characterTalkBalloonController.SetCharacterEmote(monsterId, false);
    }
    private void Render () {
      AudioClip audioClip = AudioResourceManager.Instance.ReadME(MEKey.DateFinish);
      AudioManager.PlayForSE(audioClip);
      GameObject textRendererObj = InstantiateAsChild(resultTextPrefab, resultTextPrefab.transform.position, resultTextPrefab.transform.rotation , destroyAwakeComponent:false);
      EffectManager resultText = textRendererObj.GetComponent<EffectManager>();
      // World X of the viewport's top-right corner, which is the right screen edge for the main
      // camera.
      var prefabWith = Camera.main.ViewportToWorldPoint(Vector2.one).x;
      // Overwrites the end position of the first action of the first animation on the instantiated
      // copy, so the text stops at the same offset from the right edge at any screen width.
      resultText.GetAnimation(0).GetAction(0).m_end_pos.Values[0] = Vector3.right * (prefabWith + resultTextPosDiffX);
      resultText.PlayAnimation(()=>{
        DateResultScenarioTalk();
        isDateEnd = true;
      });
    }
    private void DateResultScenarioTalk () {
      long monsterId = GetMonsterId();
      // The balloon shows this fixed name, not one read from data.
      string monsterName = "仮魔界の人";
      characterTalkBalloonController.DisplayOn(monsterId, monsterName, dateResultTalk.timeLine, dateResultTalk.talk, dateResultTalk.voice, null);
    }
    /// <summary>
    /// Any mouse press after isDateEnd reloads this scene, and Start then restores the values saved
    /// in OnPlayEffect.
    /// </summary>
    private void OnGUI () {
      if(Event.current.type == EventType.MouseDown && isDateEnd){
        Application.LoadLevel("DateResultCheck");
      }
    }
  }
}
