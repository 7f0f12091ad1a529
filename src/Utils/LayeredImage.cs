/*
 * Copies the inspector's sorting layer name and order onto the Renderer on the same object at
 * start, and through ExecuteInEditMode also in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Utils
{
    //Now this is only girl panel and button.
    [RequireComponent(typeof(Image))]
    [ExecuteInEditMode]
    public class LayeredImage : Selririx.Framework.SelririxMonoBehaviour
    {
        [SerializeField, SortingLayer]
        public string layerName;

        [SerializeField]
        public int sortingOrder;

        // Use this for initialization
        void Start()
        {

            Image image = GetComponent<Image>();
            image.GetComponent<Renderer>().sortingLayerName = layerName;
            image.GetComponent<Renderer>().sortingOrder = sortingOrder;
        }
    }

}
