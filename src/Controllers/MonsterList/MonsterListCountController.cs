/*
 * Shows a count as current, slash and total labels: SetCount shows all three and writes both
 * numbers, while SetCountOff hides all three without clearing their text.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList
{
    public class MonsterListCountController : SelririxMonoBehaviour
    {
        public Text currentText;
        public Text slashText;
        public Text totalText;

        /// <summary>
        /// The slash label is only made visible; its text is never set here.
        /// </summary>
        public void SetCount(int currentCount, long totalCount)
        {
            currentText.gameObject.SetActive(true);
            slashText.gameObject.SetActive(true);
            totalText.gameObject.SetActive(true);
            currentText.text = string.Format("{0}", currentCount);
            totalText.text = string.Format("{0}", totalCount);
        }

        public void SetCountOff()
        {
            currentText.gameObject.SetActive(false);
            slashText.gameObject.SetActive(false);
            totalText.gameObject.SetActive(false);
        }
    }
}
