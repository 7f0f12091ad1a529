/*
 * Fills the panel with one mission cell per mission of the given quest, then shows it; Hide only
 * deactivates the panel, so old cells stay until the next Show clears them.
 */
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.TeamOrganization;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Quest
{
    /// <summary>
    /// Quest cell long-press panel: one mission cell per mission of the pressed quest, shown while the cell is pressed.
    /// </summary>
    public class QuestInfoController : SelririxMonoBehaviour
    {
        public GameObject missionCellPrefab;
        public GameObject missionCellArea;

        public void Show(List<QuestMission> missions, long questId)
        {
            // Destroy takes effect at the end of the frame, so removing children inside this loop
            // does not disturb it.
            foreach (Transform child in missionCellArea.transform)
            {
                Destroy(child.gameObject);
            }
            foreach (QuestMission mission in missions)
            {
                // The prefab must carry a MissionCompleteController, or GetComponent returns null
                // here. An empty missions list shows an empty panel.
                missionCellArea.AppendChild(Instantiate(missionCellPrefab), false).GetComponent<MissionCompleteController>().SetMission(mission, questId);
            }
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
