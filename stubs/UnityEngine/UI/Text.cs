// Stand-in for Unity's UnityEngine.UI.Text and Image: not Unity; a Text keeps its string (null reads as "") and estimates its width (characters of the longest line × fontSize × 0.6); an Image keeps its sprites and fill; nothing is drawn.
using System.Linq;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string value = "";

		public virtual string text { get { return value; } set { this.value = value ?? ""; } }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }
		public virtual float preferredWidth => value.Split('\n').Max(l => l.Length) * fontSize * 0.6f;
	}

	public class Image : MaskableGraphic
	{
		Sprite m_Sprite, m_OverrideSprite;
		float fill = 1;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; } set { m_OverrideSprite = value; } }
		public bool preserveAspect { get; set; }
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
	}
}
