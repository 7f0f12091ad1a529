/*
 * Shows an area's background under this object and runs timed effects on it: fading an overlay
 * panel to translucent black, shaking the field, and swapping the "normal" background for the
 * "boss" one. Each coroutine waits as long as its tween, so callers that yield on it resume after
 * the effect. Initialize must run first, because ChangeBossField reads area and backObj.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
    public class FieldController : SelririxMonoBehaviour
    {
        public Image fadeOutPanelImage;
        private GameObject backObj;
        /// <summary>
        /// Target overlay color: black at 75% alpha.
        /// </summary>
        private Color paintingColor = new Color(0, 0, 0, 0.75f);
        private Area area;

        public void Initialize(Area area)
        {
            this.area = area;
            backObj = QuestResourceManager.Instance.ReadAreaBackground(area.backgroundImageId, "normal");
            gameObject.AppendChild(backObj, false);
        }

        public IEnumerator PaintWithFading(float time = 0)
        {
            iTween.ColorTo(fadeOutPanelImage.gameObject, paintingColor, time);
            yield return new WaitForSeconds(time);
        }

        public IEnumerator ShakeField(float power, float time = 0)
        {
            iTween.ShakePosition(gameObject, new Vector3(power, power), time);
            yield return new WaitForSeconds(time);
        }

        public IEnumerator ChangeBossField(float time = 0)
        {
            GameObject temp = backObj;
            backObj = QuestResourceManager.Instance.ReadAreaBackground(area.backgroundImageId, "boss");
            gameObject.AppendChild(backObj, false);
            // Moving the old background to the last sibling draws it over the new one, so its
            // fade-out reveals the boss background before it is destroyed.
            temp.transform.SetAsLastSibling();
            iTween.FadeTo(temp, 0, time);
            yield return new WaitForSeconds(time);
            Destroy(temp);
        }
    }
}
