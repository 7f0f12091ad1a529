/*
 * Test screen for inspecting a monster's touch area on the emote panel. OnChangeEmoteCharacter
 * loads the typed monster into the panel and makes every object tagged CollisionPanel half
 * transparent. It then fills the four fields from the panel named AllPanel. Update refreshes those
 * fields every frame from the same panel. UpdateTouchPosition also writes a tab-separated line of
 * the values into copyAndPeast for copying.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Home;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Data;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Services;
using JsonFx.Json;

namespace Selririx.Moefan.Controllers.MonsterTest {
  public class MonsterHomePositionCheckController : SelririxMonoBehaviour {

    public EmoteCharacterPanelController emoteCharacterPanelController;

    public InputField positionBodyX;
    public InputField positionBodyW;
    public InputField positionBodyY;
    public InputField positionBodyH;

    public Text copyAndPeast;

    public InputField monsterIdText;

    public void OnChangeEmoteCharacter () {
      // Throws on empty or non-numeric text before the panel is touched.
      long monsterId = long.Parse(monsterIdText.text);
      SetEmoteMonster(monsterId);
    }
    private void SetEmoteMonster(long monsterId){
      emoteCharacterPanelController.Initialize(monsterId, 5);
      //今他の部分でタッチ判定使ってないので、使うときにしか表示しない
      GameObject[] collisionPanels = GameObject.FindGameObjectsWithTag("CollisionPanel");
      foreach(GameObject collisionPanelGameObj in collisionPanels){
        Color c = collisionPanelGameObj.GetComponent<Image>().color;
        // Only alpha changes, to 0.5, so each touch panel stays visible but see-through over the
        // character.
        c.a = 0.5f;
        collisionPanelGameObj.GetComponent<Image>().color = c;
        RectTransform rectTransform = collisionPanelGameObj.GetComponent<RectTransform>();
        Vector2 sizeDelta = rectTransform.sizeDelta;
        Vector2 anchoredPosition = rectTransform.anchoredPosition;
        string name = collisionPanelGameObj.name;
        // Only AllPanel feeds the fields; other tagged panels only get the alpha change.
        if(name == "AllPanel"){
          positionBodyX.text = "{0}".Formats(anchoredPosition .x);
          positionBodyW.text ="{0}".Formats(sizeDelta.x);
          positionBodyY.text = "{0}".Formats(anchoredPosition.y);
          positionBodyH.text = "{0}".Formats (sizeDelta.y);
        }
      }
    }
    public void UpdateTouchPosition () {
      UpdateCollisionPanelPosition();
      SetCurrentForCopy();
    }
    /// <summary>
    /// While an AllPanel exists, this overwrites the fields every frame, so they always show its
    /// current RectTransform values.
    /// </summary>
    public void Update() {
      UpdateCollisionPanelPosition();
    }
    private void UpdateCollisionPanelPosition () {
      // If no tagged object is found, the loop does nothing and the fields keep their text.
      GameObject[] collisionPanels = GameObject.FindGameObjectsWithTag("CollisionPanel");
      foreach(GameObject collisionPanelGameObj in collisionPanels){
        RectTransform rectTransform = collisionPanelGameObj.GetComponent<RectTransform>();
        Vector2 sizeDelta = rectTransform.sizeDelta;
        Vector2 anchoredPosition = rectTransform.anchoredPosition;
        string name = collisionPanelGameObj.name;
        if(name == "AllPanel"){
          positionBodyX.text = "{0}".Formats (anchoredPosition .x);
          positionBodyW.text = "{0}".Formats (sizeDelta .x);
          positionBodyY.text = "{0}".Formats (anchoredPosition .y);
          positionBodyH.text = "{0}".Formats (sizeDelta .y);
        }
      }
    }
    /// <summary>
    /// UpdateTouchPosition refreshes the fields first, so this line uses the current panel values.
    /// </summary>
    private void SetCurrentForCopy () {
      // Order is X, Y, W, H, unlike the X, W, Y, H order of the fields; for example, 10, 20, 300,
      // 400 becomes 10, 20, 300 and 400 separated by tabs, followed by CRLF.
      string text = "{0}\t{1}\t{2}\t{3}".Formats (positionBodyX.text, positionBodyY.text, positionBodyW.text, positionBodyH.text);
      copyAndPeast.text = "{0}\r\n".Formats(text);
    }

    public void OnTapCopyButton(){
    }
  }
}
