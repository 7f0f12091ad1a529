// Rewritten from its callers: the selected count shown on a monster cell.
using Selririx.Framework;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    /// <summary>
    /// How many of this cell's monster are selected, "x2".
    /// </summary>
    public class SelectedCountInfoController : SelririxMonoBehaviour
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
                count = value;
                countText.text = string.Format("x{0}", count);
            }
        }

        public bool Visibility
        {
            get
            {
                return countText.enabled;
            }
            set
            {
                countText.enabled = value;
            }
        }

        private void Awake()
        {
            this.Count = 0L;
            this.Visibility = false;
        }
    }
}
