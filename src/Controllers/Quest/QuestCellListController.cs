/*
 * Keeps the quest cells created under this object. SetQuestCellList instantiates one cell per
 * call, fills it and subscribes the tap, press and press-exit handlers. Reset destroys every child
 * and empties the list. After the cells are added, InitializeLongPressScrollRect hands the shared
 * scroll rect to each cell's long-press trigger.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Quest
{
    using Quest = Selririx.Moefan.Models.Entities.Quest;
    public class QuestCellListController : SelririxMonoBehaviour
    {
        public LongPressScrollRect longPressScrollRect;

        //Prefab
        public GameObject questCellPrefab;

        //Field
        private List<QuestCellController> questCellControllers;

        #region Unity Methods
        void Awake()
        {
            questCellControllers = new List<QuestCellController>();
        }
        #endregion

        public void SetQuestCellList(Quest quest, Action<QuestCellController> onTap, Action<QuestCellController> onPress, Action<QuestCellController> onPressExit, Area area)
        {
            GameObject go = InstantiateAsChild(questCellPrefab);

            QuestCellController ac = go.GetComponent<QuestCellController>();

            ac.SetQuest(quest, area);
            ac.onTap += onTap;
            ac.onPress += onPress;
            ac.onPressExit += onPressExit;

            questCellControllers.Add(ac);
        }

        public void Reset()
        {
            var children = transform.Cast<Transform>().ToList();

            children.ForEach(c => Destroy(c.gameObject));

            questCellControllers.Clear();
        }

        /// <summary>
        /// Reaches only the cells already in the list, so it must run after the SetQuestCellList
        /// calls. Each cell needs a LongPressEventTrigger component, or GetComponent yields null
        /// and the call fails.
        /// </summary>
        public void InitializeLongPressScrollRect()
        {
            // 初期化
            longPressScrollRect.Initialize();

            // EventTriggerにScrollRectを渡す
            // ※ EventTriggerはQuestCell.prefabにアタッチ
            questCellControllers
                .Map(c => c.GetComponent<LongPressEventTrigger>())
                .ForEach(t => t.SetLongPressScrollRect(longPressScrollRect));
        }

        /// <summary>
        /// Both lookups return None when no cells have been added since Awake or the last Reset.
        /// </summary>
        public Option<Button> GetFirstQuestTapButtonOption()
        {
            return questCellControllers.FirstOption().Map(c => c.GetTapButton());
        }

        public Option<Button> GetLastQuestTapButtonOption()
        {
            return questCellControllers.LastOption().Map(c => c.GetTapButton());
        }
    }
}
