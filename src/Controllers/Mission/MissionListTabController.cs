/*
 * A single mission list tab that holds its loop kind, description and button, and redraws itself
 * when its IsActive flag changes. The flag is set from outside; the Start subscription applies the
 * initial false value and every later change.
 */
using System;
using UnityEngine;
using Selririx.Framework;
using UnityEngine.UI;
using MissionSetLoopKind = Selririx.Moefan.Models.Entities.MissionSetLoop.MissionSetLoopKind;
using UniRx;

namespace Selririx.Moefan.Controllers.Mission
{
    public class MissionListTabController : SelririxMonoBehaviour
    {
        [SerializeField]
        private Image tabImage;
        [SerializeField]
        private Sprite activeTabSprite;
        [SerializeField]
        private Button tabButton;
        [SerializeField]
        private MissionSetLoopKind loopKind;
        [Multiline]
        [SerializeField]
        private string missionSetLoopKindDescription;

        /// <summary>
        /// Starts false, so every tab is drawn inactive until a controller sets it.
        /// </summary>
        private ReactiveProperty<bool> isActive = new ReactiveProperty<bool>(false);

        public Button TabButton { get { return tabButton; } }
        public MissionSetLoopKind LoopKind { get { return loopKind; } }
        public string MissionSetLoopKindDescription { get { return missionSetLoopKindDescription; } }
        public bool IsActive { get { return isActive.Value; } set { isActive.Value = value; } }

        #region override

        private void Start()
        {
            isActive.DistinctUntilChanged().Subscribe(v =>
            {
                TurnTab(v);
            });
        }

        #endregion override

        private void TurnTab(bool on)
        {
            if (on)
            {
                tabImage.overrideSprite = activeTabSprite;
                // Moving the active tab to the last sibling draws it above the other tabs.
                gameObject.transform.SetAsLastSibling();
                // Disabling the button keeps the active tab from being clicked again until it is
                // turned off.
                tabButton.enabled = false;
            }
            else
            {
                tabImage.overrideSprite = null;
                tabButton.enabled = true;
            }
        }
    }
}
