// Stand-in for the two body buttons of the popup window prefab (no prefab file exists): Image + Button objects under
// the button layout, wired to OnPushButton1 and OnPushButton2; a slot without an action (its Image off) ignores taps.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.UI.PopupWindow
{
    public static class PopupWindowButtons
    {
        public static List<Image> Create(PopupWindowView view)
        {
            var images = new List<Image>();
            foreach (UnityAction push in new UnityAction[] { view.OnPushButton1, view.OnPushButton2 })
            {
                var go = new GameObject("Button" + (images.Count + 1));
                go.transform.SetParent(view.buttonHorizontalLayout.transform, false);
                var image = go.AddComponent<Image>();
                image.enabled = false;
                go.AddComponent<Button>().onClick.AddListener(() => { if (image.enabled) push(); });
                images.Add(image);
            }
            return images;
        }
    }
}
