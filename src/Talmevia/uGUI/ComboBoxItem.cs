/*
 * Holds one combo-box entry: a caption, an optional sprite and a disabled flag, all serialized by
 * Unity, plus an OnSelect callback. Each constructor fills a subset of these, and unset fields
 * keep their defaults of null or false. Setting Caption, Image or IsDisabled through the
 * properties invokes the OnUpdate hook so whatever listens can refresh the entry; constructors
 * write the fields directly and never fire it.
 */
using UnityEngine;

namespace Talmevia.uGUI {
    /// <summary>
    /// Item within ComboBox
    /// </summary>
    [System.Serializable]
    public class ComboBoxItem {
        [SerializeField]
        string _caption;
        [SerializeField]
        Sprite _image;
        [SerializeField]
        bool _isDisabled;

        /// <summary>
        /// Public callback for choosing this item; may stay null.
        /// </summary>
        public System.Action OnSelect;
        /// <summary>
        /// Internal, so only code in the same assembly can attach the refresh hook.
        /// </summary>
        internal System.Action OnUpdate;

        public ComboBoxItem(string caption) {
            _caption = caption;
        }

        public ComboBoxItem(Sprite image) {
            _image = image;
        }

        public ComboBoxItem(string caption, bool disabled) {
            _caption = caption;
            _isDisabled = disabled;
        }

        public ComboBoxItem(Sprite image, bool disabled) {
            _image = image;
            _isDisabled = disabled;
        }

        public ComboBoxItem(string caption, Sprite image, bool disabled) {
            _caption = caption;
            _image = image;
            _isDisabled = disabled;
        }

        public ComboBoxItem(string caption, Sprite image, bool disabled, System.Action onSelect) {
            _caption = caption;
            _image = image;
            _isDisabled = disabled;
            OnSelect = onSelect;
        }

        public ComboBoxItem(string caption, Sprite image, System.Action onSelect) {
            _caption = caption;
            _image = image;
            OnSelect = onSelect;
        }

        public ComboBoxItem(string caption, System.Action onSelect) {
            _caption = caption;
            OnSelect = onSelect;
        }


        public ComboBoxItem(Sprite image, System.Action onSelect) {
            _image = image;
            OnSelect = onSelect;
        }

        /// <summary>
        /// Each setter notifies even when the new value equals the old one.
        /// </summary>
        public string Caption {
            get { return _caption; }
            set {
                _caption = value;
                if (OnUpdate != null)
                    OnUpdate();
            }
        }

        public Sprite Image {
            get { return _image; }
            set {
                _image = value;
                if (OnUpdate != null)
                    OnUpdate();
            }
        }

        public bool IsDisabled {
            get { return _isDisabled; }
            set {
                _isDisabled = value;
                if (OnUpdate != null)
                    OnUpdate();
            }
        }
    }
}
