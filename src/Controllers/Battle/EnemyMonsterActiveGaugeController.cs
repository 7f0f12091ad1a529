/*
 * Wraps a UI Slider that shows an enemy gauge as a rate between 0 and 1, with methods to set it
 * and to show or hide the slider's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;

namespace Selririx.Moefan.Controllers.Battle
{
    public class EnemyMonsterActiveGaugeController : SelririxMonoBehaviour
    {
        public Slider slider;

        // Use this for initialization
        public void Start()
        {
            // The slider starts empty with a 0 to 1 range.
            slider.value = 0.0f;
            slider.minValue = 0.0f;
            slider.maxValue = 1.0f;
        }

        public void SetValue(float rate)
        {
            // The Slider clamps rate into the 0 to 1 range set in Start.
            slider.value = rate;
        }

        public void SetVisible()
        {
            slider.gameObject.SetActive(true);
        }

        public void SetInvisible()
        {
            slider.gameObject.SetActive(false);
        }
    }
}
