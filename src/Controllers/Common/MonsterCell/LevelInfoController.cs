// Rewritten from its callers: the level shown on a monster cell.
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    /// <summary>
    /// The level on a monster cell, "Lv.12", or "Lv.MAX" once the level is at its cap. It takes
    /// the first turn of the switch-fade animation.
    /// </summary>
    public class LevelInfoController : SwitchFadeInfoController
    {
        public Text levelText;

        private int level;
        private bool isMax;

        protected override Text Target { get { return levelText; } }

        protected override bool ShownFirst { get { return true; } }

        public int Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
                UpdateView();
            }
        }

        public bool IsMax
        {
            get
            {
                return isMax;
            }
            set
            {
                isMax = value;
                UpdateView();
            }
        }

        private void Awake()
        {
            this.Visibility = false;
        }

        private void UpdateView()
        {
            levelText.text = isMax ? "Lv.MAX" : string.Format("Lv.{0}", level);
        }
    }
}
