using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Quest
{
    /// <summary>
    /// Quest top background: the selected area's background while its quests are shown, none on the area list.
    /// </summary>
    public class QuestTopBackgroundController : SelririxMonoBehaviour
    {
        private GameObject areaBackgroundObject;

        public void ChangeArea(Area area)
        {
            ReturnArea();
            areaBackgroundObject = QuestResourceManager.Instance.ReadAreaBackground(area.backgroundImageId, "normal");
            gameObject.AppendChild(areaBackgroundObject, false);
        }

        public void ReturnArea()
        {
            if (areaBackgroundObject != null)
            {
                Destroy(areaBackgroundObject);
                areaBackgroundObject = null;
            }
        }
    }
}
