/*
 * Writes a damage number with an optional CRITICAL tag and tints both texts according to the
 * element flags.
 */
namespace Selririx.Moefan.Controllers.Battle
{
    using Selririx.Framework;
    using UnityEngine;
    using UnityEngine.UI;

    public class DamageTextController : SelririxMonoBehaviour
    {
        public Text damageText;
        public Text additionalText;

        /// <summary>
        /// The texts are only recolored when a flag is set. With both flags set, the blue is
        /// applied last and wins. With neither, the colors are left as they were.
        /// </summary>
        public void SetDamage(long damage, bool isCritical, bool isEnhanceElement, bool isWeakElement)
        {
            this.damageText.text = string.Format("{0}", damage);
            if (isCritical)
            {
                this.additionalText.text = "CRITICAL";
            }
            else
            {
                // Clears the tag so a reused instance does not keep an earlier CRITICAL.
                this.additionalText.text = string.Empty;
            }
            if (isEnhanceElement)
            {
                Color red = new Color(1f, 0.5019608f, 0.6117647f);
                this.SetColor(this.damageText.gameObject, red);
                this.SetColor(this.additionalText.gameObject, red);
            }
            if (isWeakElement)
            {
                Color blue = new Color(0.6862745f, 0.80784315f, 0.9882353f);
                this.SetColor(this.damageText.gameObject, blue);
                this.SetColor(this.additionalText.gameObject, blue);
            }
        }

        private void SetColor(GameObject g, Color c)
        {
            // Needs a Text component on the given object; both callers pass the text fields' own
            // objects.
            g.GetComponent<Text>().color = c;
        }        
    }
}
