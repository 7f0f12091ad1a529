// Rewritten from its callers: the rarity shown on a monster cell.
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    /// <summary>
    /// The rarity on a monster cell, "★3". It takes the second turn of the switch-fade animation,
    /// so it alternates with the level.
    /// </summary>
    public class RarityInfoController : SwitchFadeInfoController
    {
        public Text rarityText;

        private int rarity;

        protected override Text Target { get { return rarityText; } }

        protected override bool ShownFirst { get { return false; } }

        public int Rarity
        {
            get
            {
                return rarity;
            }
            set
            {
                rarity = value;
                rarityText.text = string.Format("★{0}", rarity);
            }
        }

        private void Awake()
        {
            this.Visibility = false;
        }
    }
}
