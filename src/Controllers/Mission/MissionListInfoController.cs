/*
 * Shows the mission list's summary row: a cleared/total counter, a toggle for reward-received
 * missions and a receive-all button. It exposes the two Buttons so another component can subscribe
 * to their clicks. SetInfo rewrites every part from its arguments, and the component keeps no
 * state beyond the toggle's original label.
 */
using UnityEngine;
using Selririx.Framework;
using UnityEngine.UI;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Mission
{
    public class MissionListInfoController : SelririxMonoBehaviour
    {
        [SerializeField]
        private Text missionNumText;
        [SerializeField]
        private Sprite viewRewardReceivedMissionButtonYesSprite;
        [SerializeField]
        private string viewRewardReceivedMissionButtonYesString;
        [SerializeField]
        private Text viewRewardReceivedMissionButtonText;
        [SerializeField]
        private Button viewRewardReceivedMissionButton;
        [SerializeField]
        private Text receiveRewardAllButtonText;
        [SerializeField]
        private Button receiveRewardAllButton;

        /// <summary>
        /// Captured in Awake from the label as authored in the scene, and restored whenever the
        /// toggle is off.
        /// </summary>
        private string viewRewardReceivedMissionButtonNoString;

        public Button ViewRewardReceivedMissionButton { get { return viewRewardReceivedMissionButton; } }
        public Button ReceiveRewardAllButton { get { return receiveRewardAllButton; } }

        #region override

        private void Awake()
        {
            viewRewardReceivedMissionButtonNoString = viewRewardReceivedMissionButtonText.text;
        }

        #endregion override

        public void SetInfo(int missionTotal, int missionCleared, bool canReceiveRewardAll, bool isVisibleRewardReceivedMission)
        {
            // The cleared count comes first, so 2 cleared of 5 reads as 2/5.
            missionNumText.text = "{0}/{1}".Formats(missionCleared, missionTotal);

            if (isVisibleRewardReceivedMission)
            {
                viewRewardReceivedMissionButton.image.overrideSprite = viewRewardReceivedMissionButtonYesSprite;
                viewRewardReceivedMissionButtonText.text = viewRewardReceivedMissionButtonYesString;
            }
            else
            {
                // A null overrideSprite makes the Image show its own sprite again.
                viewRewardReceivedMissionButton.image.overrideSprite = null;
                viewRewardReceivedMissionButtonText.text = viewRewardReceivedMissionButtonNoString;
            }

            if (canReceiveRewardAll)
            {
                receiveRewardAllButton.interactable = true;
                receiveRewardAllButtonText.color = Color.white;
            }
            else
            {
                receiveRewardAllButton.interactable = false;
                // When no reward can be collected, the button is disabled and its label is grayed
                // to match.
                receiveRewardAllButtonText.color = Color.gray;
            }
        }
    }
}
