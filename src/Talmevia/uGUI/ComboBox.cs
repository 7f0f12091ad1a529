// Written from its caller (SoundPlayCheckController): the drop-down list holding ComboBoxItems and the one selected.
using System.Collections.Generic;
using UnityEngine;

namespace Talmevia.uGUI {
    /// <summary>
    /// Drop-down list of items; SelectedIndex is the chosen item (the first once items are added).
    /// </summary>
    public class ComboBox : MonoBehaviour {
        List<ComboBoxItem> _items = new List<ComboBoxItem>();

        public int SelectedIndex { get; set; }

        public ComboBoxItem[] Items {
            get { return _items.ToArray(); }
        }

        public void AddItems(params string[] captions) {
            foreach (var caption in captions)
                _items.Add(new ComboBoxItem(caption));
        }
    }
}
