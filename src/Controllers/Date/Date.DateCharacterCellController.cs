/*
 * Tints this GameObject's Image: Awake caches the Image component once, and SetColor overwrites
 * its color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Date
{
    [RequireComponent(typeof(Image))]
    public class DateCharacterCellController : Framework.SelririxMonoBehaviour
    {
        private Image image;

        // Use this for initialization
        void Awake()
        {
            this.image = base.GetComponent<Image>();
        }

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Relies on Awake having run; called earlier, the cached image field is still null.
        /// </summary>
        public void SetColor(Color color)
        {
            this.image.color = color;
        }
    }
}
