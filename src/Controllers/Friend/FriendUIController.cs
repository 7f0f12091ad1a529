/*
 * Switches the friend screen between four tabs, each backed by a panel. InitializeComponent passes
 * one shared set of DAOs and the FriendService to all four panels, and Start wires each tab button
 * to ChangeTab. ChangeTab resets every button and hides every panel, then sets the header,
 * disables the chosen tab's button and activates and renders its panel, so one panel is visible
 * after each call.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Friend.Panels;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Services;

namespace Selririx.Moefan.Controllers.Friend {
    public class FriendUIController : SelririxMonoBehaviour {
        public Text SubText;
        public Text description;

        public Button friendListTabButton;
        public Button sentPetitionListTabButton;
        public Button receivedPetitionListTabButton;
        public Button friendAddTabButton;

        public ReceivedPetitionListPanelController receivedPetitionListPanel;
        public FriendAddPanelController friendAddTabPanel;
        public SentPetitionListPanelController sentPetitionListPanel;
        public FriendListPanelController friendListPanel;

        void Start () {
            InitializeEvent ();
        }

        /// <summary>
        /// Panels render only after this call, because their Render returns early until their
        /// dependencies are set.
        /// </summary>
        public void InitializeComponent (UserFriendDao userFriendDao, UserRecommendFriendDao userRecommendFriendDao, UserFriendSentPetitionDao userFriendSentPetitionDao, UserFriendReceivedPetitionDao userFriendReceivedPetitionDao, FriendService friendService) {
            friendAddTabPanel.InitializeComponent (userFriendDao, userRecommendFriendDao, userFriendSentPetitionDao, userFriendReceivedPetitionDao, friendService);
            receivedPetitionListPanel.InitializeComponent (userFriendDao, userRecommendFriendDao, userFriendSentPetitionDao, userFriendReceivedPetitionDao, friendService);
            sentPetitionListPanel.InitializeComponent (userFriendDao, userRecommendFriendDao, userFriendSentPetitionDao, userFriendReceivedPetitionDao, friendService);
            friendListPanel.InitializeComponent (userFriendDao, userRecommendFriendDao, userFriendSentPetitionDao, userFriendReceivedPetitionDao, friendService);
        }

        void InitializeEvent () {
            // Each listener captures a fixed Tab value; once a tab is open its button is
            // non-interactable, so it cannot fire again.
            friendAddTabButton.onClick.AddListener (() => ChangeTab (Tab.FriendAdd));
            receivedPetitionListTabButton.onClick.AddListener (() => ChangeTab (Tab.ReceivedPetitionList));
            sentPetitionListTabButton.onClick.AddListener (() => ChangeTab (Tab.SentPetitionList));
            friendListTabButton.onClick.AddListener (() => ChangeTab (Tab.FriendList));
        }

        public void ChangeTab (Tab tab) {
            // Resetting everything first means no state from the previously open tab lingers.
            SetInteractableToAllTabButton (true);
            SetActiveToAllTabPanel (false);

            switch (tab) {
                case Tab.FriendAdd:
                    SetHeader ("フレンド追加", "他のプレイヤーとフレンドになって、ガチャPをたくさんゲットしましょう。");
                    // The open tab's button is disabled, so it reads as selected and cannot
                    // trigger another render.
                    friendAddTabButton.interactable = false;
                    friendAddTabPanel.gameObject.SetActive (true);
                    friendAddTabPanel.Render ();
                    break;

                case Tab.ReceivedPetitionList:
                    SetHeader ("受信リスト", "他のプレイヤーから受信したフレンド申請が表示されます。");
                    receivedPetitionListTabButton.interactable = false;
                    receivedPetitionListPanel.gameObject.SetActive (true);
                    receivedPetitionListPanel.Render ();
                    break;

                case Tab.SentPetitionList:
                    SetHeader ("送信リスト", "他のプレイヤーに送信したフレンド申請が表示されます。");
                    sentPetitionListTabButton.interactable = false;
                    sentPetitionListPanel.gameObject.SetActive (true);
                    sentPetitionListPanel.Render ();
                    break;

                case Tab.FriendList:
                    SetHeader ("フレンドリスト", "現在のフレンド一覧です。");
                    friendListTabButton.interactable = false;
                    friendListPanel.gameObject.SetActive (true);
                    friendListPanel.Render ();
                    break;

                default:
                    // Reached only for values cast into Tab that lie outside its four members.
                    throw new System.InvalidOperationException ("unsupported tab");
            }
        }

        public void MarkDraw(){
            // Marks all four panels, so each panel's next Draw takes its ProcessDraw path.
            receivedPetitionListPanel.MarkDraw();
            friendAddTabPanel.MarkDraw();
            sentPetitionListPanel.MarkDraw();
            friendListPanel.MarkDraw();
        }

        void SetInteractableToAllTabButton (bool interactable) {
            friendListTabButton.interactable = interactable;
            sentPetitionListTabButton.interactable = interactable;
            receivedPetitionListTabButton.interactable = interactable;
            friendAddTabButton.interactable = interactable;
        }

        /// <summary>
        /// Hiding all four panels is the base state from which ChangeTab activates a single one.
        /// </summary>
        void SetActiveToAllTabPanel (bool active) {
            friendListPanel.gameObject.SetActive (active);
            sentPetitionListPanel.gameObject.SetActive (active);
            receivedPetitionListPanel.gameObject.SetActive (active);
            friendAddTabPanel.gameObject.SetActive (active);
        }

        void SetHeader (string subText, string description) {
            SubText.text = subText;
            this.description.text = description;
        }

        public enum Tab {
            /// <summary>
            /// FriendStageController opens FriendAdd or FriendList first, depending on the friend
            /// count.
            /// </summary>
            FriendList,
            SentPetitionList,
            ReceivedPetitionList,
            FriendAdd
        }
    }
}
