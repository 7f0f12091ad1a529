// Rewritten from its callers: the plus value shown on a monster cell.
using Selririx.Framework;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    /// <summary>
    /// The sum of a monster's plus values, "+12". A monster with no plus shows nothing even while
    /// visible.
    /// </summary>
    public class PlusValueInfoController : SelririxMonoBehaviour
    {
        public Text plusValueText;

        private long totalPlusValue;
        private bool visibility;

        public long TotalPlusValue
        {
            get
            {
                return totalPlusValue;
            }
            set
            {
                totalPlusValue = value;
                UpdateView();
            }
        }

        public bool Visibility
        {
            get
            {
                return visibility;
            }
            set
            {
                visibility = value;
                UpdateView();
            }
        }

        private void Awake()
        {
            this.Visibility = false;
        }

        private void UpdateView()
        {
            plusValueText.text = string.Format("+{0}", totalPlusValue);
            plusValueText.enabled = visibility && totalPlusValue > 0;
        }
    }
}
