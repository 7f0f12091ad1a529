/*
 * Switches a Button between two images. SetFocus shows either normalImage or focusImage, hides the
 * other and points the Button's targetGraphic at the visible one, so its transition applies to
 * that image. Awake caches the Button and starts unfocused. IsFocused reports whether the focus
 * image is active.
 */
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common
{
    [RequireComponent(typeof(Button))]
    public class ButtonController : SelririxMonoBehaviour
    {
        public bool IsFocused { get { return focusImage.gameObject.activeSelf; } }

        public Image normalImage;
        public Image focusImage;

        private Button button;

        private void Awake()
        {
            button = GetComponent<Button>();
            SetFocus(false);
        }

        // Use this for initialization
        private void Start()
        {
        }

        // Update is called once per frame
        private void Update()
        {
        }

        public void SetFocus(bool focus)
        {
            if (focus)
            {
                focusImage.gameObject.SetActive(true);
                button.targetGraphic = focusImage;

                normalImage.gameObject.SetActive(false);
            }
            else
            {
                normalImage.gameObject.SetActive(true);
                button.targetGraphic = normalImage;
                focusImage.gameObject.SetActive(false);
            }
        }
    }
}
