/*
 * Shows one tab of a window in front of or behind its sibling tabs, or hides it: Start subscribes
 * to two reactive flags, set through IsInFront and IsActive, and applies each change to the tab's
 * look or visibility.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterList
{
    public class OverlayMonsterListSortFilterWindowTabController : SelririxMonoBehaviour
    {
        [SerializeField]
        private Button tabButton = null;
        [SerializeField]
        private Image tabImage = null;
        [SerializeField]
        private Sprite tabImageOff = null;
        [SerializeField]
        private Text tabText = null;
        [SerializeField]
        private Outline tabTextOutline = null;

        /// <summary>
        /// Both flags start true, and UniRx gives a new subscriber a ReactiveProperty's current
        /// value, so Start applies the in-front, shown state at once, along with any value set
        /// before it.
        /// </summary>
        private ReactiveProperty<bool> isActive = new ReactiveProperty<bool>(true);
        private ReactiveProperty<bool> isInFront = new ReactiveProperty<bool>(true);

        public Button TabButton
        {
            get { return this.tabButton; }
        }

        public bool IsActive
        {
            get { return this.isActive.Value; }
            set { this.isActive.Value = value; }
        }
        public bool IsInFront
        {
            get { return this.isInFront.Value; }
            set { this.isInFront.Value = value; }
        }

        private void Start()
        {
            this.isInFront.DistinctUntilChanged().Subscribe((v) =>
            {
                this.TurnTab(v);
            });

            this.isActive.DistinctUntilChanged().Subscribe((v) =>
            {
                this.Show(v);
            });
        }

        /// <summary>
        /// In front, the tab keeps its own sprite and is drawn last so it sits on top, and its
        /// button is disabled so only back tabs can be clicked.
        /// </summary>
        private void TurnTab(bool on)
        {
            this.tabImage.overrideSprite = on ? null : this.tabImageOff;
            this.tabText.color = on ? Color.black : Color.white;
            this.tabTextOutline.enabled = on;
            this.tabButton.enabled = !on;
            if (on)
            {
                this.transform.SetAsLastSibling();
            }
            else
            {
                this.transform.SetAsFirstSibling();
            }
        }

        /// <summary>
        /// Switching off the whole object also stops it receiving clicks.
        /// </summary>
        private void Show(bool yes)
        {
            this.gameObject.SetActive(yes);
        }
    }
}
