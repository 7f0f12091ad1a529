/*
 * Keeps popup windows as children of this object. Create instantiates the prefab as a child and
 * returns its PopupWindowView, Exists looks for any such view here or below, and Delete asks each
 * direct child's view to dismiss itself.
 */
using UnityEngine;
using Selririx.Moefan.Views.UI.PopupWindow;

namespace Selririx.Moefan.Controllers.Common
{
    public class PopupWindowController : Selririx.Framework.SelririxMonoBehaviour
    {
        public GameObject popupWindowPrefab;

        public PopupWindowView Create(){
            return this.InstantiateAsChild (popupWindowPrefab).GetComponent<PopupWindowView> ();
        }

        public bool Exists(){
            var view = gameObject.GetComponentInChildren<PopupWindowView> ();
            return view != null;
        }

        public void Delete(){
            // Only direct children are visited here, while Exists also searches deeper
            // descendants.
            foreach (Transform transform in gameObject.transform) {
                var view = transform.GetComponent<PopupWindowView> ();
                view.Dismiss ();
            }
        }
    }
}
