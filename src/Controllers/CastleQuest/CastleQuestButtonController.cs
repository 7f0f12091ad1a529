/*
 * Drives one quest button on the castle quest map. Initalize stores the quest and a click callback
 * and sets the button's sprite and label. OnClick later hands that same stored quest back to the
 * callback, so the caller decides what a tap does.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.CastleQuest
{
    using Quest = Selririx.Moefan.Models.Entities.Quest;
    //====================================================================
    // カステルクエスト トップ クエストボタンコントローラ
    //====================================================================
    public class CastleQuestButtonController : SelririxMonoBehaviour
    {
        public Image image;
        public Button button;
        public Text text;
        private Quest quest;
        private Action<Quest> onClick;

        public void Initalize(Sprite sprite, Quest quest, bool needQuestPriority, Action<Quest> onClick)
        {
            image.overrideSprite = sprite;
            this.quest = quest;
            this.onClick = onClick;
            
            // The label shows the quest's priority number. When the number is not wanted, the Text
            // component is disabled instead of being given text.
            if (needQuestPriority)
            {
                text.text = StringExtensions.Formats("{0}", quest.priority);
            }
            else
            {
                text.enabled = false;
            }
        }

        public void OnClick()
        {
            // Reports the quest captured in Initalize, so Initalize must run before any tap.
            onClick.Invoke(quest);
        }

        public void SetVisible()
        {
            this.gameObject.SetActive(true);
        }
        
        public void SetInvisible()
        {
            this.gameObject.SetActive(false);
        }
    }
}
