/*
 * Shows an owned-count label on a monster cell. It rebuilds the text only when the count has
 * changed since the last redraw. Visibility turns the Text component on or off and redraws when
 * the label is shown.
 */
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    public class CountInfoController : SelririxMonoBehaviour
    {
        public Text countText;

        private long count;
        public long Count
        {
            get
            {
                return count;
            }
            set
            {
                // Setting the same value skips the text rebuild. needUpdate starts false, so
                // setting a count of 0 after Awake never writes the text.
                if (count != value)
                {
                    needUpdate = true;
                }
                count = value;
                this.UpdateView();
            }
        }

        private bool visibility;
        public bool Visibility
        {
            get
            {
                return visibility;
            }
            set
            {
                visibility = value;
                countText.enabled = visibility;
                if (visibility)
                {
                    UpdateView();
                }
            }
        }

        private bool needUpdate;

        private void Awake()
        {
            count = 0L;
            this.Visibility = false;
        }

        private void UpdateView()
        {
            if (!needUpdate)
            {
                return;
            }
            // For a count of 12 this writes "x12" followed by the suffix. It then clears the flag
            // so later calls return early.
            countText.text = string.Format("x{0} 所持", count);
            needUpdate = false;
        }

        private void ResetView()
        {
           countText.text = string.Format("-- 所持");
        }
    }
}
