// Rewritten from its callers: a mark icon (protect, favourite) on a monster cell.
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    /// <summary>
    /// One mark icon on a monster cell (protect or favourite).
    /// </summary>
    public class IconMarkInfoController : SelririxMonoBehaviour
    {
        public Image markImage;

        public void Show()
        {
            markImage.enabled = true;
        }

        public void Hide()
        {
            markImage.enabled = false;
        }

        public void SetView(Vector2 localPosition, Vector2 sizeDelta)
        {
            markImage.rectTransform.localPosition = localPosition;
            markImage.rectTransform.sizeDelta = sizeDelta;
        }
    }
}
