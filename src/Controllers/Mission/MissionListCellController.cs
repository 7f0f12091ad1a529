/*
 * Shows one mission row in a list. Initialize stores the loop kind, the loop end time and the
 * mission item, then Render fills in the name, reward icon and label, progress gauge and counter,
 * deadline text and receive-button state from those stored values. Calling Initialize again
 * re-renders the row. The IsActive flag drives the GameObject's visibility through a subscription
 * made in Start. Awake keeps the button's starting label so Render can fall back to it.
 */
using UnityEngine;
using System;
using UniRx;
using System.Linq;
using Selririx.Framework;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Selririx.Moefan.Views;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Controllers.PresentBox;

namespace Selririx.Moefan.Controllers.Mission {
    public class MissionListCellController : SelririxMonoBehaviour {
        [SerializeField]
        Text nameText;
        [SerializeField]
        ItemIconController rewardItemIconController;
        [SerializeField]
        Text rewardNameText;
        [SerializeField]
        Text deadlineDateText;
        [SerializeField]
        Slider progressiveGauge;
        [SerializeField]
        Text progressiveValueText;
        [SerializeField]
        Button receiveButton;
        [SerializeField]
        Text receiveButtonText;
        [SerializeField]
        string receiveButtonDoneString;

        DateTime missionSetLoopEndTime;
        /// <summary>
        /// Label text read from receiveButtonText in Awake; shown while the reward has not been
        /// received.
        /// </summary>
        string receiveButtonString;
        public Button ReceiveButton {get{return receiveButton;}}

        /// <summary>
        /// Starts true. Since ReactiveProperty pushes its current value on subscribe, a value set
        /// before Start still reaches Show.
        /// </summary>
        private ReactiveProperty<bool> isActive = new ReactiveProperty<bool>(true);
        public bool IsActive {
            get { return this.isActive.Value; }
            set { this.isActive.Value = value; }
        }

        public MissionSetLoop.MissionSetLoopKind LoopKind { get; private set;}
        public MissionSetItem MissionSetItem {get; private set;}

        void Awake() {
            receiveButtonString = receiveButtonText.text;
        }

        void Start() {
            // DistinctUntilChanged skips repeated equal values, so setting IsActive to the same
            // value twice calls SetActive only once.
            this.isActive.DistinctUntilChanged().Subscribe(v => Show(v));
        }

        void Show(bool yes) {            
            this.gameObject.SetActive(yes);
        }




        public void Initialize(
            MissionSetLoop.MissionSetLoopKind loopKind,
            DateTime missionSetLoopEndTime,
            MissionSetItem missionSetItem
        ) {
            this.LoopKind = loopKind;
            this.missionSetLoopEndTime = missionSetLoopEndTime;
            this.MissionSetItem = missionSetItem;
            this.Render();
        }

        void Render() {
            // レンダリング
            rewardItemIconController.InitializeIcon(MissionSetItem.mission.reward.ItemKind, MissionSetItem.mission.reward.itemId);

            nameText.text = MissionSetItem.mission.name;
            long requiredValueNum = MissionSetItem.mission.RequiredValueNum.GetOrElse(0);
            // Missing values count as 0, and progress is capped at the requirement. For example,
            // required 10 and progress 14 show 10/10.
            long progressValueNum = Math.Min(requiredValueNum, MissionSetItem.Progress.FlatMap(p => p.ValueNum).GetOrElse(0));
            // A cleared mission is forced to 1/1 so the gauge reads full even when no requirement
            // value exists (0/0).
            if (MissionSetItem.IsResultStatusCleared) {
                requiredValueNum = 1;
                progressValueNum = 1;
            }

            progressiveGauge.maxValue = requiredValueNum;
            progressiveGauge.minValue = 0;
            progressiveGauge.value = progressValueNum;

            if (MissionSetItem.IsResultStatusCleared) {
                progressiveValueText.text = "クリア！";
            } else {
                progressiveValueText.text = "{0}/{1}".Formats(progressValueNum, requiredValueNum);
            }

            // The amount suffix appears only for more than one item.
            if (MissionSetItem.mission.reward.itemAmount > 1) {
                rewardNameText.text = "報酬：{0}  x {1}".Formats(MissionSetItem.mission.reward.name, MissionSetItem.mission.reward.itemAmount);
            } else {
                rewardNameText.text = "報酬：{0}".Formats(MissionSetItem.mission.reward.name);
            }

            // 期間
            if (LoopKind == MissionSetLoop.MissionSetLoopKind.Always) {
                deadlineDateText.text = "期限なし";
            } else {
                deadlineDateText.text = "{0:yyyy/MM/dd HH:mm} まで".Formats(missionSetLoopEndTime);
            }
            // 受け取りボタン
            receiveButton.interactable = MissionSetItem.CanReceiveReward;
            // Grey text marks a button that cannot be pressed, matching interactable above.
            receiveButtonText.color = MissionSetItem.CanReceiveReward ? Color.white : Color.gray;
            receiveButtonText.text = MissionSetItem.IsResultStatusRewardReceived ? receiveButtonDoneString : receiveButtonString;



        }
    }
}
